/*
 * Keeps a per-user XML configuration that holds the default access (server, login, application),
 * display preferences, and a tree of servers, their users and each user's applications with a
 * stored token. The constructor loads IntegrationConfiguration.xml from the directory returned by
 * ConnectUsers, or builds it from a template beside the executable. Public save, update and remove
 * methods edit the cached XDocument in place through private helpers and then call SaveXML, which
 * writes the file and reassigns the cache. Server names and logins are matched case-insensitively,
 * and many lookups call FirstOrDefault and dereference the result, so the matching element must
 * exist.
 */
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.EContent.Integration.Helper.Entities;
using SolraFen;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Fenbeto.EContent.Integration.Helper
{
    public class IntegrationConfigurationHelper
    {
        #region Properties

        /// <summary>
        /// Rebuilt from the cached document on every access, so it reflects in-memory edits made
        /// just before, even unsaved ones. Needs a defaultAccess element with server, login and
        /// application attributes, or it throws.
        /// </summary>
        public DefaultAccessEntity DefaultAccess
        {
            get
            {
                XElement defaultAccess = IntegrationConfigurationXML.Descendants("defaultAccess").FirstOrDefault();
                DefaultAccessEntity defaultAccessEntity = new DefaultAccessEntity(defaultAccess.Attribute("server").Value, defaultAccess.Attribute("login").Value, defaultAccess.Attribute("application").Value);
                return defaultAccessEntity;
            }
        }

        public PreferenceEntity Preference
        {
            get
            {
                XDocument document = IntegrationConfigurationXML;
                XElement options = document.Descendants("options").FirstOrDefault();
                // A non-empty CustomTransmissionFiles app setting overrides the transmissionPath
                // stored in the XML. The three flags are parsed with Convert.ToBoolean, which
                // accepts the "true"/"false" text that SetPreference writes (case-insensitively)
                // and throws FormatException on other text.
                PreferenceEntity preference = new PreferenceEntity(
                    string.IsNullOrEmpty(ConfigurationManager.AppSettings["CustomTransmissionFiles"]) ? document.Descendants("transmissionPath").FirstOrDefault().Value : ConfigurationManager.AppSettings["CustomTransmissionFiles"],
                    Convert.ToBoolean(options.Attribute("showSystray").Value),
                    Convert.ToBoolean(options.Attribute("showTransmissionNotification").Value),
                    Convert.ToBoolean(options.Attribute("showConectivityNotification").Value));

                return preference;
            }

        }

        /// <summary>
        /// The single document instance that every getter reads and every mutator edits; SaveXML
        /// replaces it after writing to disk.
        /// </summary>
        private XDocument IntegrationConfigurationXML
        {
            get;
            set;
        }
        #endregion

        #region Construtor

        /// <summary>
        /// The file name here must match the one SaveXML writes to, or saved changes would not be
        /// reloaded by the next instance.
        /// </summary>
        public IntegrationConfigurationHelper()
        {
            string directoryUser = new ConnectUsers().GetDirectoryUser(false);
            string pathFile = System.IO.Path.Combine(directoryUser, "IntegrationConfiguration.xml");

            if (System.IO.File.Exists(pathFile))
            {
                IntegrationConfigurationXML = XDocument.Load(pathFile);
            }
            else
            {
                IntegrationConfigurationXML = CreateIntegrationConfiguration(directoryUser, pathFile);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the first configuration for a user. The template file name comes from the
        /// TemplateIntegrationConfiguration app setting, resolved against the executable's
        /// directory. The module version is taken from the "version" app setting; a missing key
        /// yields null, and assigning null to an attribute value throws. The transmission path
        /// becomes the user directory plus "TransmissionFiles", any user elements in the template
        /// are dropped, and the result is saved at once, so the next construction loads it instead.
        /// </summary>
        private XDocument CreateIntegrationConfiguration(string userDirectory, string userIntegrationXmlPath)
        {
            string exeDirectory = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            string pathFileTemplate = System.IO.Path.Combine(exeDirectory, ConfigurationManager.AppSettings["TemplateIntegrationConfiguration"]);

            XDocument document = XDocument.Load(pathFileTemplate);
            document.Descendants("module").FirstOrDefault().Attribute("version").Value = ConfigurationManager.AppSettings["version"];
            document.Descendants("transmissionPath").FirstOrDefault().Value = System.IO.Path.Combine(userDirectory, "TransmissionFiles");
            document.Descendants("user").Remove();

            document.Save(userIntegrationXmlPath);

            return document;
        }

        /// <summary>
        /// Overwrites all three defaultAccess attributes and writes the file.
        /// </summary>
        public void SaveDefault(string server, string userName, string applicationCode)
        {
            XDocument configuration = IntegrationConfigurationXML;
            configuration = SetDefault(configuration, server, userName, applicationCode);

            SaveXML(configuration);
        }

        /// <summary>
        /// Recomputes the user path on each call instead of storing it. Callers pass the cached
        /// document, so the reassignment normally keeps the same instance.
        /// </summary>
        private void SaveXML(XDocument document)
        {
            string directoryUser = new ConnectUsers().GetDirectoryUser(false);
            string pathFolder = System.IO.Path.Combine(directoryUser, "IntegrationConfiguration.xml");
            document.Save(pathFolder);

            IntegrationConfigurationXML = document;
        }

        /// <summary>
        /// The default access is rewritten only when server is non-empty; with an empty server the
        /// stored default stays as it was, while the preferences are always written.
        /// </summary>
        public void SavePreference(string transmissionPath, bool showSystray, bool showTransmission, bool showConectivity, string server, string userName, string applicationCode)
        {
            XDocument configuration = IntegrationConfigurationXML;

            if (!string.IsNullOrEmpty(server))
            {
                configuration = SetDefault(configuration, server, userName, applicationCode);
            }

            configuration = SetPreference(configuration, transmissionPath, showSystray, showTransmission, showConectivity);

            SaveXML(configuration);
        }

        /// <summary>
        /// Refreshes the stored token and replaces the user's applications with either the single
        /// pool application or an empty list. The server and user must already exist; otherwise
        /// myuser is null and the token assignment throws.
        /// </summary>
        public void UpdateAuthentication(string server, UserLoggedEntity user, string userLogOn)
        {
            XDocument doc = IntegrationConfigurationXML;
            XElement myuser = doc.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, server, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, userLogOn, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            myuser.Element("token").Value = user.Token;

            if (user.PoolId != null)
            {
                XElement app = new XElement("application",
                    new XAttribute("id", user.PoolId.Value.ToString()),
                    new XAttribute("code", user.PoolCode),
                    new XAttribute("alias", user.PoolAlias));

                myuser.Element("applications").ReplaceWith(new XElement("applications", app));
            }
            else
            {
                myuser.Element("applications").ReplaceWith(new XElement("applications"));
            }

            SaveXML(doc);

            // The default is kept in step only when it points at this server and login and already
            // names an application. Example: default application "A", new PoolCode "B" sets the
            // default to B; PoolId null clears it; PoolCode "a" matches case-insensitively and
            // causes no second save.
            if (string.Equals(this.DefaultAccess.Server, server, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(this.DefaultAccess.Login, userLogOn, StringComparison.CurrentCultureIgnoreCase) &&
                !String.IsNullOrEmpty(this.DefaultAccess.Application))
            {
                if (user.PoolId != null && (!string.Equals(user.PoolCode, this.DefaultAccess.Application, StringComparison.CurrentCultureIgnoreCase)))
                {
                    SaveDefault(this.DefaultAccess.Server, this.DefaultAccess.Login, user.PoolCode);
                }
                else if (user.PoolId == null)
                {
                    SaveDefault(this.DefaultAccess.Server, this.DefaultAccess.Login, string.Empty);
                }
            }
        }
        
        /// <summary>
        /// Adds only what is missing: the server, then the user when a user is supplied, then an
        /// application when a code and an id are both given. Passing defaultServer also rewrites
        /// defaultAccess, with an empty login when user is null. One SaveXML call persists all
        /// steps.
        /// </summary>
        public void SaveAuthentication(string server, UserLoggedEntity user, string userLogon, int? applicationId, string applicationCode, string alias, bool defaultServer)
        {
            XDocument document = IntegrationConfigurationXML;

            if (!ExistServer(document, server))
            {
                document = AddServer(document, server);
            }

            if (user != null && !ExistUser(document, server, userLogon))
            {
                document = AddUser(document, server, userLogon, user.Id, user.Name, user.NumberLevelsPool, user.Token);
            }

            if (user != null && !ExistApplication(document, server, userLogon, user.PoolCode) && !String.IsNullOrEmpty(applicationCode) && applicationId.HasValue)
            {
                document = AddApplication(document, server, userLogon, applicationCode, applicationId, alias);
            }

            if (defaultServer)
            {
                document = SetDefault(document, server, user != null ? userLogon : null, applicationCode);
            }

            SaveXML(document);
        }

        /// <summary>
        /// Removal is tiered. When the application exists, the application and then the whole user
        /// entry are removed; when only the user exists, the user is removed; otherwise the server
        /// itself is removed if present. Each Remove helper saves the file on its own.
        /// </summary>
        public void RemoveAuthentication(string serverAddress, string userLogon, string applicationCode)
        {
            XDocument document = IntegrationConfigurationXML;

            if (!String.IsNullOrEmpty(applicationCode) && ExistApplication(document, serverAddress, userLogon, applicationCode))
            {
                RemoveApplication(document, serverAddress, userLogon, applicationCode);
                RemoveUser(document, serverAddress, userLogon);

                // LoadUserList reads the same cached document that RemoveUser just edited, so the
                // count already excludes the removed user; zero remaining logins drops the server
                // too.
                if (this.LoadUserList(serverAddress).Count < 1)
                {
                    RemoveServer(document, serverAddress);
                }
            }
            else if (!String.IsNullOrEmpty(userLogon) && ExistUser(document, serverAddress, userLogon))
            {
                RemoveUser(document, serverAddress, userLogon);

                if (this.LoadUserList(serverAddress).Count < 1)
                {
                    RemoveServer(document, serverAddress);
                }
            }
            else
            {
                if (ExistServer(document, serverAddress))
                {
                    RemoveServer(document, serverAddress);
                }
            }


            // DefaultAccess is read after the helpers above may have already cleared parts of it,
            // so this branch compares against the updated default, not the one present when the
            // method began.
            if (string.Equals(this.DefaultAccess.Server, serverAddress, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(this.DefaultAccess.Login, userLogon, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(this.DefaultAccess.Application, applicationCode, StringComparison.CurrentCultureIgnoreCase))
            {
                SetDefault(document, string.Empty, string.Empty, string.Empty);
                SaveXML(document);
            }

        }

        /// <summary>
        /// The empty users element gives AddUser a node to attach to. insertDate is local time as
        /// text. Requires a servers element to exist, or the Add call throws.
        /// </summary>
        private XDocument AddServer(XDocument document, string server)
        {
            XElement newServer = new XElement("server", new XAttribute("name", server), new XAttribute("insertDate", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")), new XElement("users", string.Empty));
            document.Descendants("servers").FirstOrDefault().Add(newServer);
            return document;
        }

        /// <summary>
        /// The display name falls back to the login when no name is given. If several server
        /// elements match case-insensitively, the user is added under the first users element
        /// found.
        /// </summary>
        private XDocument AddUser(XDocument document, string server, string userLogin, int userId, string userName, int levelsPool, string token)
        {
            XElement newUser = new XElement("user",
                                new XAttribute("login", userLogin),
                                new XAttribute("id", userId.ToString()),
                                new XAttribute("name", string.IsNullOrEmpty(userName) ? userLogin : userName),
                                new XAttribute("levelsPool", levelsPool.ToString()),
                                new XAttribute("insertDate", System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")),
                                new XElement("token", token),
                                new XElement("applications", string.Empty));

            document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, server, StringComparison.InvariantCultureIgnoreCase)).Descendants("users").FirstOrDefault().Add(newUser);

            return document;
        }

        /// <summary>
        /// applicationId.Value throws when the id is null; SaveAuthentication checks HasValue
        /// before calling this.
        /// </summary>
        private XDocument AddApplication(XDocument document, string server, string userLogin, string applicationCode, int? applicationId, string alias)
        {
            XElement newApplication = new XElement("application",
                new XAttribute("id", applicationId.Value.ToString()),
                new XAttribute("code", applicationCode),
                new XAttribute("alias", alias));

            document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, server, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, userLogin, StringComparison.InvariantCultureIgnoreCase)).Descendants("applications").FirstOrDefault().Add(newApplication);
            return document;
        }

        /// <summary>
        /// A null document falls back to the cached one. Null or empty login and application are
        /// stored as empty strings, while server is assigned as given, so a null server would
        /// throw.
        /// </summary>
        private XDocument SetDefault(XDocument configuration, string server, string userLogin, string applicationCode)
        {
            if (configuration == null)
            {
                configuration = IntegrationConfigurationXML;
            }

            configuration.Descendants("defaultAccess").FirstOrDefault().Attribute("server").Value = server;
            configuration.Descendants("defaultAccess").FirstOrDefault().Attribute("login").Value = string.IsNullOrEmpty(userLogin) ? string.Empty : userLogin;
            configuration.Descendants("defaultAccess").FirstOrDefault().Attribute("application").Value = string.IsNullOrEmpty(applicationCode) ? string.Empty : applicationCode;

            return configuration;
        }

        /// <summary>
        /// Writes the flags as the literals "true"/"false" so the Preference getter can parse them
        /// back. Assumes transmissionPath and options elements exist.
        /// </summary>
        private XDocument SetPreference(XDocument configuration, string transmissionPath, bool showSystray, bool showTransmission, bool showConectivity)
        {
            configuration.Descendants("transmissionPath").FirstOrDefault().Value = transmissionPath;
            configuration.Descendants("options").FirstOrDefault().Attribute("showSystray").Value = showSystray ? "true" : "false";
            configuration.Descendants("options").FirstOrDefault().Attribute("showTransmissionNotification").Value = showTransmission ? "true" : "false";
            configuration.Descendants("options").FirstOrDefault().Attribute("showConectivityNotification").Value = showConectivity ? "true" : "false";
            return configuration;
        }

        /// <summary>
        /// Removes every server element whose name matches case-insensitively. When the default
        /// points at that server, all three default fields are cleared before saving.
        /// </summary>
        private void RemoveServer(XDocument document, string serverName)
        {
            document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Remove();

            if (string.Equals(this.DefaultAccess.Server, serverName, StringComparison.CurrentCultureIgnoreCase))
            {
                SetDefault(document, string.Empty, string.Empty, string.Empty);
            }

            SaveXML(document);
        }

        /// <summary>
        /// Removes the login under every matching server. A default that used this login keeps its
        /// server but loses login and application.
        /// </summary>
        private void RemoveUser(XDocument document, string serverName, string userLogin)
        {
            document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, userLogin, StringComparison.InvariantCultureIgnoreCase)).Remove();

            if (string.Equals(this.DefaultAccess.Server, serverName, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(this.DefaultAccess.Login, userLogin, StringComparison.CurrentCultureIgnoreCase))
            {
                SetDefault(document, serverName, string.Empty, string.Empty);
            }

            SaveXML(document);
        }

        /// <summary>
        /// When the removed application was the default, only the application part is cleared;
        /// server and login stay as the default.
        /// </summary>
        private void RemoveApplication(XDocument document, string serverName, string userLogin, string applicationCode)
        {
            document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, userLogin, StringComparison.InvariantCultureIgnoreCase)).Descendants("application").Where(x => string.Equals(x.Attribute("code").Value, applicationCode, StringComparison.InvariantCultureIgnoreCase)).Remove();

            if (string.Equals(this.DefaultAccess.Server, serverName, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(this.DefaultAccess.Login, userLogin, StringComparison.CurrentCultureIgnoreCase) &&
                string.Equals(this.DefaultAccess.Application, applicationCode, StringComparison.CurrentCultureIgnoreCase))
            {
                SetDefault(document, serverName, userLogin, string.Empty);
            }

            SaveXML(document);
        }
        #endregion

        #region Get Methods

        /// <summary>
        /// Returns server names in document order, including servers without users.
        /// </summary>
        public List<string> LoadServerList()
        {
            XDocument document = IntegrationConfigurationXML;
            List<string> listServer = new List<string>();
            foreach (XElement item in document.Descendants("server"))
            {
                listServer.Add(item.Attribute("name").Value);
            }

            return listServer;
        }

        /// <summary>
        /// Collects logins from every server whose name matches, so an unknown server yields an
        /// empty list rather than an error.
        /// </summary>
        public List<string> LoadUserList(string serverName)
        {
            XDocument document = IntegrationConfigurationXML;
            List<string> listUser = new List<string>();

            foreach (var item in document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").ToArray())
            {
                listUser.Add(item.Attribute("login").Value);
            }

            return listUser;
        }

        /// <summary>
        /// True when the user has at least one application element under a matching server. Unlike
        /// most lookups here, the login is compared with the current culture.
        /// </summary>
        public bool HasPool(string serverName, string userLogin)
        {
            var count = IntegrationConfigurationXML.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase))
                .Descendants("user").Where(y => string.Equals(y.Attribute("login").Value, userLogin, StringComparison.CurrentCultureIgnoreCase))
                .Descendants("application").ToArray().Count();

            return count > 0;
        }
        
        /// <summary>
        /// Flattens the tree into rows of (server, login, alias, code). Example: server S with user
        /// u holding apps x and y, and user v holding none, gives (S,u,x-alias,x), (S,u,y-alias,y),
        /// (S,v,"",""). A server with no users yields a single row with only its name.
        /// </summary>
        public List<ConfigurationServerEntity> LoadConfigurationServerList()
        {
            XDocument document = IntegrationConfigurationXML;
            List<ConfigurationServerEntity> lstConfigServer = new List<ConfigurationServerEntity>();
            foreach (XElement item in document.Descendants("server"))
            {
                if (item.Descendants("user").Count() > 0)
                {
                    foreach (XElement userNode in item.Descendants("user"))
                    {
                        if (userNode.Descendants("application").Count() > 0)
                        {
                            foreach (XElement appNode in userNode.Descendants("application"))
                            {
                                lstConfigServer.Add(new ConfigurationServerEntity(item.Attribute("name").Value, userNode.Attribute("login").Value, appNode.Attribute("alias").Value, appNode.Attribute("code").Value));
                            }

                        }
                        else
                        {
                            lstConfigServer.Add(new ConfigurationServerEntity(item.Attribute("name").Value, userNode.Attribute("login").Value, string.Empty, string.Empty));
                        }
                    }
                }
                else
                {
                    lstConfigServer.Add(new ConfigurationServerEntity(item.Attribute("name").Value, string.Empty, string.Empty, string.Empty));
                }
            }

            return lstConfigServer;
        }

        /// <summary>
        /// Throws NullReferenceException when the server, user or token element is missing, since
        /// FirstOrDefault returns null.
        /// </summary>
        public string GetToken(string serverName, string user)
        {
            var myElement = IntegrationConfigurationXML.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, user, StringComparison.InvariantCultureIgnoreCase)).Descendants("token").FirstOrDefault();

            return myElement.Value.ToString();
        }

        /// <summary>
        /// A non-numeric id attribute gives 0 through TryParse, but a missing user still throws
        /// before parsing.
        /// </summary>
        public int GetUserId(string serverName, string user)
        {
            var myElement = IntegrationConfigurationXML.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, user, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().Attribute("id").Value.ToString();

            int userId = 0;
            int.TryParse(myElement, out userId);

            return userId;
        }

        /// <summary>
        /// Returns the levelsPool attribute as stored text, without converting it to a number.
        /// </summary>
        public string GetLevelsPool(string serverName, string user)
        {
            var myElement = IntegrationConfigurationXML.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, user, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().Attribute("levelsPool").Value.ToString();

            return myElement;
        }

        /// <summary>
        /// Uses only the first application of the user. Returns null when the server, user or
        /// application is absent, because the empty query leaves FirstOrDefault with nothing; a
        /// non-numeric id makes Convert.ToInt32 throw.
        /// </summary>
        public ApplicationEntity GetApplicationPool(string serverName, string user)
        {
            var myElement = IntegrationConfigurationXML.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, user, StringComparison.InvariantCultureIgnoreCase)).Descendants("application").FirstOrDefault();

            if (myElement == null)
            {
                return null;
            }

            ApplicationEntity application = new ApplicationEntity(Convert.ToInt32(myElement.Attribute("id").Value), myElement.Attribute("code").Value, myElement.Attribute("alias").Value);
            return application;
        }

        #endregion

        #region Verify Methods

        /// <summary>
        /// Server names are compared case-insensitively, so "Srv" and "SRV" count as the same
        /// server here and in the add and remove helpers.
        /// </summary>
        private bool ExistServer(XDocument document, string serverName)
        {
            return document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).ToArray().Length > 0;
        }

        private bool ExistUser(XDocument document, string serverName, string userLogin)
        {
            return document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, userLogin, StringComparison.InvariantCultureIgnoreCase)).ToArray().Length > 0;
        }

        /// <summary>
        /// Matches the application by its code attribute under the given server and login, all
        /// compared case-insensitively.
        /// </summary>
        private bool ExistApplication(XDocument document, string serverName, string userLogin, string applicationCode)
        {
            return document.Descendants("server").Where(x => string.Equals(x.Attribute("name").Value, serverName, StringComparison.InvariantCultureIgnoreCase)).Descendants("user").Where(x => string.Equals(x.Attribute("login").Value, userLogin, StringComparison.InvariantCultureIgnoreCase)).Descendants("application").Where(x => string.Equals(x.Attribute("code").Value, applicationCode, StringComparison.InvariantCultureIgnoreCase)).ToArray().Length > 0;
        }

        #endregion

    }
}
