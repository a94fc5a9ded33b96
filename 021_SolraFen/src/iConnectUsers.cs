/*
 * Declares members for lookups keyed by a user path, file copying and naming, and per-server user
 * lists; nothing here defines behaviour, so results, null handling and call order depend on the
 * implementing class.
 */
using System.Collections.Generic;
using FenbetoFileControl;

namespace SolraFen
{
    public interface iConnectUsers
    {
        string ProxyPath(string userPath);
        string GetDirectoryUser(bool isTransmission);
        string CheckXmlUser(string path);
        /// <summary>
        /// Exposes only a getter, so callers can read this value but not assign it through the
        /// interface.
        /// </summary>
        string GetPathCurrentUser { get; }
        string CheckUploadFile(string pathCurrentUser);
        void CreateXMLProxy();
        string getNewFileName(string Id, string appCode);
        void FileCopy(string Source, string Destination);
        string GetProxyHost(string userPath);
        string GetProxyPort(string userPath);
        string GetByPassOnLocal(string userPath);
        /// <summary>
        /// These three listing members share a signature, taking a server name and returning a
        /// List&lt;string&gt;.
        /// </summary>
        List<string> ListCurrentUsers(string serverName);
        List<string> ListUsers(string serverName);
        List<string> ListDisconnectedUsers(string serverName);
        string GetStatusFiles();
        string GetFirstUser();
    }
}
