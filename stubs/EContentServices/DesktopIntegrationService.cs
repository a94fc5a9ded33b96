// Stand-in for the eContent server's DesktopIntegration WCF service (Services/DesktopIntegration.svc), the operations
// that the desktop integration program (015) calls: users come from the stand-in's own settings, the passwords arrive
// TripleDES-encrypted with IntegrationCriptografyKey, tokens are the user XML encrypted with CriptografyKey (read back
// by 014's UserLoggedEntity) and only tokens this server issued are known; transmission logs are kept in a file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Security.Criptography;

namespace EContentServices
{
    [ServiceContract]
    public partial interface IDesktopIntegration
    {
        [OperationContract] string TestConnect();
        [OperationContract] string CheckUpdate(string clientVersion, string loggedUserLogin);
        [OperationContract] string Authenticate(string userName, string password, string serialNumber);
        [OperationContract] UserLoggedEntity GetUserUserLoggedEntity(string token);
        [OperationContract] UserLoggedEntity GetUpdatedUserUserLogged(string token);
        [OperationContract] bool SaveTransmissionLogDoc(string[] protocol, long? indexId, string identifier, int applicationId, string workstation, long fileSize, string server, string userLogin, string endPath);
        [OperationContract] bool SaveTransmissionLogBatch(string[] protocol, long[] indIds, long[] indIdCover, string[] identifier, int applicationId, string workstation, long[] fileSize, string server, string userLogin, string endPath, string applicationCode);
        [OperationContract] bool SaveLogEndDocumentError(long id, int userId, string applicationCode, string error, int? userAssumeId);
        [OperationContract] byte[] DownloadEdit(int fileId, int applicationId, string applicationCode);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class DesktopIntegrationService : IDesktopIntegration
    {
        private readonly NameValueCollection _settings;
        private readonly HashSet<string> _tokens = new HashSet<string>();

        public DesktopIntegrationService(NameValueCollection settings)
        {
            _settings = settings;
        }

        /// <summary>users: "login:password" pairs separated by ',' (the user id is the position, from 1).</summary>
        private string[][] Users => (_settings["users"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(u => u.Split(new[] { ':' }, 2)).ToArray();

        public string TestConnect() => "eContent";

        public string CheckUpdate(string clientVersion, string loggedUserLogin)
        {
            var serverVersion = new Version(_settings["DesktopVersion"] ?? clientVersion);
            var compare = new Version(clientVersion).CompareTo(serverVersion);
            return new XElement("success",
                new XElement("version", compare == 0 ? "sameVersion" : compare < 0 ? "clientOld" : "clientNew"),
                new XElement("action", _settings["UpdateAction"] ?? "continue"),
                new XElement("message", "Versão " + serverVersion + " disponível no servidor."),
                new XElement("UrlUpdate", _settings["UrlUpdate"] ?? "")).ToString();
        }

        public string Authenticate(string userName, string password, string serialNumber)
        {
            var integration = new TripleDESText(_settings["IntegrationCriptografyKey"]);
            string login = integration.Decrypt(userName), pwd = integration.Decrypt(password);
            var users = Users;
            var index = Array.FindIndex(users, u => string.Equals(u[0], login, StringComparison.OrdinalIgnoreCase) && u.Length > 1 && u[1] == pwd);
            if (index < 0)
                return new XElement("error", "Usuário ou senha inválidos.").ToString();

            var user = new XElement("User", new XElement("Id", index + 1), new XElement("Name", users[index][0]),
                new XElement("LogOn", users[index][0]), new XElement("DisplayLogon", users[index][0]), new XElement("Active", true),
                new XElement("PermissionToken", ""), new XElement("CompanyId", 1), new XElement("CompanyAlias", "eContent"),
                new XElement("SerialNumber", serialNumber ?? ""), new XElement("NumberLevelsPool", 0));
            if (!string.IsNullOrEmpty(_settings["PoolCode"]))
                user.Add(new XElement("PoolId", _settings["PoolId"]), new XElement("PoolCode", _settings["PoolCode"]), new XElement("PoolAlias", _settings["PoolAlias"]));

            var token = new TripleDESText(_settings["CriptografyKey"]).Encrypt(user.ToString(SaveOptions.DisableFormatting));
            lock (_tokens)
                _tokens.Add(token);
            return new XElement("success", new XElement("token", token)).ToString();
        }

        public UserLoggedEntity GetUserUserLoggedEntity(string token)
        {
            lock (_tokens)
                if (token == null || !_tokens.Contains(token))
                    return null;
            return new UserLoggedEntity(token);
        }

        /// <summary>The user's current state under a fresh token (the user XML stamped with its issue time), as a server issues one:
        /// null once the user is no longer among the settings' users.</summary>
        public UserLoggedEntity GetUpdatedUserUserLogged(string token)
        {
            var user = GetUserUserLoggedEntity(token);
            if (user == null || !Users.Any(u => string.Equals(u[0], user.LogOn, StringComparison.OrdinalIgnoreCase)))
                return null;
            var key = new TripleDESText(_settings["CriptografyKey"]);
            var xml = XElement.Parse(key.Decrypt(token));
            xml.SetElementValue("Issued", DateTime.Now.Ticks);
            var fresh = key.Encrypt(xml.ToString(SaveOptions.DisableFormatting));
            lock (_tokens)
                _tokens.Add(fresh);
            return new UserLoggedEntity(fresh);
        }

        public bool SaveTransmissionLogDoc(string[] protocol, long? indexId, string identifier, int applicationId, string workstation, long fileSize, string server, string userLogin, string endPath)
        {
            return Log(new XElement("transmissionDoc", new XAttribute("protocol", string.Join(";", protocol ?? new string[0])),
                new XAttribute("indexId", indexId?.ToString() ?? ""), new XAttribute("identifier", identifier ?? ""), new XAttribute("applicationId", applicationId),
                new XAttribute("workstation", workstation ?? ""), new XAttribute("fileSize", fileSize), new XAttribute("server", server ?? ""),
                new XAttribute("userLogin", userLogin ?? ""), new XAttribute("endPath", endPath ?? "")));
        }

        public bool SaveTransmissionLogBatch(string[] protocol, long[] indIds, long[] indIdCover, string[] identifier, int applicationId, string workstation, long[] fileSize, string server, string userLogin, string endPath, string applicationCode)
        {
            return Log(new XElement("transmissionBatch", new XAttribute("protocol", string.Join(";", protocol ?? new string[0])),
                new XAttribute("indIds", string.Join(";", indIds ?? new long[0])), new XAttribute("identifier", string.Join(";", identifier ?? new string[0])),
                new XAttribute("applicationId", applicationId), new XAttribute("applicationCode", applicationCode ?? ""), new XAttribute("workstation", workstation ?? ""),
                new XAttribute("fileSize", string.Join(";", fileSize ?? new long[0])), new XAttribute("userLogin", userLogin ?? ""), new XAttribute("endPath", endPath ?? "")));
        }

        public bool SaveLogEndDocumentError(long id, int userId, string applicationCode, string error, int? userAssumeId)
        {
            return Log(new XElement("endDocumentError", new XAttribute("id", id), new XAttribute("userId", userId),
                new XAttribute("applicationCode", applicationCode ?? ""), error));
        }

        /// <summary>A document's file to edit: the file named by its id in the application's folder under appSetting EditFiles.</summary>
        public byte[] DownloadEdit(int fileId, int applicationId, string applicationCode)
        {
            return File.ReadAllBytes(Path.Combine(_settings["EditFiles"] ?? "EditFiles", applicationCode, fileId.ToString()));
        }

        /// <summary>Appends one line to the log file (appSetting TransmissionLog).</summary>
        private bool Log(XElement entry)
        {
            entry.Add(new XAttribute("date", DateTime.Now.ToString("s")));
            lock (_tokens)
                File.AppendAllText(_settings["TransmissionLog"] ?? "TransmissionLog.xml", entry.ToString(SaveOptions.DisableFormatting) + Environment.NewLine);
            return true;
        }
    }
}
