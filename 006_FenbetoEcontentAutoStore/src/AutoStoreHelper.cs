/*
 * Sends scanned files to the eContent platform using the settings in a profile XML file. The
 * constructor loads the profile and fills the connection, user, application and index field
 * properties. A null ProfileConfiguration afterwards tells callers that the profile cannot be
 * used. EndDocument hands the files to DocumentHelper, either as one batch or with one call per
 * file. When pre-indexing is on, it first asks the SilentLogin service for a protocol number
 * through PreIndexDocument, sending the XML built by GetXMLPreIndex. The static helpers pick the
 * files to send, build the service address and write to the Windows event log while swallowing
 * their own errors.
 */
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.EContent.Integration.Helper;
using SolraFen;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Xml.Linq;
using Fenbeto.EContent.Integration.Helper.Enums;

namespace Fenbeto.Econtent.AutoStore
{
    /// <summary>
    /// Helper class that is used to index documents, protocol and execute commands in the eContent platform.
    /// </summary>
    public class AutoStoreHelper
    {
        #region ::Properties::
        /// <summary>
        /// Null means the profile is missing or unreadable, or a pre-index call failed. Program
        /// checks it right after construction, before sending anything.
        /// </summary>
        public XDocument ProfileConfiguration { get; set; }
        private IndexFieldDataCollection FieldData { get; set; }
        private string UserToken { get; set; }
        private string ServerAddress { get; set; }
        private string UserLogon { get; set; }
        private int UserId { get; set; }
        private string ApplicationAlias { get; set; }
        private string ApplicationCode { get; set; }
        private int AppId { get; set; }
        /// <summary>
        /// True when the application type equals "pool", ignoring case. Pool applications skip
        /// pre-indexing and always send one document per file.
        /// </summary>
        private bool AppPool { get; set; }
        private string ApplicationType { get; set; }
        private bool OneDocPerFile { get; set; }
        private bool PreIndex { get; set; }
        #endregion

        #region ::Constructor::
        public AutoStoreHelper(string profileName)
        {
            // Path.Combine returns the second argument when it is rooted, so profileName may be a
            // bare file name under the user's Profiles folder or a full path.
            var profileConf = Path.Combine(Path.Combine(new ConnectUsers().GetPathCurrentUser, "Profiles"), profileName);
            if (!File.Exists(profileConf))
            {
                WriteEventViewer("XML de configuração do profile não encontrado");
                return;
            }
            // Only reached when the file exists. On the early return above, ProfileConfiguration
            // stays null and nothing else is loaded.
            this.ProfileConfiguration = XDocument.Load(profileConf);
            LoadProfileConfiguration();
        }
        #endregion

        #region ::Private methods::
        /// <summary>
        /// Reads the first server element: its name attribute, the user login, id and token, then
        /// the application code, alias, id, type, oneDocPerFile and preIndex flags, and its field
        /// elements. Several failures land in the catch, which nulls ProfileConfiguration and logs:
        /// a missing element or attribute, a non-numeric id, a non-boolean flag, or a required
        /// value left empty or zero.
        /// </summary>
        private void LoadProfileConfiguration()
        {
            var authDeskHelper = new Fenbeto.EContent.Integration.Helper.AuthenticateDesignHelper();

            var server = this.ProfileConfiguration.Descendants("server").FirstOrDefault();
            if (server == null)
            {
                ProfileConfiguration = null;
                WriteEventViewer("Erro ao ler estrutura do XML");
            }
            try
            {
                this.ServerAddress = server.Attribute("name").Value;
                this.UserLogon = server.Element("user").Attribute("login").Value;
                this.UserId = Convert.ToInt32(server.Element("user").Attribute("id").Value, CultureInfo.CurrentCulture);
                this.UserToken = server.Element("user").Element("token").Value;

                var application = server.Element("user").Element("application");

                this.ApplicationCode = application.Attribute("code").Value;
                this.ApplicationAlias = application.Attribute("alias").Value;
                this.AppId = Convert.ToInt32(application.Attribute("id").Value, CultureInfo.CurrentCulture);
                this.OneDocPerFile = Convert.ToBoolean(application.Attribute("oneDocPerFile").Value, CultureInfo.CurrentCulture);
                this.PreIndex = Convert.ToBoolean(application.Attribute("preIndex").Value, CultureInfo.CurrentCulture);

                ApplicationType = application.Attribute("type").Value;
                AppPool = string.Equals("pool", ApplicationType, StringComparison.CurrentCultureIgnoreCase);

                // A pool application overrides the oneDocPerFile attribute, so its files are
                // always sent one per call.
                if (string.Equals("pool", ApplicationType, StringComparison.CurrentCultureIgnoreCase))
                    this.OneDocPerFile = true;

                FieldData = new IndexFieldDataCollection();

                // index data 
                foreach (var field in application.Descendants("field"))
                {
                    // Fields with an empty name are skipped. A field lacking the name, value or
                    // display attribute throws and fails the whole profile.
                    if (string.IsNullOrEmpty(field.Attribute("name").Value))
                        continue;

                    FieldData.Add(field.Attribute("name").Value, field.Attribute("value").Value, field.Attribute("display").Value);
                }

                // Both ids must be nonzero. The exception thrown here is caught just below, so it
                // only reaches the event log.
                if (string.IsNullOrEmpty(this.ServerAddress) || string.IsNullOrEmpty(this.UserLogon) || this.UserId == 0 || this.AppId == 0 ||
                    string.IsNullOrEmpty(this.UserLogon) || string.IsNullOrEmpty(this.ApplicationCode) || string.IsNullOrEmpty(this.ApplicationAlias))
                    throw new ArgumentException("Erro ao ler paramêtros nulos");
            }
            catch (Exception)
            {
                ProfileConfiguration = null;
                WriteEventViewer("Erro ao ler o xml, estrutura do xml não está correta ou existem valores incorretos! Nota: Case sensitive, não usar characteres especiais, UTF8 encoding");
            }
        }

        /// <summary>
        /// Encerra o documento na plataforma.
        /// </summary>
        /// <param name="files">Arquivo</param>
        public void EndDocument(string[] files)
        {
            // Protocol stays null unless three things hold: pre-indexing is on, the application is
            // not a pool, and the service call succeeds. Otherwise DocumentHelper receives null.
            long? protocol = null;
            if (PreIndex && !AppPool)
            {
                // obter protocolo
                string xml = GetXMLPreIndex();

                // The pre-index XML was built before these three fields are removed, so the
                // service sees them but the later DocumentHelper calls do not.
                FieldData.Remove(FieldData.Where(x => string.Equals(x.Name, "IDXQUEUE_ID", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault());
                FieldData.Remove(FieldData.Where(x => string.Equals(x.Name, "IDXSITDOC_ID", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault());
                FieldData.Remove(FieldData.Where(x => string.Equals(x.Name, "PNDRSN_ID", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault());

                // With one document per file, EndOnePerFilePreIndex gets each file its own
                // protocol, all from the same XML, and the batch path below is skipped.
                if (OneDocPerFile)
                {
                    EndOnePerFilePreIndex(files, xml);
                    return;
                }

                try
                {
                    // The service reply is parsed as an XML element whose text is the protocol
                    // number. On failure the error is logged and ProfileConfiguration is nulled,
                    // but the files are still sent below with a null protocol.
                    var elem = System.Xml.Linq.XElement.Parse(PreIndexDocument(ServerAddress, xml));
                    protocol = Convert.ToInt64(elem.Value, CultureInfo.CurrentCulture);
                }
                catch (Exception e)
                {
                    ProfileConfiguration = null;
                    WriteEventViewer($"Erro ao gerar preIndex - {e.ToString()}");
                }
            }

            try
            {
                if(OneDocPerFile)
                {
                    // Each file goes in its own one-element array, so three files mean three
                    // DocumentHelper calls. An exception stops the loop after the files already
                    // sent.
                    foreach(var f in files)
                    {
                        var fileList = new List<string>();
                        fileList.Add(f);
                        DocumentHelper.EndDocument(FieldData, fileList.ToArray(), ServerAddress, UserLogon, UserId, AppId, ApplicationCode, ApplicationAlias, protocol, Source.AutoStore, OneDocPerFile, AppPool);
                    }
                }
                else
                {
                    DocumentHelper.EndDocument(FieldData, files, ServerAddress, UserLogon, UserId, AppId, ApplicationCode, ApplicationAlias, protocol, Source.AutoStore, OneDocPerFile, AppPool);
                }
            }
            catch (Exception e)
            {
                // The rethrown exception carries the original exception's full text, including its
                // stack trace, as its message.
                throw new Exception(e.ToString());
            }
        }

        private void EndOnePerFilePreIndex(string[] files, string xml)
        {
            long? protocol = null;
            foreach (var f in files)
            {
                var fileList = new List<string>();
                fileList.Add(f);
                // Reset for each file, so a failed pre-index leaves this file without a protocol
                // instead of reusing the previous file's number.
                protocol = null;

                #region PreIndex
                try
                {
                    var elem = System.Xml.Linq.XElement.Parse(PreIndexDocument(ServerAddress, xml));
                    protocol = Convert.ToInt64(elem.Value);
                }
                catch (Exception e)
                {
                    ProfileConfiguration = null;
                    WriteEventViewer($"Erro ao gerar preIndex - {e.ToString()}");
                }
                #endregion
                #region End Doc

                try
                {
                    DocumentHelper.EndDocument(FieldData, fileList.ToArray(), ServerAddress, UserLogon, UserId, AppId, ApplicationCode, ApplicationAlias, protocol, Source.AutoStore, OneDocPerFile, AppPool);
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }

                #endregion
            }
        }

        /// <summary>
        /// Sends the XML to the SilentLogin ExecuteAction operation and returns its reply string
        /// unchanged.
        /// </summary>
        private string PreIndexDocument(string address, string xml)
        {
            Fenbeto.Econtent.AutoStore.SilentLoginService.SilentLoginClient client = null;

            address = GetEContentVirtualPath(address);

            if (address.StartsWith("https"))
            {
                client = new SilentLoginService.SilentLoginClient("bindingSilentLogin_ISilentLogin", new EndpointAddress(address.TrimEnd('/') + "/ssl"));
            }
            else
            {
                client = new SilentLoginService.SilentLoginClient("bindingSilentLogin_ISilentLogin", new EndpointAddress(address));
            }

            var proxy = WebProxy.GetDefaultProxy();
            // The system proxy is applied only when it has a host and a nonzero port. The
            // properties are set through reflection on the configured binding, so that binding
            // must expose ProxyAddress, BypassProxyOnLocal and UseDefaultWebProxy.
            if (proxy != null && proxy.Address != null && !string.IsNullOrEmpty(proxy.Address.Host) && proxy.Address.Port != 0)
            {
                client.Endpoint.Binding.GetType().GetProperty("ProxyAddress").SetValue(client.Endpoint.Binding, proxy.Address, null);
                client.Endpoint.Binding.GetType().GetProperty("BypassProxyOnLocal").SetValue(client.Endpoint.Binding, proxy.BypassProxyOnLocal, null);
                client.Endpoint.Binding.GetType().GetProperty("UseDefaultWebProxy").SetValue(client.Endpoint.Binding, false, null);
            }

            return client.ExecuteAction(xml);
        }

        /// <summary>
        /// Builds the PREINDEX request. It has a header with the module name, application code,
        /// user token and login, and a content element holding every current field with its name,
        /// value and display.
        /// </summary>
        private string GetXMLPreIndex()
        {
            XElement fields = new XElement("fields");
            foreach (var item in this.FieldData)
            {
                fields.Add(new XElement("field", new XAttribute("name", item.Name), new XAttribute("value", item.Value), new XAttribute("display", item.Display)));
            }

            //monta o xml para gerar o protocolo
            return new XElement("eContent", new XElement("header", new XElement("module", new XAttribute("name", "SILENTLOGINEXECUTEACTION")), new XElement("application", new XAttribute("code", this.ApplicationCode)), new XElement("userToken", this.UserToken), new XElement("additionalInformation", "PreIndex AutoStore"), new XElement("adHocUser", this.UserLogon)), new XElement("structure", new XElement("events", new XElement("event", new XAttribute("name", "PREINDEX"), new XElement("content", fields))))).ToString();
        }
        #endregion

        #region ::Static:

        /// <summary>
        /// Retorna os arquivos criados pelo AutoStore.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static string[] GetFiles(string fullPath)
        {
            // Returns null when the path does not exist, which Program treats like an empty
            // result. Otherwise it returns every entry in the same folder created at or after the
            // given file, the file itself included. For example, a file made at 10:00:05 pulls in
            // entries from 10:00:07 but not from 09:59. Subfolders count as entries too.
            if (!File.Exists(fullPath)) return null;

            //obtém o último arquivo gerado pelo autostore.
            var file = new FileInfo(fullPath);

            //carrega o diretório.
            var directory = new DirectoryInfo(Path.GetDirectoryName(fullPath));

            //obtém todos os arquivos que tem a data de criação maior ou igual a do arquivo.
            return directory.GetFileSystemInfos().Where(f => f.CreationTime >= file.CreationTime).Select(x => x.FullName).ToArray();
        }

        /// <summary>
        /// Escreve mensagens no event viewer (opcional).
        /// Caso ocorra erro não será tratado.
        /// </summary>
        /// <param name="message"></param>
        public static void WriteEventViewer(string message)
        {
            // Any failure, such as lacking rights to create the event source, is swallowed, so
            // logging never breaks the caller.
            try
            {
                using (EventLog log = new EventLog())
                {
                    var source = "Zeev AutoStore";
                    var logName = "OrquestraECM";
                    var msgPattern = "Zeev AutoStore: {0}";

                    // The source is registered under its log on first use; later calls find it
                    // already there.
                    if (!EventLog.SourceExists(source))
                        EventLog.CreateEventSource(source, logName); //nome visualizado no event viewer

                    log.Source = source;
                    log.WriteEntry(string.Format(CultureInfo.CurrentCulture, msgPattern, message), EventLogEntryType.Information);
                }
            }
            catch { }
        }
        /// <summary>
        /// Retorna o endereço virtual da aplicação.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static string GetEContentVirtualPath(string address)
        {
            var baseAddress = "http://{0}/Services/SilentLogin.svc";

            if (address.StartsWith("http"))
                baseAddress = baseAddress.Replace("http://", "");

            return string.Format(baseAddress, address.TrimEnd('/'));
        }
        #endregion
    }
}
