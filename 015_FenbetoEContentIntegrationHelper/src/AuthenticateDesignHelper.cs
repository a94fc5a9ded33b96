/*
 * Drives a login panel of three linked combo boxes (server, user, application) plus status labels,
 * filling them from the servers and users stored by IntegrationConfigurationHelper and reacting to
 * their selection events. Choosing a server loads its users. Choosing a user refreshes that user's
 * session from the remote service and fills the application list. Choosing the search entry opens
 * a chooser dialog and records the application's id, code and alias. Connected, set by
 * CheckServerStatus through ChangeStatus, decides whether the remote refresh runs and whether the
 * search entry is offered. Refreshed sessions are cached per server in AuthenticateList, so a
 * cached server/user pair is not fetched again.
 */
using Fenbeto.EContent.Integration.Forms;
using Fenbeto.EContent.Integration.Helper.Entities;
using Fenbeto.EContent.Integration.Helper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.EContent.Integration.Helper
{
    public class AuthenticateDesignHelper
    {
        /// <summary>
        /// Set to true when the service returns no user for the refreshed token, and reset to false
        /// each time a user is selected.
        /// </summary>
        public bool DeniedAccessUser { get; set; } = false;

        public string UserToken { get; set; }

        public int ApplicationId { get; set; }

        public string ApplicationCode { get; set; }

        public string ApplicationAlias { get; set; }

        /// <summary>
        /// Result of the last CheckServerStatus; it stays false until the first check runs.
        /// </summary>
        private bool Connected { get; set; }

        /// <summary>
        /// Holds the last parsed update response; it is set to null when the versions match and
        /// otherwise keeps the parsed document.
        /// </summary>
        public XDocument xDocument { get; private set; }

        /// <summary>
        /// Holds one entry per server, matched ignoring case under the current culture, each with
        /// the user sessions already fetched or added for it.
        /// </summary>
        public List<AuthenticateDesignEntity> AuthenticateList { get; set; } = new List<AuthenticateDesignEntity>();

        public IntegrationConfigurationHelper Integration { get; set; } = new IntegrationConfigurationHelper();

        public ComboBox ServerAddress { get; set; }

        public ComboBox UserLogon { get; set; }

        public ComboBox ApplicationList { get; set; }

        public Label ServerStatus { get; set; }

        public Label VerifyServer { get; set; }

        public Cursor Cursor { get; set; }

        public Button ConfirmSend { get; set; }

        /// <summary>
        /// The entry "Novo Servidor" always comes first, so the dialog for a new server can always
        /// be reached; stored servers [a, b] give ["Novo Servidor", a, b], and no stored servers
        /// give only the entry itself.
        /// </summary>
        public string[] ServerItems
        {
            get
            {
                var defaultArrayList = new string[] { "Novo Servidor" };
                var arrayList = Integration.LoadServerList();
                if (arrayList.Count == 0)
                    return defaultArrayList;
                return defaultArrayList.Concat(arrayList.ToArray()).ToArray();
            }
        }

        /// <summary>
        /// Same layout as ServerItems: "Novo Usuário" first, then the users stored for the given
        /// server.
        /// </summary>
        public string[] GetUserItems(string server)
        {
            var defaultArrayList = new string[] { "Novo Usuário" };
            var arrayList = Integration.LoadUserList(server);
            if (arrayList.Count == 0)
                return defaultArrayList;
            return defaultArrayList.Concat(arrayList.ToArray()).ToArray();
        }

        /// <summary>
        /// Example: connected with a pool gives ["Procurar...", "Meus Documentos (Pool)"];
        /// disconnected with a pool gives only the pool entry; disconnected without a pool gives an
        /// empty array.
        /// </summary>
        public string[] GetApplicationItems(string server, string userLogon, bool serverIsConnected)
        {
            var defaultArrayList = serverIsConnected
                ? new string[] { "Procurar..." }
                : new string[0];
            if (!Integration.HasPool(server, userLogon))
            {
                return defaultArrayList;
            }
            else
            {
                var appDefaultArrayList = new string[]
                {
                    "Meus Documentos (Pool)"
                };
                defaultArrayList = defaultArrayList.Concat(appDefaultArrayList).ToArray();
                return defaultArrayList;
            }
        }

        public AuthenticateDesignHelper()
        {
        }

        /// <summary>
        /// The controls are stored before LoadServer and SetDefault run, because both methods read
        /// them directly.
        /// </summary>
        public AuthenticateDesignHelper(ComboBox serverAddress, ComboBox userLogon, ComboBox applicationList, Label serverStatus, Label verifyServer, Button confirmSend, Cursor cursor)
        {
            ServerAddress = serverAddress;
            UserLogon = userLogon;
            ApplicationList = applicationList;
            ServerStatus = serverStatus;
            VerifyServer = verifyServer;
            ConfirmSend = confirmSend;
            Cursor = cursor;
            LoadServer();
            SetDefault();
        }

        public void LoadServer()
        {
            ServerAddress.Items.Clear();
            ServerAddress.Items.AddRange(ServerItems);
        }

        public void LoadUser(string server)
        {
            UserLogon.Items.Clear();
            UserLogon.Items.AddRange(GetUserItems(server));
        }

        /// <summary>
        /// Requires a selected server and a selected user, since it calls ToString on both
        /// SelectedItem values.
        /// </summary>
        public void LoadApplication()
        {
            ApplicationList.Items.Clear();
            ApplicationList.Items.AddRange(GetApplicationItems(
                    ServerAddress.SelectedItem.ToString(),
                    UserLogon.SelectedItem.ToString(),
                    Connected)
               );
        }

        /// <summary>
        /// Restores the stored default access one level at a time: server, then login, then
        /// application. It stops at the first stored value that is not in its list, but it still
        /// checks the server status on every path.
        /// </summary>
        public void SetDefault()
        {
            LoadServer();
            var defaultAccess = Integration.DefaultAccess;
            if (!string.IsNullOrEmpty(defaultAccess.Server))
            {
                ServerAddress.SelectedItem = defaultAccess.Server;
                // Assigning a value that is not among the Items leaves SelectedItem null, which is
                // how a stored server that is no longer listed is detected.
                if (ServerAddress.SelectedItem == null)
                {
                    CheckServerStatus();
                    return;
                }
                LoadUser(defaultAccess.Server);

                if (!string.IsNullOrEmpty(defaultAccess.Login))
                {
                    UserLogon.SelectedItem = defaultAccess.Login;
                    if (UserLogon.SelectedItem == null)
                    {
                        CheckServerStatus();
                        return;
                    }
                    // Connected reflects the last status check, so on a fresh instance it is still
                    // false here and the remote refresh returns at once.
                    GetUpdatedUserLogged(ServerAddress.SelectedItem.ToString(), UserLogon.SelectedItem.ToString());
                    LoadApplication();

                    if (!string.IsNullOrEmpty(defaultAccess.Application))
                    {
                        // Any non-empty stored application selects the pool entry, whatever the
                        // stored value is.
                        ApplicationList.SelectedItem = "Meus Documentos (Pool)";
                    }
                }
            }
            // Runs last so that ChangeStatus works on the freshly loaded application list and uses
            // the user selected above for the update check.
            CheckServerStatus();
        }

        public void ServerAddress_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears the users of the previous server before the new server's users are loaded or
            // the dialog runs.
            UserLogon.Items.Clear();
            if (string.Equals(ServerAddress.SelectedItem.ToString(), "Novo Servidor", StringComparison.InvariantCultureIgnoreCase))
            {
                var authenticate = new Authenticate(this);
                authenticate.ShowDialog();

                // The dialog's results are handed to SelectedItem, which adds any missing server
                // or user and selects them; an empty result leaves the lists unchanged.
                SelectedItem(authenticate.ServerResult, authenticate.LoginResult, authenticate.CreateUser);
            }
            else
            {
                CheckServerStatus();
                // Users are loaded for the text shown in the server box.
                LoadUser(ServerAddress.Text);
            }
        }

        public void UserLogon_SelectedIndexChanged(object sender, EventArgs e)
        {
            DeniedAccessUser = false;
            ApplicationList.Items.Clear();

            if (string.Equals(UserLogon.SelectedItem.ToString(), "Novo Usuário", StringComparison.InvariantCultureIgnoreCase))
            {
                var server = ServerAddress.SelectedItem != null ? ServerAddress.SelectedItem.ToString() : null;
                var authenticate = new Authenticate(this, server);
                authenticate.ShowDialog();

                SelectedItem(authenticate.ServerResult, authenticate.LoginResult, authenticate.CreateUser);
            }
            // Checked again because the dialog may have moved the selection to a real user; if the
            // dialog was cancelled, the selection stays on "Novo Usuário" and no applications
            // load.
            if (!string.Equals(UserLogon.SelectedItem.ToString(), "Novo Usuário", StringComparison.InvariantCultureIgnoreCase))
            {
                if (Connected)
                {
                    GetUpdatedUserLogged(ServerAddress.SelectedItem.ToString(), UserLogon.SelectedItem.ToString());
                }
                LoadApplication();
            }
        }

        public void ApplicationList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(UserLogon.Text))
            {
                MessageBox.Show("Por favor selecione um usuário.", "Zeev Docs", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Only the search entry does anything here; the pool entry or an alias just stays
            // selected.
            if (string.Equals(ApplicationList.SelectedItem.ToString(), "Procurar...", StringComparison.CurrentCultureIgnoreCase))
            {
                UserToken = Integration.GetToken(ServerAddress.Text, UserLogon.Text);
                // A trailing slash on the server is trimmed before the page path is appended, so
                // "srv/" and "srv" both become "srv/pages/applicationlist.aspx".
                var applicationList = new ApplicationList(ServerAddress.Text.TrimEnd('/') + "/pages/applicationlist.aspx", UserToken);
                applicationList.ShowDialog();

                // An id of 0 with an empty code and an empty alias counts as a cancelled dialog,
                // and the earlier ApplicationId, ApplicationCode and ApplicationAlias are kept.
                if (applicationList.ApplicationId == 0 && string.IsNullOrEmpty(applicationList.ApplicationCode) && string.IsNullOrEmpty(applicationList.ApplicationAlias))
                    return;
                ApplicationId = applicationList.ApplicationId;
                ApplicationCode = applicationList.ApplicationCode;
                ApplicationAlias = applicationList.ApplicationAlias;

                // Adds the alias only once, so choosing the same application again does not add a
                // duplicate entry.
                if (!ApplicationList.Items.Contains(applicationList.ApplicationAlias))
                    ApplicationList.Items.Add(applicationList.ApplicationAlias);

                ApplicationList.SelectedItem = applicationList.ApplicationAlias;
            }
        }

        /// <summary>
        /// Adds the server and the user to their lists when they are missing and then selects them,
        /// server first. A session is stored only when the user was not already listed.
        /// </summary>
        public void SelectedItem(string server, string user, UserLoggedEntity userLogged)
        {
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(user))
                return;

            var newServer = true;
            var newUser = true;
            if (ServerAddress.Items.Contains(server))
            {
                newServer = false;
            }
            if (UserLogon.Items.Contains(user))
            {
                newUser = false;
            }
            if (newServer)
            {
                ServerAddress.Items.Add(server);
            }
            if (newUser)
            {
                UserLogon.Items.Add(user);
            }
            if (newUser && userLogged != null)
            {
                AddUserLogged(server, userLogged);
            }
            ServerAddress.SelectedItem = server;
            UserLogon.SelectedItem = user;
        }

        /// <summary>
        /// The remote refresh is skipped when the status is off-line or the pair is already cached.
        /// Otherwise the stored token is sent to the service. A null answer marks the user as
        /// denied; a user answer is cached, and it is persisted through UpdateAuthentication only
        /// when the returned token differs from the stored one.
        /// </summary>
        public void GetUpdatedUserLogged(string serverAddress, string userLogOn)
        {
            if (!Connected)
                return;

            if (UserLoggedHasUpdated(serverAddress, userLogOn))
                return;

            var token = Integration.GetToken(serverAddress, userLogOn);

            var userLogged = DesktopIntegrationServiceHelper.GetUpdatedUserLogged(serverAddress, token);

            // Nothing is cached for a denied user, so the next selection of that user asks the
            // service again.
            if (userLogged == null)
            {
                MessageBox.Show($"O acesso do usuário {userLogOn} foi revogado.",
                "Zeev Docs", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                DeniedAccessUser = true;

                return;
            }
            AddUserLogged(serverAddress, userLogged);

            if (string.Equals(token, userLogged.Token))
                return;

            Integration.UpdateAuthentication(serverAddress, userLogged, userLogOn);
        }

        private void AddUserLogged(string serverAddress, UserLoggedEntity userLogged)
        {
            // Servers are matched ignoring case under the current culture; the first match
            // receives the new session.
            var server = AuthenticateList.Where(x => string.Equals(x.Server, serverAddress, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

            if (server == null)
            {
                // The first session for a server creates its entry through the
                // AuthenticateDesignEntity constructor.
                server = new AuthenticateDesignEntity(serverAddress, userLogged);
                AuthenticateList.Add(server);
                return;
            }

            server.AuthenticateUser.Add(userLogged);
        }

        /// <summary>
        /// Returns true whenever a session for the server/user pair is cached, whatever its
        /// content.
        /// </summary>
        private bool UserLoggedHasUpdated(string server, string user)
        {
            return GetUserLogged(server, user) != null;
        }

        /// <summary>
        /// Both the server and the logon are matched ignoring case under the current culture; it
        /// returns null when either has no match.
        /// </summary>
        private UserLoggedEntity GetUserLogged(string server, string user)
        {
            var authenticateDesign = AuthenticateList
                .Where(x => string.Equals(x.Server, server, StringComparison.CurrentCultureIgnoreCase))
                .FirstOrDefault();

            if (authenticateDesign == null)
                return null;

            return authenticateDesign.AuthenticateUser
                .Where(x => string.Equals(x.LogOn, user, StringComparison.CurrentCultureIgnoreCase))
                .FirstOrDefault();
        }

        /// <summary>
        /// The on-line/off-line decision comes only from AddressHelper.IsEContent on the server box
        /// text. The Cursor property is set to AppStarting before the check and back to Default
        /// after it.
        /// </summary>
        public void CheckServerStatus()
        {
            Cursor = Cursors.AppStarting;
            if (AddressHelper.IsEContent(ServerAddress.Text))
                ChangeStatus(true);
            else
                ChangeStatus(false);
            Cursor = Cursors.Default;
        }

        private void ChangeStatus(bool isConnected)
        {
            // The search entry is removed first, so repeated status checks leave at most one copy;
            // removing an entry that is not in the list does nothing.
            ApplicationList.Items.Remove("Procurar...");
            if (isConnected)
            {
                ServerStatus.Text = "On-line";
                ServerStatus.ForeColor = Color.FromArgb(128, 255, 128);
                ApplicationList.Items.Add("Procurar...");
                // The update check runs with the current user box text, which may be empty.
                CheckUpdate(ServerAddress.Text, UserLogon.Text);
            }
            else
            {
                ServerStatus.Text = "Off-line";
                ServerStatus.ForeColor = Color.LightGray;
                // Selects the pool entry when it is in the list; otherwise nothing is selected.
                ApplicationList.SelectedItem = "Meus Documentos (Pool)";
            }
            Connected = isConnected;
            ServerStatus.Visible = true;
            VerifyServer.Visible = false;
        }

        /// <summary>
        /// Returns whether work may continue. An error response or any exception still returns true
        /// after logging through EventLogHelper and showing an error message; only "clientOld" or
        /// "clientNew" with a blocking action, or an unknown version value, returns false.
        /// </summary>
        private bool CheckUpdate(string server, string user)
        {
            bool permitirContinuar = false;
            try
            {
                xDocument = XDocument.Parse(DesktopIntegrationServiceHelper.CheckUpdate(server, user));

                // Elements on the document itself looks only at the root, so this is true exactly
                // when the root element is named "success".
                if (xDocument.Elements("success").Count() == 1)
                {
                    XElement version = xDocument.Descendants("version").FirstOrDefault();
                    XElement action = xDocument.Descendants("action").FirstOrDefault();
                    XElement message = xDocument.Descendants("message").FirstOrDefault();
                    XElement url = xDocument.Descendants("UrlUpdate").FirstOrDefault();

                    switch (version.Value)
                    {
                        case "clientOld":
                        case "clientNew":
                            permitirContinuar = CheckActionAndMessage(action, message, url);
                            break;
                        case "sameVersion":
                            permitirContinuar = true;
                            xDocument = null;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    permitirContinuar = true;
                    // A missing error element is replaced by an empty one, so the log line is
                    // written with empty text instead of failing.
                    var elError = xDocument.Element("error") != null ? xDocument.Element("error") : new XElement("error");

                    var log = new EventLogHelper();
                    log.Write($"Zeev Send File - CheckUpdate{Environment.NewLine}{elError.Value}");

                    MessageBox.Show("Não foi possivel realizar a verificação da versão.",
                    "Zeev Docs", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception e)
            {
                permitirContinuar = true;

                var log = new EventLogHelper();
                log.Write($"Zeev Send File - CheckUpdate{Environment.NewLine}{e}");

                MessageBox.Show($"Houve um erro na verificação da versão. {Environment.NewLine}" +
                    "Caso o erro persista, entre em contato com o suporte.",
                "Zeev Docs", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return permitirContinuar;
        }

        /// <summary>
        /// "continue" allows without a dialog, "showMessageContinue" allows after showing the
        /// message, and "showMessageBlock" shows the message and returns false. Any other action
        /// returns false without a dialog. Action names are compared ignoring case. Message and URL
        /// are read only for the two show actions.
        /// </summary>
        public bool CheckActionAndMessage(XElement action, XElement message, XElement url)
        {
            bool permitirContinuar = false;
            UpdateMessage updateMessage = null;
            if (action.Value.Equals("continue", StringComparison.CurrentCultureIgnoreCase))
            {
                permitirContinuar = true;
            }
            else if (action.Value.Equals("showMessageContinue", StringComparison.CurrentCultureIgnoreCase))
            {
                permitirContinuar = true;
                updateMessage = new UpdateMessage(message.Value, url.Value);
            }
            else if (action.Value.Equals("showMessageBlock", StringComparison.CurrentCultureIgnoreCase))
            {
                permitirContinuar = false;
                updateMessage = new UpdateMessage(message.Value, url.Value);
            }
            if (updateMessage != null)
                updateMessage.ShowDialog();

            return permitirContinuar;
        }
    }
}
