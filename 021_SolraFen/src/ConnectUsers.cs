/*
 * Finds Windows users on the local machine, maps each to a per-user documents folder and manages
 * the XML files used for document upload. It lists active Terminal Services sessions through
 * wtsapi32. It resolves each account to its profile directory through its SID and the registry
 * ProfileList key. PathUser then appends and creates the documents subfolder. Many public methods
 * share that chain (ListUsers, then CheckFolderUser, then PathUser) and then read or write
 * uploadPaths.xml, move queued XML files into TransmissionFiles, or report on the queue and on the
 * daily history log. Most methods catch any exception and throw a new Exception that carries only
 * the original text.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using WelvoRia;
using FenbetoFileControl;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Xml;
using System.Xml.Linq;

namespace SolraFen
{
    /// <summary>
    /// AutoDual makes the runtime generate a dual COM interface from this class's public members,
    /// so COM clients depend on the public method signatures and their order.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ConnectUsers : iConnectUsers
    {
        //WTS_CONNECTSTATE_CLASS
        public enum WTS_CONNECTSTATE_CLASS
        {
            /// <summary>
            /// Members take the implicit values 0 to 9 in declaration order, and the native state
            /// is read into this field as an integer, so reordering them would change which session
            /// counts as WTSActive.
            /// </summary>
            WTSActive, WTSConnected, WTSConnectQuery, WTSShadow, WTSDisconnected, WTSIdle,
            WTSListen, WTSReset, WTSDown, WTSInit
        }

        //WTS_INFO_CLASS
        public enum WTS_INFO_CLASS
        {
            /// <summary>
            /// The value is passed straight to WTSQuerySessionInformation as an integer, so each
            /// member's position must stay as declared; WTSUserName and WTSDomainName are the only
            /// members used here.
            /// </summary>
            WTSInitialProgram, WTSApplicationName, WTSWorkingDirectory, WTSOEMId, WTSSessionId,
            WTSUserName, WTSWinStationName, WTSDomainName, WTSConnectState, WTSClientBuildNumber,
            WTSClientName, WTSClientDirectory, WTSClientProductId, WTSClientHardwareId, WTSClientAddress,
            WTSClientDisplay, WTSClientProtocolType
        }

        //WTS_ SESSION_INFO
        private struct WTS_SESSION_INFO
        {
            /// <summary>
            /// PtrToStructure reads this struct from each element of the native session array, so
            /// the field order and types decide both the layout read and the stride that ListUsers
            /// adds per element.
            /// </summary>
            public int SessionID;
            /// <summary>
            /// LPStr marshals the native pointer as an ANSI string, which matches the ANSI
            /// conversions ListUsers uses for the user and domain names.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pWinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }

        //DllImport OpenServer
        [DllImport("wtsapi32.dll")]
        private static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] String pServerName);

        //DllImport WTSCloseServer
        [DllImport("wtsapi32.dll")]
        private static extern void WTSCloseServer(IntPtr hServer);

        //DllImport WTSEnumerateSessions
        [DllImport("wtsapi32.dll")]
        private static extern int WTSEnumerateSessions(IntPtr hServer,
                                                       [MarshalAs(UnmanagedType.U4)] int Reserved,
                                                       [MarshalAs(UnmanagedType.U4)] int Version,
                                                       ref IntPtr ppSessionInfo,
                                                       [MarshalAs(UnmanagedType.U4)] ref int pCount);

        //DllImport WTSFreeMemory
        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        //DllImport WTSQuerySessionInformation
        [DllImport("Wtsapi32.dll")]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);


        /// <summary>
        /// Funcao para obter o diretorio onde deve estar o arquivo XML que aponta para o diretorio TransmisstionFiles
        /// </summary>
        public String ProxyPath(String userPath)
        {
            return Path.Combine(userPath, "uploadPaths.xml");
        }


        /// <summary>
        /// Abre o servidor com o nome dado
        /// </summary>
        public static IntPtr OpenServer(String Name)
        {
            try
            {
                // ListUsers passes the loopback address text here; the returned handle must later
                // go to CloseServer.
                return WTSOpenServer(Name);
            }
            catch (Exception e)
            {
                // Wrapping the error keeps only its text, so callers see a plain Exception rather
                // than the original type; the same pattern recurs in most methods below.
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Fecha a conexNo atual
        /// </summary>
        public static void CloseServer(IntPtr ServerHandle)
        {
             // ListUsers calls this from its finally block, including when the handle is still
             // IntPtr.Zero because opening failed.
             WTSCloseServer(ServerHandle);
        }

        /// <summary>
        /// Obtem a lista de usuarios conectados ao servidor
        /// </summary>
        public List<string> ListUsers(string ServerName)
        {
            // Starts as IntPtr.Zero so the finally block has a value to close even if OpenServer
            // throws.
            IntPtr server = IntPtr.Zero;
            List<string> ret = new List<string>();
            try
            {
                // Diagnostic logging runs only when the PathLog app setting is non-empty; the same
                // check guards every WriteLog call.
                if(!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PathLog"]))
                {
                    WriteLog(ConfigurationManager.AppSettings["PathLog"], "ListUsers", null, "Initialize");
                }
                server = OpenServer(ServerName);

                IntPtr ppSessionInfo = IntPtr.Zero;
                IntPtr ppsessionName = IntPtr.Zero;

                IntPtr ppDomainName = IntPtr.Zero;
                Int32 count = 0;

                // Reserved must be 0 and Version 1; on a non-zero return ppSessionInfo points to a
                // native array of count WTS_SESSION_INFO entries, which this method must free.
                Int32 retval = WTSEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref count);
                // The managed size of the struct is used as the stride between array elements, so
                // it must equal the native element size.
                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));

                // The pointer is kept as a 64-bit integer so it can be advanced by dataSize per
                // element and turned back into an IntPtr for each read.
                Int64 current = (Int64)ppSessionInfo;
                UInt32 bytes_returned = 0;

                // A zero return means enumeration failed; then no buffer is freed and the method
                // returns an empty list.
                if (retval != 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Reads the element at the current address, then moves to the next one;
                        // for example, with a stride of 24 bytes, the third session is read at
                        // base plus 48.
                        WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFO));
                        current += dataSize;
                        // Each query allocates a native buffer and returns it through the out
                        // pointer; both buffers are converted before they are freed below.
                        WTSQuerySessionInformation(server, si.SessionID, WTS_INFO_CLASS.WTSUserName, out ppsessionName, out bytes_returned);
                        WTSQuerySessionInformation(server, si.SessionID, WTS_INFO_CLASS.WTSDomainName, out ppDomainName, out bytes_returned);
                        // Sessions with no user name, such as the listener or services session,
                        // and any session that is not WTSActive are skipped, so disconnected users
                        // never appear in the result.
                        if (!string.IsNullOrEmpty(Marshal.PtrToStringAnsi(ppsessionName).ToString()) && si.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                        {
                            ret.Add(Marshal.PtrToStringAnsi(ppDomainName) + "\\" + Marshal.PtrToStringAnsi(ppsessionName));
                        }
                        // Both per-session buffers are freed on every iteration, whether or not
                        // the session was added.
                        WTSFreeMemory(ppsessionName);
                        WTSFreeMemory(ppDomainName);
                    }
                    // The session array is freed only after all entries have been read, because
                    // each element is read straight from this buffer.
                    WTSFreeMemory(ppSessionInfo);
                }
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PathLog"]))
                {
                    // Writes the collected list to the log with a fixed message text.
                    WriteLog(ConfigurationManager.AppSettings["PathLog"], "ListUsers", ret, "line: - 168");
                }
                return ret;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            finally
            {
                // Runs after both a normal return and a rethrow, so the server handle is released
                // on every path.
                CloseServer(server);
            }
        }

        /// <summary>
        /// Merges the documents folders of active users with those of profiles that have no active
        /// session; Distinct removes repeats. The two update methods below work on this list.
        /// </summary>
        private List<string> GetAllUsers() {
            var result = new List<string>();

            // Active users' folders come back as "...\Zeev Docs", already created by PathUser.
            result.AddRange(this.GetAllUserOnPaths());

            foreach (var dirUser in this.ListDisconnectedUsers(IPAddress.Loopback.ToString()))
            {
                result.Add(dirUser.Replace("TransmissionFiles", ""));
            }

            return result.Distinct().ToList();
        }

        /// <summary>
        /// Writes one custom transmission folder into every user's uploadPaths.xml, or creates the
        /// file with empty proxy values when it is missing.
        /// </summary>
        public void UpdateCustomTransmissionFiles(string customTransmissionFiles)
        {
            var usersDir = this.GetAllUsers();

            foreach (var userDir in usersDir)
            {
                var xmlPath = Path.Combine(userDir, "uploadPaths.xml");

                if (File.Exists(xmlPath))
                {
                    XDocument docXml;

                    try
                    {
                        // A file that is not well-formed XML is skipped and left as it is; other
                        // load errors, such as access denied, escape the method.
                        docXml = XDocument.Load(xmlPath);
                    }
                    catch (XmlException) { continue; }
                    // When the root or the paths element is missing, the document is neither
                    // changed nor saved.
                    if (docXml.Element("eContent") != null && docXml.Element("eContent").Element("paths") != null)
                    {
                        if (docXml.Element("eContent").Element("paths").Element("path") != null)
                        {
                            // Only the first path element is overwritten; any further path
                            // elements keep their folders and still count as upload sources.
                            docXml.Element("eContent").Element("paths").Element("path").SetAttributeValue("folder", customTransmissionFiles);
                        }
                        else
                        {
                            XElement customPath = new XElement("path", new XAttribute("folder", customTransmissionFiles));
                            docXml.Element("eContent").Element("paths").Add(customPath);
                        }
                        docXml.Save(xmlPath);
                    }
                }
                else
                {
                    // Empty host, port and bypass values are written so the new file has the same
                    // shape as the ones CreateXMLProxy and UpdateProxyAllUsers produce.
                    this.CreateProxyXML("", "", "", xmlPath, customTransmissionFiles);
                }
            }
        }

        /// <summary>
        /// Sets the same proxy host, port and bypass flag in every user's uploadPaths.xml, creating
        /// the file when it does not exist.
        /// </summary>
        public void UpdateProxyAllUsers(string host, string port, string byPassOnLocal)
        {
            var usersDir = this.GetAllUsers();

            foreach (var userDir in usersDir)
            {
                string xmlPath = Path.Combine(userDir, "uploadPaths.xml");

                if (File.Exists(xmlPath))
                {
                    XDocument docXml;

                    try
                    {
                        docXml = XDocument.Load(xmlPath);
                    }
                    catch (XmlException) { continue; }

                    // A file without an eContent root is left untouched; a missing proxy element
                    // is added under the root.
                    if (docXml.Element("eContent") != null)
                    {
                        if (docXml.Element("eContent").Element("proxy") != null)
                        {
                            docXml.Element("eContent").Element("proxy").SetAttributeValue("host", host);
                            docXml.Element("eContent").Element("proxy").SetAttributeValue("port", port);
                            docXml.Element("eContent").Element("proxy").SetAttributeValue("byPassOnLocal", byPassOnLocal);
                        }
                        else
                        {
                            XElement proxy = new XElement(
                                "proxy",
                                new XAttribute("host", host),
                                new XAttribute("port", port),
                                new XAttribute("byPassOnLocal", byPassOnLocal));
                            docXml.Element("eContent").Add(proxy);
                        }
                        docXml.Save(xmlPath);
                    }
                }
                else
                {
                    // A new file gets an empty custom folder, which the path readers ignore
                    // because they skip empty folder attributes.
                    this.CreateProxyXML(host, port, byPassOnLocal, xmlPath);
                }
            }
        }

        /// <summary>
        /// Writes a complete uploadPaths.xml with header, one path element and a proxy element;
        /// customTempPath defaults to empty for callers that only set the proxy.
        /// </summary>
        private void CreateProxyXML(string host, string port, string byPassOnLocal, string fullpath, string customTempPath = "") 
        {
            // Any failure, such as a missing directory or access denied, is swallowed, so the
            // caller carries on and no file exists afterwards.
            try
            {
                XDocument docXML = new XDocument();
                docXML.Add(new XElement("eContent",
                    new XElement("header",
                        new XElement("module",
                            new XAttribute("name", "WebScan.Upload"),
                            new XAttribute("version", "1.1")),
                        new XElement("publication", new XAttribute("date", DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss:fff")))),
                    new XElement("paths", new XElement("path", new XAttribute("folder", customTempPath))),
                    new XElement("proxy",
                        new XAttribute("host", host),
                        new XAttribute("port", port),
                        new XAttribute("byPassOnLocal", byPassOnLocal)
                    )
                ));
                docXML.Save(fullpath);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Obter todos os usuários conectados ao servidor
        /// </summary>
        private List<string> GetAllUserOnPaths()
        {
            // Returns the existing documents folder of each active session's user; the folders are
            // created by PathUser along the way.
            List<string> paths = new List<string>();
            List<string> users;
            string path = string.Empty;
            try{
                users = ListUsers(IPAddress.Loopback.ToString());
                if (users.Count() > 0){
                    for (int i = 0; i < users.Count; i++){
                            path = PathUser(CheckFolderUser(users[i].ToString()));
                            // PathUser has just created the folder, so this check mainly guards
                            // against a failed or redirected creation.
                            if (Directory.Exists(path)) {
                                paths.Add(path);
                            }
                    }
                }
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PathLog"]))
                {
                    WriteLog(ConfigurationManager.AppSettings["PathLog"], "GetAllUserOnPaths", paths, null);
                }
            }catch (Exception e) {
                throw new Exception(e.ToString());
            }
            return paths;
        }

        /// <summary>
        /// Obter a coleções de caminhos que o Boomerang deverá realizar a monitoração para realizar o transporte de documentos 
        /// </summary>
        public List<string> GetPathsCollectionToUpload()
        {
            // Builds the list of folders to watch: each active user's TransmissionFiles folder
            // plus every non-empty custom folder listed in that user's uploadPaths.xml, with
            // duplicates removed.
            List<string> resultPaths = new List<string>();
            List<string> allUsersZeeV = GetAllUserOnPaths();
            XDocument xmlDoc = null;
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PathLog"]))
            {
                WriteLog(ConfigurationManager.AppSettings["PathLog"], "GetPathsCollectionToUpload", allUsersZeeV, null);
            }
            try
            {
                foreach (var pathCurrentUser in allUsersZeeV)
                {
                    string pathUploadPaths = Path.Combine(pathCurrentUser, "uploadPaths.xml");
                    // TransmissionFiles is added only if it already exists; this method does not
                    // create it.
                    string pathTransmission = Path.Combine(pathCurrentUser, "TransmissionFiles");
                    if (Directory.Exists(pathTransmission))
                    {
                        resultPaths.Add(pathTransmission);
                    }
                    if (File.Exists(pathUploadPaths))
                    {
                        try
                        {
                            // A malformed file skips the rest of this user, but that user's
                            // TransmissionFiles folder, if it exists, has already been added.
                            xmlDoc = XDocument.Load(pathUploadPaths);
                        }
                        catch (XmlException) { continue; }

                        // Expects an eContent root with a paths child; path elements with no
                        // folder attribute or an empty one are dropped, so the placeholder written
                        // by CreateProxyXML never becomes a watched folder.
                        List<string> customPaths = xmlDoc.Element("eContent").Element("paths").Elements("path")
                                                .Where(x => x.Attribute("folder") != null && !string.IsNullOrEmpty(x.Attribute("folder").Value)).Select(x => x.Attribute("folder").Value).ToList();
                        if (customPaths != null && customPaths.Count > 0)
                        {
                            resultPaths.AddRange(customPaths);
                        }
                    }
                }
                // When nothing was found, the first active user's TransmissionFiles folder is used
                // and created; with no active sessions GetFirstUser returns an empty string, which
                // then becomes the only entry.
                if (resultPaths.Count == 0)
                {
                    resultPaths.Add(GetFirstUser());
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            return resultPaths.Distinct().ToList();
        }

        /// <summary>
        /// Rotina para gravar o arquivo texto de log do Upload de documentos via WebScan
        /// </summary>
        /// <param name="path">Caminho onde o arquivo uploadLog.txt será gravado</param>
        /// <param name="method">Nome do método que gerou o log</param>
        /// <param name="response">Lista de Strings que contém o response do método</param>
        /// <param name="message">Mensagem Format</param>
        private void WriteLog(string path, string method, List<string> response, string message)
        {
            // Appends one block per call to a text file under the configured log folder:
            // timestamp, method name, optional response lines, optional message and a separator
            // line.
            StreamWriter log = null;
            string pathfile = path + "\\uploadLog.txt";
            try
            {
                // The second argument opens the file in append mode, so each call adds to the
                // existing log and creates the file when it is absent.
                log = new StreamWriter(pathfile, true);

                log.WriteLine(System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss.fff").ToString());
                log.WriteLine("");
                log.WriteLine("Method: " + method);

                if (response != null && response.Count > 0)
                {
                    log.WriteLine("Response:");
                    foreach (var item in response)
                    {
                        log.WriteLine(" - " + item);
                    }
                }
                log.WriteLine("");
                if (!string.IsNullOrEmpty(message))
                {
                    log.WriteLine("Message: " + message);
                    log.WriteLine("");
                }
                log.WriteLine("----------------------------------------------------------------------------------------");
                log.WriteLine("");
                log.Flush();
                log.Close();
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

        }
        /// <summary>
        /// Obtem todos os caminhos de transmissão dos usuários desconectados
        /// </summary>
        public List<string> GetAllPathsUserDisconected()
        {
            // Collects the watched folders of profiles with no active session: their
            // TransmissionFiles folders plus the custom folders listed in their uploadPaths.xml.
            List<string> returnPaths = new List<string>();

            // The empty catch below ends the scan on any error and still returns the folders
            // collected up to that point.
            try
            {
                List<string> listPaths = ListDisconnectedUsers(IPAddress.Loopback.ToString());
                XDocument docXML;

                foreach (var pathTransmission in listPaths)
                {
                    string pathCheckUploadPaths = pathTransmission.TrimEnd('\\').Replace("TransmissionFiles", "uploadPaths.xml");
                    if (Directory.Exists(pathTransmission))
                    {
                        returnPaths.Add(pathTransmission);
                    }

                    if (File.Exists(pathCheckUploadPaths))
                    {
                        try
                        {
                            docXML = XDocument.Load(pathCheckUploadPaths);
                        }
                        catch (XmlException) { continue; }
                        // Uses the same filter as GetPathsCollectionToUpload, so both methods
                        // treat empty folder attributes the same way.
                        List<string> customPaths = docXML.Element("eContent").Element("paths").Elements("path")
                                                .Where(x => x.Attribute("folder") != null && !string.IsNullOrEmpty(x.Attribute("folder").Value)).Select(x => x.Attribute("folder").Value).ToList();
                        if (customPaths != null && customPaths.Count > 0)
                        {
                            returnPaths.AddRange(customPaths);
                        }
                    }
                }
            }
            catch {}
            return returnPaths.Distinct().ToList();
        }


        /// <summary>
        /// Obter o diretorio que o boomerang deve estar no monitoramento no instante da execução da funcao
        /// </summary>
        public List<string> ListCurrentUsers(String ServerName)
        {
            // Returns the TransmissionFiles folders of active users, and only those that already
            // exist.
            try
            {
                List<string> users = ListUsers(ServerName);
                List<string> paths = new List<string>();
                string path = string.Empty;
                if (users.Count() > 0)
                {
                    for (int i = 0; i < users.Count; i++)
                    {
                        // PathUser creates the documents folder, but TransmissionFiles is only
                        // tested here and never created.
                        path = PathUser(CheckFolderUser(users[i].ToString()));
                        path = Path.Combine(path, "TransmissionFiles");
                        if (Directory.Exists(path))
                        {
                            paths.Add(path);
                        }
                    }
                }
                return paths;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }


        /// <summary>
        /// Obter o diretorio que o boomerang deve estar no monitoramento no instante da execução da funcao de todos os usuarios desconectados
        /// </summary>
        public List<string> ListDisconnectedUsers(String serverName)
        {
            try
            {
                // Finds profile folders whose owner has no active session and which contain a
                // TransmissionFiles folder; before returning each one, it moves that user's queued
                // XML files into it.
                List<string> userList = ListUsers(serverName);
                // usersOn holds the registry profile paths of active users, in the same form as
                // the directory names enumerated below, so the two can be compared as exact
                // strings.
                String[] usersOn = new String[userList.Count];
                String path;
                List<String> _userFolder;


                if (userList.Count > 0)
                {
                    for (int i = 0; i < userList.Count; ++i)
                    { usersOn[i] = CheckFolderUser(userList[i].ToString()); }
                }

                // Uses the Users folder under the system drive, or "Documents and Settings" when
                // Users does not exist.
                path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\Users";
                if (!Directory.Exists(path))
                {
                    path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\Documents and Settings";
                }

                _userFolder = new List<String>();

                foreach (string dir in Directory.GetDirectories(path))
                {
                    // The returned entries end with a backslash; GetAllUsers and
                    // GetAllPathsUserDisconected strip or trim around it.
                    string userFolder = dir + "\\Zeev Docs\\TransmissionFiles\\";
                    // Profiles without a TransmissionFiles folder, and profiles whose path matches
                    // an active user exactly, are skipped.
                    if (Directory.Exists(userFolder) && !usersOn.Contains(dir))
                    {
                        // CheckUploadFile moves XML files from the custom folders in this
                        // profile's uploadPaths.xml into its TransmissionFiles folder, so calling
                        // this method changes the file system.
                        this.CheckUploadFile(dir + "\\Zeev Docs\\");
                        _userFolder.Add(userFolder);
                    }
                }
                return _userFolder;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Obter o diretorio em que o boomerang deve estar no momento da execução do processo no usuario que iniciou uma sessao mais cedo no servidor
        /// </summary>
        public String GetFirstUser()
        {
            // Picks the first active user in enumeration order and returns that user's
            // TransmissionFiles path, creating the folder if needed; it returns an empty string
            // when no session is active.
            List<string> users = new List<string>();
            string path = string.Empty;
            try
            {
                users = ListUsers(IPAddress.Loopback.ToString());
                if (users.Count() > 0)
                {
                    
                        // This uses the registry profile path directly, without the fallback
                        // PathUser applies when the profile directory is missing.
                        path = CheckFolderUser(users[0].ToString());
                        path = Path.Combine(path, "Zeev Docs\\TransmissionFiles");
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                    
                }
                return path;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

        }

        /// <summary>
        /// Obtém o Caminho da pasta de transmissão do boomerang
        /// </summary>
        /// <param name="isTransmission"> TRUE retorna caminho do diretorio de transmissões, FALSE retorna caminho do uploadPaths.xml </param>
        ///<return> Retorna o caminho da pasta de transmissão/uploadPaths </return>
        public string GetTransmissionFilePath(bool isTransmission)
        {
            // A non-empty CustomTransmissionFiles app setting is returned for both values of
            // isTransmission, so it overrides both the transmission folder and the configuration
            // folder.
            string customTransmissionFilesPath = ConfigurationManager.AppSettings["CustomTransmissionFiles"];

            if (!string.IsNullOrEmpty(customTransmissionFilesPath))
            {
                return customTransmissionFilesPath;
            }
            return GetDirectoryUser(isTransmission);
        }


        /// <summary>
        /// Obtem o diretório de escrita do usuário atual
        /// </summary>
        /// <param name="isTransmission">TRUE retorna caminho do diretorio de transmissões, FALSE retorna caminho do uploadPaths.xml</param>
        ///<returns>Retorna um diretorio do cliente que será utilizado como destino para a criação do documento xml que será transmitido para o WEBSCAN</returns>
        public String GetDirectoryUser(bool isTransmission)
        {
            try
            {
                // Resolves the current process's profile to its documents folder, then lets
                // CheckXmlUser move files named by IntegrationConfiguration.xml.
                string pathCurrentUserProfile = PathUser(GetCurrentUser);
                // This runs for both values of isTransmission, so the file move in CheckXmlUser
                // happens even when only the configuration folder is wanted.
                string pathTransmissionFiles = CheckXmlUser(pathCurrentUserProfile);

                if (!isTransmission)
                {
                    return pathCurrentUserProfile;
                }
                return pathTransmissionFiles;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Função para verificar se existe o xml de configuração do boomerang
        /// </summary>
        ///<return> Retorna o diretorio de transmissão do boomerang para o WebScan</return>
        public string CheckXmlUser(string path)
        {
            try
            {
                // Returns path\TransmissionFiles; when IntegrationConfiguration.xml sits beside
                // it, CompareXML first moves files from the folder that configuration names.
                string pathXmlConfig = Path.Combine(path, "IntegrationConfiguration.xml");
                path = Path.Combine(path, "TransmissionFiles");

                // The TransmissionFiles folder is not created here; CompareXML's move needs it to
                // exist already.
                if (File.Exists(pathXmlConfig))
                {
                    this.CompareXML(pathXmlConfig, path);
                }
                return path;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }
        /// <summary>
        /// Get pathh from GetCurrentUser
        /// </summary>
        public string GetPathCurrentUser
        {
            get
            {
                try
                {
                    // Creates the documents folder under USERPROFILE if needed, so every read of
                    // this property may touch the disk.
                    return PathUser(GetCurrentUser);
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }
        }

        /// <summary>
        /// Retorna o Diretório base de escrita do usuário atual Logado
        /// </summary>
        private static string GetCurrentUser
        {
            get
            {
                // Reads USERPROFILE of the running process, not of an interactive session, so a
                // service sees its own profile.
                return Environment.GetEnvironmentVariable("USERPROFILE");
            }
        }

        /// <summary>
        /// Obtem o diretorio de perfil do usuario a partir do registro do Windows
        /// </summary>
        private static string CheckFolderUser(string user)
        {
            string result = string.Empty;
            string userName = string.Empty;

            if (user.Contains("\\"))
            {
                userName = user.Split('\\')[1].ToString();
            }
            else
            {
                userName = user;
            }

            NTAccount account = null;
            // Only Azure AD accounts keep a domain, the fixed "AzureAD" authority; every other
            // account is resolved by bare user name, which uses the machine's default lookup
            // order.
            if (user.Contains("AzureAD"))
            {
                account = new NTAccount("AzureAD", userName);
            }
            else
            {
                account = new NTAccount(userName);
            }

            if (account != null)
            {
                // Translate throws IdentityNotMappedException when the name cannot be resolved,
                // and that exception propagates to the caller.
                SecurityIdentifier sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
                if (sid != null)
                {
                    // ProfileList holds one subkey per SID, and ProfileImagePath gives that
                    // profile's directory.
                    RegistryKey rKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\" + sid.ToString());
                    if (rKey != null)
                    {
                        object value = rKey.GetValue("ProfileImagePath");
                        if (value != null)
                        {
                            result = value.ToString();
                        }
                    }
                }
            }

            // An empty string comes back when the key or the value is missing, and PathUser then
            // falls back to the current user's folder.
            return result;
        }

        private static string PathUser(string pathUser)
        {
            // Directory.Exists is false for an empty string, so an unresolved profile becomes
            // "%SystemDrive%\Users\<current process user>"; for example "" becomes
            // "C:\Users\svcuser\Zeev Docs".
            if (!Directory.Exists(pathUser))
            {
                pathUser = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\Users\\" + Environment.UserName;
            }
            pathUser = Path.Combine(pathUser, "Zeev Docs");
            if (!Directory.Exists(pathUser))
            {
                Directory.CreateDirectory(pathUser);
            }
            return pathUser;
        }

        /// <summary>
        /// Verifica se o caminho possui xml e realiza o controle de mudança.
        /// </summary>
        private void CompareXML(string pathXml, string pathTransmission)
        {
            string pathUser;
            // Reads the first transmissionPath element; when that folder exists, its XML files are
            // moved to the new TransmissionFiles folder, and the element is then rewritten so it
            // points there.
            XDocument doc = XDocument.Load(pathXml);
            pathUser = doc.Descendants("transmissionPath").FirstOrDefault().Value;
            if(Directory.Exists(pathUser))
            {
                // MoveXML returns false when the stored path already equals the target, so after
                // one migration the file is no longer saved.
                if (MoveXML(pathUser, pathTransmission))
                {
                    doc.Descendants("transmissionPath").FirstOrDefault().Value = pathTransmission;
                    doc.Save(pathXml);
                }
            }
        }

        /// <summary>
        /// Verifica se existe o XML "uploadPaths.xml" e move os arquivos de XML contidos neste diretorio
        /// </summary>
        public String CheckUploadFile(String pathCurrentUser)
        {
            // Uses the given documents folder, or the current user's when the argument is empty,
            // and moves the XML files of every custom folder in its uploadPaths.xml into its
            // TransmissionFiles folder.
            var resultPath = string.Empty;
            var resultUploadPathPath = string.Empty;
            // This one-element array only supplies the anonymous type shape {path} that
            // DeserializeAnonymousType needs; its content is replaced.
            var lstResultPaths = new[] { new { path = string.Empty } };

            try
            {
                if (string.IsNullOrEmpty(pathCurrentUser))
                {
                    resultPath = Path.Combine(this.GetPathCurrentUser, "TransmissionFiles");
                    resultUploadPathPath = Path.Combine(this.GetPathCurrentUser, "uploadPaths.xml");
                }
                else
                {
                    resultPath = Path.Combine(pathCurrentUser, "TransmissionFiles");
                    resultUploadPathPath = Path.Combine(pathCurrentUser, "uploadPaths.xml");
                }

                if (File.Exists(resultUploadPathPath))
                {
                    // GetPathsCollection returns JSON such as [{"path":"D:\\scan"}], or an empty
                    // string when the file holds no usable entries.
                    var resultGetPathsCollection = this.GetPathsCollection(resultUploadPathPath);

                    if (string.IsNullOrEmpty(resultGetPathsCollection) == false)
                    {
                        lstResultPaths = JsonConvert.DeserializeAnonymousType(resultGetPathsCollection, lstResultPaths);                        
                        if (lstResultPaths != null)
                        {
                            var result = lstResultPaths.Select(x => x.path).ToList();
                            
                            foreach (var oPath in result)
                            {
                                // Folders that no longer exist are skipped; a folder equal to the
                                // target is skipped inside MoveXML.
                                if (oPath != null && Directory.Exists(oPath.ToString()))
                                {
                                    MoveXML(oPath.ToString(), resultPath);
                                }
                            }
                        }
                    }
                }
                // The TransmissionFiles path is returned even when nothing was moved, and whether
                // or not it exists.
                return resultPath;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Realiza a movimentação dos arquivos XML para o diretorio TransmissionFiles
        /// </summary>
        private static bool MoveXML(String path, String pathTransmission)
        {
            // Moves every file ending in ".xml" (any case) from path into pathTransmission; it
            // returns false without touching anything when path is empty or the same string as the
            // target.
            if (!string.IsNullOrEmpty(path) && !path.Equals(pathTransmission))
            {

                // Process the list of XML files found in the directory.
                String wildCard = "*.xml";

                // TrimStart turns "*.xml" into ".xml", which is matched as a case-insensitive
                // suffix on each full file name.
                String[] xmlFiles = Directory.GetFiles(path).Where(f => f.EndsWith(wildCard.TrimStart('*'), StringComparison.OrdinalIgnoreCase)).ToArray();
                foreach (String arquivo in xmlFiles)
                {
                    // GetFiles already returns full paths, so Combine keeps the file path and
                    // GetFileName extracts just the name.
                    String FileXML = Path.GetFileName(Path.Combine(path, arquivo));
                    String MoveFrom = Path.Combine(path, FileXML);
                    String MovieTo = Path.Combine(pathTransmission, FileXML);

                    // File.Move throws if the target already has a file of that name or the target
                    // folder is missing, which stops the loop and passes the error to the caller.
                    File.Move(MoveFrom, MovieTo);
                }

                // True only means the source was a different folder; it is returned even when
                // there were no files to move.
                return true;
            }

            return false;
        }

        public void CreateXMLProxy()
        {

            // Creates the current user's uploadPaths.xml only when it is absent, taking its proxy
            // values from the system default proxy; an existing file is never changed.
            XDocument xMld = new XDocument();
            XElement root = new XElement("header");
            XElement eContent = new XElement("eContent");
            string host = string.Empty;
            string port = string.Empty;
            string byPassonLocal = string.Empty; 


            // Reading GetPathCurrentUser also creates the documents folder, so the file can be
            // saved there.
            string xmlFullPath = this.ProxyPath(this.GetPathCurrentUser);
            try
            {

                if (!File.Exists(xmlFullPath))
                {
                    XElement module = new XElement("module");
                    module.SetAttributeValue("name", "WebScan.Upload");
                    module.SetAttributeValue("version", "1.0");
                    root.Add(module);

                    module = new XElement("publication");
                    module.SetAttributeValue("date", DateTime.Now.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture));
                    root.Add(module);

                    eContent.Add(root);
                    eContent.Add(new XElement("paths"));
                    module = new XElement("proxy");
                    // When there is no default proxy or it has no address, host, port and bypass
                    // stay empty strings.
                    WebProxy proxy = WebProxy.GetDefaultProxy();
                    if (proxy != null && proxy.Address != null)
                    {
                        host = proxy.Address.Host;
                        port = proxy.Address.Port.ToString();
                        // The bypass flag is stored as "1" or "0"; GetByPassOnLocal returns it as
                        // text.
                        byPassonLocal = proxy.BypassProxyOnLocal ? "1" : "0";
                    }

                    module.SetAttributeValue("host", host);
                    module.SetAttributeValue("port", port);
                    module.SetAttributeValue("byPassOnLocal", byPassonLocal);
                    eContent.Add(module);

                    xMld.Add(eContent);
                    xMld.Save(xmlFullPath);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        public string GetProxyPort(string userPath)
        {
            XDocument doc = null;
            string returnPort = string.Empty;
            string pathProxy = string.Empty;

            try
            {
                // An empty userPath leaves pathProxy empty, and File.Exists("") is false, so the
                // default is returned.
                if (!string.IsNullOrEmpty(userPath))
                {
                    pathProxy = ProxyPath(userPath);
                }

                if (File.Exists(pathProxy))
                {
                    doc = this.LoadXml(pathProxy);
                    // The whole element chain is checked before use, so a file with another root
                    // gives "0" rather than an exception.
                    returnPort = doc.Element("eContent") != null && doc.Element("eContent").Element("proxy") != null && doc.Element("eContent").Element("proxy").Attribute("port") != null
                                 ? doc.Element("eContent").Element("proxy").Attribute("port").Value : "0";
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

            // An empty port attribute is also turned into "0".
            return (string.IsNullOrEmpty(returnPort)) ? "0" : returnPort;
        }

        /// <summary>
        /// Same lookup as GetProxyPort for the host attribute, but the default here is an empty
        /// string rather than "0".
        /// </summary>
        public string GetProxyHost(string userPath)
        {
            XDocument doc = null;
            string returnHost = string.Empty;
            string pathProxy = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(userPath))
                {
                    pathProxy = ProxyPath(userPath);
                }

                if (File.Exists(pathProxy))
                {
                    doc = this.LoadXml(pathProxy);
                    returnHost = doc.Element("eContent") != null && doc.Element("eContent").Element("proxy") != null && doc.Element("eContent").Element("proxy").Attribute("host") != null
                                 ? doc.Element("eContent").Element("proxy").Attribute("host").Value : "";
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

            return returnHost;
        }

        /// <summary>
        /// Same lookup for byPassOnLocal; missing or empty values come back as "0".
        /// </summary>
        public string GetByPassOnLocal(string userPath)
        {
            XDocument doc = null;
            string returnByPass = string.Empty;
            string pathProxy = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(userPath))
                {
                    pathProxy = ProxyPath(userPath);
                }

                if (File.Exists(pathProxy))
                {
                    doc = LoadXml(pathProxy);
                    returnByPass = doc.Element("eContent") != null && doc.Element("eContent").Element("proxy") != null && doc.Element("eContent").Element("proxy").Attribute("byPassOnLocal") != null
                                 ? doc.Element("eContent").Element("proxy").Attribute("byPassOnLocal").Value : "0";
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

            return (string.IsNullOrEmpty(returnByPass)) ? "0" : returnByPass;
        }

        /// <summary>
        /// Serializes the non-empty folder attributes of eContent/paths/path as a JSON array of
        /// {path} objects for CheckUploadFile; for example two folders give
        /// [{"path":"A"},{"path":"B"}].
        /// </summary>
        private string GetPathsCollection(string path)
        {
            var resultData = default(object);

            try
            {
                if (File.Exists(path))
                {
                    resultData = XDocument.Load(path).Element("eContent").Element("paths").Elements("path")
                                                .Where(element => element.Attribute("folder") != null && !string.IsNullOrEmpty(element.Attribute("folder").Value))
                                                .Select(element => new { path = element.Attribute("folder").Value }).ToList();
                }

                // A missing file leaves resultData null, so an empty string is returned; a file
                // with no usable entries returns "[]".
                return (resultData == null) ? string.Empty : JsonConvert.SerializeObject(resultData);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Builds a unique XML file name in the current user's TransmissionFiles folder, creating
        /// the folder when needed.
        /// </summary>
        public string getNewFileName(string Id, string appCode)
        {
            string newFileName;
            string pathTrans = Path.Combine(this.GetPathCurrentUser, "TransmissionFiles");
            try
            {
                if (!Directory.Exists(pathTrans))
                {
                    Directory.CreateDirectory(pathTrans);
                }

                // The first candidate has the form "<TransmissionFiles>//CWD_<appCode>_<Id>.XML".
                newFileName = pathTrans + "//CWD_" + appCode + "_" + Id + ".XML";

                int newID = 1;
                // Counts up until the name is free; for example with Id "12" and appCode "AB",
                // when CWD_AB_12.XML and CWD_AB_12(1).XML both exist the result is
                // CWD_AB_12(2).XML.
                while (File.Exists(newFileName))
                {
                    newFileName = pathTrans + "//CWD_" + appCode + "_" + Id + "(" + Convert.ToString(newID) + ").XML";
                    newID += 1;
                }
                // Only the part after the folder is upper-cased, so the folder keeps its case
                // while the file name becomes upper case.
                return pathTrans + newFileName.Substring(pathTrans.Length).ToUpper();
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Copies without overwrite, so an existing destination makes CopyTo throw; after copying,
        /// attributes such as read-only are reset to Normal on the copy.
        /// </summary>
        public void FileCopy(String Source, String Destination)
        {
            FileInfo info;
            try
            {
                info = new FileInfo(Source);

                info.CopyTo(Destination);
                File.SetAttributes(Destination, FileAttributes.Normal);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Returns null when the file does not exist; a parse or read error is rethrown as a plain
        /// Exception.
        /// </summary>
        private XDocument LoadXml(string path)
        {
            XDocument result = null;

            try
            {
                if (File.Exists(path))
                {
                    result = XDocument.Load(path);
                }
                return result;
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Obtem status dos arquivos de transmissão
        /// </summary>
        public String GetStatusFiles()
        {
            // Counts queued and failed XML files for the first active user and returns them as a
            // small JSON string.
            int filesTransmission = 0;
            int filesError = 0;
            string ret = string.Empty;

            try
            {
                String userPath = this.GetFirstUser();
                // For example "...\Zeev Docs\TransmissionFiles" becomes "...\Zeev Docs\Error";
                // when GetFirstUser returns an empty string, both checks fail and both counts stay
                // 0.
                String errorPath = userPath.Replace("TransmissionFiles", "Error");

                if (Directory.Exists(userPath))
                {
                    filesTransmission = Directory.GetFiles(userPath, "*.XML").Length;
                }

                if (Directory.Exists(errorPath))
                {
                    filesError = Directory.GetFiles(errorPath, "*.XML").Length;
                }

                // The counts are written as JSON strings, for example {"filesTransmission":"3",
                // "filesError":"0" }.
                ret = "{\"filesTransmission\":\""+ filesTransmission + "\", \"filesError\":\"" + filesError + "\" }";
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Lists each readable XML file in a folder, with its document and closure fields and any
        /// error and progress values from a matching .upl file, as a JSON array; a missing folder
        /// returns null.
        /// </summary>
        public string GetUploadPoolCollection(string path)
        {
            if (!Directory.Exists(path))
            {
                return null;
            }


            var xmlFiles = Directory.GetFiles(path).Where(f => f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).ToArray();
            XDocument doc = null;
            XElement element;
            string id, url, source, appCode, appAlias;
            // These locals are declared outside the loop, so when a file lacks closure, computer
            // or upload data, the values from the previous file remain; error and length are reset
            // for each file.
            id = url = source = appCode = appAlias = string.Empty;
            long indid, fileLength;
            long length = 0;
            int appId;
            int userId = 0;

            string data, username, station, fileName, state, error;
            data = username = station = fileName = state = error = string.Empty;


            var collection = new List<object>();

            foreach (var filePath in xmlFiles)
            {
                try
                {
                    // Files that BinaryFile.ConvertToXml turns into null, or that make it throw,
                    // are skipped without an entry.
                    doc = BinaryFile.ConvertToXml(filePath);
                    if (doc == null)
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }

                // Only files whose root is document produce an entry; others are silently skipped.
                element = doc.Element("document");
                if (element != null)
                {
                    id = GetStringValueAtribute(element.Attribute("id"));
                    source = GetStringValueAtribute(element.Attribute("source"));
                    appCode = GetStringValueAtribute(element.Attribute("appcode"));
                    appAlias = GetStringValueAtribute(element.Attribute("appalias"));
                    appId = GetIntValueAtribute(element.Attribute("appid"));
                    indid = GetLongValueAtribute(element.Attribute("indid"));
                    state = GetStringValueAtribute(element.Attribute("protocol"));

                    // element now refers to closure, so the following reads are relative to that
                    // child.
                    element = element.Element("closure");
                    if (element != null)
                    {
                        data = GetStringValueAtribute(element.Attribute("date"));
                        userId = GetIntValueAtribute(element.Attribute("userid"));
                        username = GetStringValueAtribute(element.Attribute("username"));
                        if (element.Element("computer") != null)
                        {
                            station = GetStringValueElement(element.Element("computer").Element("hostname"));
                        }
                        if (element.Element("upload") != null)
                        {
                            url = GetStringValueElement(element.Element("upload").Element("server"));
                        }
                    }
                   
                    // fileLength is the size of the XML file on disk, while length below comes
                    // from the .upl file.
                    fileLength = new FileInfo(filePath).Length;
                    fileName = Path.GetFileName(filePath);

                    error = string.Empty;
                    length = 0;
                    // The .upl file shares the XML file's name; for example CWD_AB_12.XML pairs
                    // with CWD_AB_12.upl.
                    string uploadFilePath = Path.ChangeExtension(filePath, ".upl");
                    if (File.Exists(uploadFilePath))
                    {
                        var fileControl = new FileControl();
                        // The document error comes first and the server error is appended to it;
                        // when the document error is empty, the result is just the server error.
                        error = fileControl.getINIValue("DOCUMENT", "ERROR", uploadFilePath);
                        if (!string.IsNullOrEmpty(error))
                        { 
                            error = error + fileControl.getINIValue("SERVER", "ERROR", uploadFilePath);
                        }
                        else
                        {
                            error = fileControl.getINIValue("SERVER", "ERROR", uploadFilePath);
                        }


                        // TryParse leaves length at 0 when LASTBUFFER is missing or not a number.
                        long.TryParse(fileControl.getINIValue("DOCUMENT", "LASTBUFFER", uploadFilePath), out length);
                    }

                    // The property names here are the JSON keys the serialized result exposes, so
                    // renaming one changes the output format.
                    collection.Add(new 
                                 {
                                     id = id,
                                     source = source,
                                     appCode = appCode,
                                     appAlias = appAlias,
                                     appId = appId,
                                     indId = indid,
                                     date = data,
                                     url = url,
                                     userId = userId,
                                     user = username,
                                     station = station,
                                     fileLength = fileLength,
                                     fileName = fileName,
                                     protocol = state,
                                     error = error,
                                     length = length,
                                     path = filePath
                                 });
                }
            }

            return JsonConvert.SerializeObject(collection); 
        }

        /// <summary>
        /// Lists the subfolders of the history log folder as {date, path} pairs; the date is the
        /// folder name, which DeleteUploadFile creates in yyyyMMdd form.
        /// </summary>
        public string GetUploadHistoryDate(string logPath)
        {
            var collection = new List<object>();

            if (Directory.Exists(logPath))
            {
                foreach (var path in Directory.GetDirectories(logPath))
                {
                    collection.Add(new { date = Path.GetFileName(path), path = path });
                }
            }

            return JsonConvert.SerializeObject(collection);
        }

        /// <summary>
        /// Turns each document element of one history log file into a JSON entry, including
        /// repeated entries for the same protocol.
        /// </summary>
        public string GetUploadHistoryCollection(string logPath)
        {

            var collection = new List<object>();
            // OpenFileXML wraps the file's appended fragments in a single root, so every logged
            // line becomes a child that Descendants can reach.
            XDocument doc = this.OpenFileXML(logPath);

            if (doc != null)
            {
                string id, url, appCode, documentError, errorServer;

                id = url = appCode = documentError = errorServer = string.Empty;
                string fileName, closeDate, state, stateDate, station, file, startUpload, endUpload, transmissionFiles, protocol;

                fileName = closeDate = state = stateDate = station = file = startUpload = endUpload = transmissionFiles = protocol = string.Empty;
                long indId, fileSize;
                fileSize = 0;

                // Values not reset inside the loop, such as fileSize, fileName, closeDate, state
                // and the upload fields, keep the previous entry's values when an element lacks
                // them.
                foreach (var element in doc.Descendants("document"))
                {
                    appCode = this.GetStringValueAtribute(element.Attribute("appCode"));
                    id = this.GetStringValueAtribute(element.Attribute("identifier"));
                    indId = this.GetLongValueAtribute(element.Attribute("indid"));
                    protocol = this.GetStringValueAtribute(element.Attribute("protocol"));

                    if (element.Element("file") != null)
                    {
                        fileSize = this.GetLongValueAtribute(element.Element("file").Attribute("size"));
                        fileName = this.GetStringValueAtribute(element.Element("file").Attribute("name"));
                    }

                    if (element.Element("closure") != null)
                    {
                        closeDate = this.GetStringValueAtribute(element.Element("closure").Attribute("date"));
                    }

                    if (element.Element("state") != null)
                    {
                        state = element.Element("state").Value;
                        stateDate = this.GetStringValueAtribute(element.Element("state").Attribute("date"));
                    }

                    // file is "1" when the named file still exists in the log's own folder, and
                    // empty otherwise.
                    transmissionFiles = Path.Combine(Path.GetDirectoryName(logPath), fileName);
                    if (File.Exists(transmissionFiles))
                    {
                        file = "1";
                    }
                    else
                    {
                        file = string.Empty;
                    }

                    if (element.Element("upload") != null)
                    {
                        url = this.GetStringValueElement(element.Element("upload").Element("server"));
                        startUpload = this.GetStringValueAtribute(element.Element("upload").Attribute("startDate"));
                        endUpload = this.GetStringValueAtribute(element.Element("upload").Attribute("endDate"));
                        station = this.GetStringValueElement(element.Element("upload").Element("station"));
                    }

                    // errorServer is read from the errorStation element and documentError from the
                    // errorServer element.
                    errorServer = this.GetStringValueElement(element.Element("errorStation"));
                    documentError = this.GetStringValueElement(element.Element("errorServer"));

                    collection.Add(new
                    {
                        appCode = appCode,
                        id = id,
                        indId = indId,
                        fileSize = fileSize,
                        fileName = fileName,
                        closeDate = closeDate,
                        state = state,
                        stateDate = stateDate,
                        station = station,
                        transmissionFiles = transmissionFiles,
                        file = file,
                        protocol = protocol,
                        url = url,
                        startUpload = startUpload,
                        endUpload = endUpload,
                        errorServer = errorServer,
                        documentError = documentError
                    });
                }
            }

            return JsonConvert.SerializeObject(collection);
        }

        /// <summary>
        /// Deletes a queued file and marks its existing history entry as deleted; all the other
        /// fields are null because onlyUpdateState=true skips the branch that builds a new entry.
        /// </summary>
        public void DeleteUploadFileByLog(
                                    string filePath,
                                    string protocol,
                                    string transmissionPath)
        {

            // Null attribute values would make XAttribute throw in the new-entry branch, which is
            // why this caller passes onlyUpdateState=true.
            this.DeleteUploadFile(filePath,
                                  protocol,
                                  transmissionPath,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  null,
                                  true);
        }

        /// <summary>
        /// Deletes a queued XML file and its .upl and .success companions, then records the
        /// deletion in today's history log by updating the latest entry for the protocol or, when
        /// none exists, appending a full entry.
        /// </summary>
        public void DeleteUploadFile(
                                    string filePath,
                                    string protocol,
                                    string transmissionPath,
                                    string appId,
                                    string appCode,
                                    string appAlias,
                                    string source,
                                    string identifier,
                                    string indId,
                                    string closeUserId,
                                    string closeUserName,
                                    string closeDate,
                                    string urlServer,
                                    string station,
                                    string fileSize,
                                    string fileName,
                                    string deleteUserId,
                                    string deleteUserLogin,
                                    bool onlyUpdateState)
        {
            // Each companion file is deleted only if present, so a partly cleaned queue does not
            // cause an error.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            if (File.Exists(Path.ChangeExtension(filePath, ".upl")))
            {
                File.Delete(Path.ChangeExtension(filePath, ".upl"));
            }

            if (File.Exists(Path.ChangeExtension(filePath, ".success")))
            {
                File.Delete(Path.ChangeExtension(filePath, ".success"));
            }

            // Without a protocol, only the files are deleted and nothing is logged.
            if (!string.IsNullOrEmpty(protocol))
            {
                XDocument doc;
                XElement element = null;
                // The history folder is named for today, for example
                // transmissionPath\LOG\yyyyMMdd, so only entries logged today can be found and
                // updated.
                string dateFolder = DateTime.Today.ToString("yyyyMMdd");
                string date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                string pathReport = Path.Combine(transmissionPath, "LOG", dateFolder);
                string historyPathFile = Path.Combine(pathReport, "fenbetoUploadLog.xml");

                if (File.Exists(historyPathFile))
                {
                    doc = this.OpenFileXML(historyPathFile);
                    if (doc != null)
                    {
                        // The log can hold several entries for one protocol because updates are
                        // appended; the last one is the most recent state.
                        element = doc.Descendants("document").Where(x => x.Attribute("protocol") != null && string.Equals(x.Attribute("protocol").Value, protocol)).LastOrDefault();
                        if (element != null && element.Element("state") != null)
                        {
                            element.Element("state").Value = "DELETED";
                            if (element.Element("state").Attribute("date") != null)
                            {
                                element.Element("state").Attribute("date").Value = date;
                            }
                            else
                            {
                                element.Element("state").Add(new XAttribute("date", date));
                            }
                            // The changed copy is appended as a new line rather than written in
                            // place, so the file keeps the earlier state as well.
                            this.AppendLog(element.ToString(System.Xml.Linq.SaveOptions.DisableFormatting), historyPathFile);
                        }
                    }
                }

                // A full entry is built only when no matching entry exists and the caller supplied
                // the extra fields; AppendLog creates the folder if it is missing.
                if (element == null && !onlyUpdateState)
                {
                    if (Directory.Exists(pathReport))
                    {
                        Directory.CreateDirectory(pathReport);
                    }

                    // Every value passed to an XAttribute here must be non-null, otherwise
                    // construction throws ArgumentNullException.
                    element = new XElement(
                        "document",
                        new XAttribute("appId", appId),
                        new XAttribute("appCode", appCode),
                        new XAttribute("appAlias", appAlias),
                        new XAttribute("identifier", identifier),
                        new XAttribute("indid", indId),
                        new XAttribute("protocol", protocol),
                        new XElement("closure",
                            new XAttribute("userId", closeUserId),
                            new XAttribute("userName", closeUserName),
                            new XAttribute("date", closeDate)),
                        new XElement("delete",
                            new XAttribute("userId", deleteUserId),
                            new XAttribute("userName", deleteUserLogin)),
                        new XElement("upload",
                            new XAttribute("startDate", ""),
                            new XAttribute("endDate", ""),
                            new XElement("server", urlServer),
                            new XElement("station", station)),
                        new XElement("file",
                            new XAttribute("name", fileName),
                            new XAttribute("size", fileSize)),
                        new XElement("state", "DELETED", new XAttribute("date", date)),
                        new XElement("errorStation", ""),
                        new XElement("errorServer", ""));
                    this.AppendLog(element.ToString(System.Xml.Linq.SaveOptions.DisableFormatting), historyPathFile);
                }
            }
        }

        /// <summary>
        /// Copies a queued file into destinationPath and then removes the original and its .upl and
        /// .success companions; the latest history entry for the protocol is marked RETRANSMITED.
        /// </summary>
        public void RetransmitUpload(
                                    string protocol,
                                    string filePath,
                                    string historyPath,
                                    string destinationPath)
        {
            string destination = Path.Combine(destinationPath, Path.GetFileName(filePath));
            // Overwrite is true, so an existing file of the same name in the destination is
            // replaced.
            File.Copy(filePath, destination, true);

            // The originals are removed only after the copy is confirmed to exist.
            if (File.Exists(destination))
            { 
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                if (File.Exists(Path.ChangeExtension(filePath, ".upl")))
                {
                    File.Delete(Path.ChangeExtension(filePath, ".upl"));
                }

                if (File.Exists(Path.ChangeExtension(filePath, ".success")))
                {
                    File.Delete(Path.ChangeExtension(filePath, ".success"));
                }

                XDocument doc;
                XElement element = null;
                // historyPath is a folder; the log file name is added here.
                historyPath = Path.Combine(historyPath, "fenbetoUploadLog.xml");

                if (File.Exists(historyPath))
                {
                    doc = this.OpenFileXML(historyPath);
                    if (doc != null)
                    {
                        // As in DeleteUploadFile, the last entry for the protocol is the current
                        // one, and a changed copy is appended after it.
                        element = doc.Descendants("document").Where(x => x.Attribute("protocol") != null && string.Equals(x.Attribute("protocol").Value, protocol)).LastOrDefault();
                        if (element != null && element.Element("state") != null)
                        {
                            element.Element("state").Value = "RETRANSMITED";
                            var date = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss");
                            if (element.Element("state").Attribute("date") != null)
                            {
                                element.Element("state").Attribute("date").Value = date;
                            }
                            else
                            {
                                element.Element("state").Add(new XAttribute("date", date));
                            }
                            this.AppendLog(element.ToString(SaveOptions.DisableFormatting), historyPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the attribute's value, or an empty string when it is absent or empty, so callers
        /// never receive null.
        /// </summary>
        private string GetStringValueAtribute(XAttribute atribute)
        { 
            if (atribute != null && !string.IsNullOrEmpty(atribute.Value))
            {
                return atribute.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns 0 for an absent, empty or non-numeric value, because TryParse sets the output to
        /// 0 on failure.
        /// </summary>
        private int GetIntValueAtribute(XAttribute atribute)
        { 
            int value = 0;
            if (atribute != null && !string.IsNullOrEmpty(atribute.Value))
            {
                int.TryParse(atribute.Value, out value);
            }

            return value;
        }

        /// <summary>
        /// Same rules as GetIntValueAtribute, with a long result for ids and file sizes.
        /// </summary>
        private long GetLongValueAtribute(XAttribute atribute)
        { 
            long value = 0;
            if (atribute != null && !string.IsNullOrEmpty(atribute.Value))
            {
                long.TryParse(atribute.Value, out value);
            }

            return value;
        }

        /// <summary>
        /// Returns the element's text, or an empty string when it is absent or has no text.
        /// </summary>
        private string GetStringValueElement(XElement element)
        { 
            if (element != null && !string.IsNullOrEmpty(element.Value))
            {
                return element.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the element's text parsed as an int, with 0 for absent, empty or non-numeric
        /// text.
        /// </summary>
        private int GetIntValueElement(XElement element)
        {
            int value = 0;
            if (element != null && !string.IsNullOrEmpty(element.Value))
            {
                int.TryParse(element.Value, out value);
            }

            return value;
        }

        /// <summary>
        /// Obter o objeto XDocument a partir do caminho da informação
        /// </summary>
        /// <param name="pathFile">Caminho do XML a ser aberto</param>
        /// <returns>Objeto Xdocument com as informações do XML determinado no caminho pathFile</returns>
        private XDocument OpenFileXML(string pathFile)
        {
            // A missing file, an empty file, an I/O error or text that does not parse all return
            // null.
            if (!File.Exists(pathFile))
            {
                return null;
            }

            XDocument doc = null;
            // IOException and XmlException are swallowed below, so callers only need to check for
            // null.
            try
            {
                using (StreamReader sw = new StreamReader(pathFile))
                {
                    string historyText = sw.ReadToEnd();

                    if (!string.IsNullOrEmpty(historyText))
                    {
                        // The log is a run of appended document elements with no single root;
                        // wrapping it in uploadLog makes the text a valid document.
                        doc = XDocument.Parse("<uploadLog>" + historyText + "</uploadLog>");
                        sw.Close();
                    }
                }
            }
            catch (IOException) { }
            catch (XmlException) { }

            return doc;
        }

        /// <summary>
        /// Appends one line, creating the folder first when needed; IOException is swallowed, so a
        /// failed write is lost silently.
        /// </summary>
        private void AppendLog(string writeLine, string pathFile)
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(pathFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(pathFile));
                }
                // Opening in append mode creates the file on first use and keeps the earlier
                // lines, which the history readers depend on.
                StreamWriter outputFile = new StreamWriter(pathFile, true);
                outputFile.WriteLine(writeLine);
                outputFile.Close();
                outputFile.Dispose();
            }
            catch (IOException) { }
        }
    }
}
