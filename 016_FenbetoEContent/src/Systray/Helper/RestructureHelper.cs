using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fenbeto.EContent.CloudCapture.Helper;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.EContent.Integration.Helper;
using Fenbeto.EContent.Systray.Entities;
using WelvoRia;
using SolraFen;
using DocumentHelper = Fenbeto.EContent.CloudCapture.Helper.DocumentHelper;

namespace Fenbeto.EContent.Systray.Helper
{
    public class RestructureHelper
    {
        public bool VerifyDocument { get; set; }
        public AutoResetEvent EventX { get; set; }
        private int WaitDocEndProcess { get; set; }
        private string ServerName { get; set; }

        public RestructureHelper(int waitDocEndProcess)
        {
            EventX = new AutoResetEvent(false);
            WaitDocEndProcess = waitDocEndProcess;
        }

        public void VerifyDocumentSituation()
        {
            VerifyDocument = true;
            while (VerifyDocument)
            {
                try
                {
                    var instanceConnectUsers = new ConnectUsers();
                    List<string> userPaths = new List<string>();
                    try { userPaths = instanceConnectUsers.ListDisconnectedUsers(IPAddress.Loopback.ToString()); } // sem sessões WTS (fora do Windows): segue com o usuário atual
                    catch (Exception ex) { LogHelper.WriteExceptionLog("VerifyDocumentSituation() - ListDisconnectedUsers error. Error = " + ex.ToString()); }
                    userPaths.Add(Path.Combine(instanceConnectUsers.GetPathCurrentUser, "TransmissionFiles") + Path.DirectorySeparatorChar);
                    if (userPaths.Count > 0)
                    {
                        VerifyTempxDocument(userPaths);
                        VerifyExistLocked(userPaths.Select(x => x.Replace("TransmissionFiles", "TempCapture")).ToList());
                    }
                    if (EventX.WaitOne(WaitDocEndProcess))
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteExceptionLog("VerifyDocumentSituation() - VerifyDocumentSituation in Restructure Class error process. Error = " + ex.ToString());
                    if (EventX.WaitOne(WaitDocEndProcess))
                    {
                        break;
                    }
                }
            }
        }

        private List<string> GetUsers()
        {
            List<string> userPaths = new List<string>();
            try
            {
                ConnectUsers instanceConnectUsers = new ConnectUsers();
                userPaths = instanceConnectUsers.ListDisconnectedUsers(IPAddress.Loopback.ToString());
                userPaths.Add(Path.Combine(instanceConnectUsers.GetPathCurrentUser, "TransmissionFiles") + "\\");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return userPaths;
        }

        private void VerifyTempxDocument(List<string> userPaths)
        {
            try
            {
                foreach (string pathFiles in userPaths)
                {
                    if (Directory.Exists(pathFiles))
                    {
                        string[] directories = new DirectoryInfo(pathFiles).GetFiles("*.TEMPX", SearchOption.AllDirectories).Where(p => p.CreationTime.AddHours(1) < DateTime.Now).Select(x => x.FullName).ToArray();
                        if (directories.Length > 0)
                        {
                            ReconstrucTempx(directories);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private void ReconstrucTempx(string[] tempxFiles)
        {
            XDocument xml = null;
            XElement cpuInfo = null;
            string userId = string.Empty;
            string userName = string.Empty;

            try
            {
                foreach (string file in tempxFiles)
                {
                    xml = LoadXml(file);
                    cpuInfo = xml.Element("cvgwebscan").Element("document").Element("creation").Element("computer");
                    userId = xml.Element("cvgwebscan").Element("document").Element("creation").Attribute("userid").Value.ToString();
                    userName = xml.Element("cvgwebscan").Element("document").Element("creation").Attribute("username").Value.ToString();
                    if (xml.Element("cvgwebscan").Element("document").Element("closure") != null)
                    {
                        ServerName = xml.Element("cvgwebscan").Element("document").Element("closure").Element("upload").Element("server").Value.ToString();
                    }
                    else
                    {
                        ServerName = null;
                    }
                    var files = xml.Element("cvgwebscan").Element("document").Element("attachments").Elements("attach").Select(element => new { file = element.Attribute("path").Value }).ToList();

                    if (string.IsNullOrEmpty(ServerName))
                    {
                        string destFile = string.Empty;

                        string currentPath = Path.GetDirectoryName(file);
                        string errorPath = Path.Combine(currentPath, "Error");
                        string logDirectory = DateTime.Now.ToString("yyyyMMdd");
                        logDirectory = Path.Combine(errorPath, logDirectory);

                        string destFolder = Path.GetFileNameWithoutExtension(file);
                        destFolder = Path.Combine(logDirectory, destFolder);

                        if (!Directory.Exists(errorPath))
                            Directory.CreateDirectory(errorPath);

                        if (!Directory.Exists(logDirectory))
                            Directory.CreateDirectory(logDirectory);

                        if (!Directory.Exists(destFolder))
                            Directory.CreateDirectory(destFolder);

                        foreach (var scanFile in files)
                        {
                            string scanFileFullPath = Path.Combine(currentPath, scanFile.file);
                            destFile = Path.Combine(destFolder, scanFile.file);
                            File.Move(scanFileFullPath, destFile);
                        }

                        destFile = Path.Combine(destFolder, Path.GetFileName(file));
                        File.Move(file, destFile);
                    }
                    else
                    {
                        string xmlFile = Path.GetFileNameWithoutExtension(file) + ".xml";
                        if (Directory.GetFiles(Path.GetDirectoryName(file), xmlFile, SearchOption.TopDirectoryOnly).Length > 0)
                        {
                            File.Delete(Path.Combine(Path.GetDirectoryName(file), xmlFile));
                        }

                        SendFileEndDocument(file, xml, cpuInfo, userId, userName, ServerName);

                        foreach (var scanFile in files)
                        {
                            Delete(scanFile.file, Path.GetDirectoryName(file));
                        }
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private void SendFileEndDocument(string tempxFile, XDocument xml, XElement cpuInfo, string userId, string userName, string serverUpload)
        {
            int i = 0;
            string extensao;
            string fileFullName;
            string protocol = Guid.NewGuid().ToString().ToLowerInvariant();
            string nomeArqTempX = Path.GetFileName(tempxFile);
            string tempFolder = Path.GetDirectoryName(tempxFile);

            try
            {
                XElement document = xml.Element("cvgwebscan").Element("document");

                if (xml.Element("cvgwebscan").Element("document").Attribute("protocol") == null)
                    document.Add(new XAttribute("protocol", protocol));

                XElement closure = new XElement("closure",
                                             new XAttribute("date", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")),
                                             new XAttribute("userid", userId),
                                             new XAttribute("username", userName),
                                             new XElement(cpuInfo));



                XElement upload = new XElement("upload");

                upload.Add(
                      new XElement("server", serverUpload),
                      new XElement("bufferSize", "360000"),
                      new XElement("threads", "1"),
                      new XElement("backup", new XAttribute("enabled", "0")),
                      new XElement("error", new XAttribute("attempt", "3")));
                closure.Add(upload);
                xml.Root.Element("document").Element("creation").AddAfterSelf(closure);

                i = 0;
                extensao = ".xml";
                nomeArqTempX = nomeArqTempX.Substring(0, nomeArqTempX.LastIndexOf("."));
                nomeArqTempX += extensao;
                fileFullName = Path.Combine(tempFolder, nomeArqTempX);
                while (File.Exists(fileFullName))
                {
                    fileFullName = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(nomeArqTempX) + '(' + Convert.ToString(i) + ')' + extensao);
                    i++;
                }

                XmlDocument xmlFile = new XmlDocument();
#pragma warning disable
                xmlFile.Load(xml.CreateReader());

                BinaryFile.RewriteXML(xmlFile, fileFullName);

                WriteLog(tempFolder, nomeArqTempX);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

        }

        private XDocument LoadXml(string path)
        {
            XDocument xml = null;
            try
            {
                if (File.Exists(path))
                {
                    xml = XDocument.Load(path);
                }
                return xml;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private void Delete(string fileName, string directory)
        {
            try
            {
                File.Delete(Path.Combine(directory, fileName));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

        }

        private void WriteLog(string path, string filePath)
        {
            string logDirectory = Path.Combine(path, "LOG");
            string currentDate = string.Empty;
            string documentId = Path.GetFileNameWithoutExtension(filePath);
            try
            {
                currentDate = DateTime.Now.ToString("yyyyMMdd");
                logDirectory = Path.Combine(logDirectory, currentDate);
                if (!Directory.Exists(logDirectory))
                    Directory.CreateDirectory(logDirectory);

                string logText = "<document identifier='" + documentId + "' date='" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") +
                    "' server='" + ServerName + "'>" + "Documento reconstruido pelo systray." + "</document>";

                System.IO.File.AppendAllText(string.Format(@"{0}\smlRestructure.xml", logDirectory), logText);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private void VerifyExistLocked(List<string> userPaths)
        {
            try
            {
                foreach (string pathCapture in userPaths)
                {
                    if (Directory.Exists(pathCapture))
                    {
                        string[] directories = new DirectoryInfo(pathCapture).GetFiles("lock.oqtecm", SearchOption.AllDirectories).Where(p => p.CreationTime.AddHours(1) < DateTime.Now).Select(x => x.FullName).ToArray();
                        if (directories.Length > 0)
                        {
                            ContinueEndDocument(directories);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private void ContinueEndDocument(string[] files)
        {
            foreach (var lockFile in files)
            {
                string logFilePath = String.Empty;
                LockEntity lockInfo = null;
                EndProcessLogEntity logInfo = null;
                try
                {
                    string contentLock = File.ReadAllText(lockFile, Encoding.UTF8);
                    if (string.IsNullOrEmpty(contentLock))
                        continue;

                    bool errorOnEnd = false;
                    lockInfo = JsonConvert.DeserializeObject<LockEntity>(contentLock);
                    if (lockInfo != null)
                    {
                        string currentPath = Path.GetDirectoryName(lockFile);
                        string logPath = currentPath.Replace("TempCapture", Path.Combine("Log", "EndDocument")).Replace(lockInfo.Identifier, "");

                        string contentLog = string.Empty;
                        string errorMessage = string.Empty;
                        string xmlDetails = Path.Combine(currentPath, lockInfo.Identifier + ".xml");
                        string[] logFilePaths = Directory.GetFiles(logPath, lockInfo.Identifier + "_*.txt");
                        if (logFilePaths.Length > 0)
                        {
                            logFilePath = logFilePaths[0];
                            contentLog = File.ReadAllText(logFilePath, Encoding.UTF8);
                            if (!string.IsNullOrEmpty(contentLog))
                            {
                                if (lockInfo.IsBatch)
                                {
                                    logInfo = LoadLogInfoBatch(contentLog);
                                    errorOnEnd = EndBatch(lockInfo.Identifier, logInfo.Content, logInfo.HasOrpahnDoc, DocumentHelper.GetFieldData(lockInfo.Field), lockInfo.ServerUpload,
                                    lockInfo.UserLogon, lockInfo.UserId, lockInfo.UserAssumeId, lockInfo.Exist, lockInfo.AppId, lockInfo.AppCode, lockInfo.AppAlias, lockInfo.Source,
                                    lockInfo.Mode, lockInfo.DocPerFile, lockInfo.ServerUploadBackup, lockInfo.BytesPerPacket, lockInfo.UploadThreads, lockInfo.ErrorAttempt,
                                    lockInfo.ActionCover, lockInfo.ServerAddress, lockFile, logFilePath, xmlDetails, lockInfo.Rules);
                                }
                                else
                                {
                                    logInfo = LoadLogInfoDocument(contentLog);
                                    if (logInfo.ExistAllFiles)
                                    {
                                        errorOnEnd = EndDocument(lockInfo.Identifier, logInfo.Content, logInfo.IndexId, DocumentHelper.GetFieldData(lockInfo.Field),
                                            lockInfo.UserLogon, lockInfo.UserId, lockInfo.UserAssumeId, lockInfo.AppId, lockInfo.AppCode, lockInfo.AppAlias, lockInfo.Source, lockInfo.Exist,
                                            lockInfo.Mode, lockInfo.DocPerFile, lockInfo.ServerUpload, lockInfo.BytesPerPacket, lockInfo.UploadThreads, lockInfo.ErrorAttempt,
                                            lockInfo.ServerAddress, lockInfo.ServerUploadBackup, lockFile, logFilePath, xmlDetails);
                                    }
                                }

                                if (logInfo.HasOrpahnDoc)
                                {
                                    ReconstructOrphanDocument(lockInfo, logInfo, lockFile, logFilePath, xmlDetails);
                                    errorOnEnd = false;
                                }
                                errorMessage = "ContinueEndDocument() - The document could not be closed and the pending files were moved to the log folder {userpath}\\\\Zeev Docs\\Log\\EndDocument\\{date}";
                            }
                            else
                            {
                                errorOnEnd = true;
                                errorMessage = "ContinueEndDocument() - Could not find log file with file collection and the pending files were moved to the log folder {userpath}\\\\Zeev Docs\\Log\\EndDocument\\{date}";
                            }

                            errorMessage = errorMessage + "|| lockinfo file = " + lockFile;
                            if (errorOnEnd)
                            {
                                RestructureError(lockInfo.ServerAddress, lockInfo.Identifier, null, lockInfo.UserId, lockInfo.AppCode, errorMessage,
                                    lockInfo.UserAssumeId, lockFile, logFilePath);
                            }
                        }
                        else
                        {
                            errorMessage = string.Concat("ContinueEndDocument() - Log file ({identifier}_*.txt) not fount", "|| lockinfo content = ", contentLock);
                            SaveLogError(lockInfo.ServerAddress, null, lockInfo.UserId, lockInfo.AppCode, errorMessage, lockInfo.UserAssumeId);
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (lockInfo != null && logInfo != null)
                    {
                        RestructureError(lockInfo.ServerAddress, lockInfo.Identifier, null, lockInfo.UserId, lockInfo.AppCode, ex.ToString(), lockInfo.UserAssumeId, lockFile, logFilePath);
                    }
                    else if (!string.IsNullOrEmpty(logFilePath))
                    {
                        MoveToError(lockInfo.Identifier, lockFile, logFilePath);
                    }
                }
            }
        }

        private EndProcessLogEntity LoadLogInfoBatch(string contentLog)
        {
            var fileInfo = JsonConvert.DeserializeObject<EndProcessLogEntity>(contentLog);
            var filesTemp = new List<EndFileEntity>();
            var existAllFilesOnTrecho = true;
            var lastBarcode = string.Empty;
            var hasError = false;
            var itemCount = 0;

            foreach (var file in fileInfo.Content)
            {
                if (!string.IsNullOrEmpty(file.BreakByBarcode))
                {
                    lastBarcode = file.BreakByBarcode;
                    hasError = false;
                    var firstDocumentId = fileInfo.Document == null ? null
                        : fileInfo.Document.Where(x => string.Equals(x.Barcode, lastBarcode, StringComparison.CurrentCultureIgnoreCase) && !x.IsUsed).Select(x => x).FirstOrDefault();
                    if (firstDocumentId != null)
                    {
                        file.IndexId = Convert.ToInt64(firstDocumentId.IndexId, CultureInfo.CurrentCulture);
                        firstDocumentId.IsUsed = true;
                    }
                    else
                    {
                        fileInfo.HasOrpahnDoc = true;
                        hasError = true;
                        file.IndexId = -1;
                    }

                    if (!existAllFilesOnTrecho && filesTemp.Count > 0)
                    {
                        foreach (var notMovedfile in fileInfo.Content.Where(x => filesTemp.Contains(x)).Select(x => x))
                        {
                            notMovedfile.Reconstruct = false;
                        }
                    }

                    existAllFilesOnTrecho = true;
                    filesTemp = new List<EndFileEntity>();
                }

                if (!File.Exists(file.FullPath) && !File.Exists(file.NotTreatedImage))
                {
                    existAllFilesOnTrecho = false;
                }
                else
                {
                    file.Reconstruct = true;
                    file.Exist = true;
                }

                if (hasError)
                {
                    file.Reconstruct = false;
                    file.IndexId = -1;
                }

                filesTemp.Add(file);
                itemCount++;

                if (fileInfo.Content.Count == itemCount && !existAllFilesOnTrecho && filesTemp.Count > 0)
                {
                    foreach (var notMovedfile in fileInfo.Content.Where(x => filesTemp.Contains(x)).Select(x => x))
                    {
                        notMovedfile.Reconstruct = false;
                    }
                }
            }

            return fileInfo;
        }

        private EndProcessLogEntity LoadLogInfoDocument(string contentLog)
        {
            var fileInfo = JsonConvert.DeserializeObject<EndProcessLogEntity>(contentLog);

            bool existAllFilesOnTrecho = true;
            foreach (var file in fileInfo.Content)
            {
                if (!File.Exists(file.FullPath) && !File.Exists(file.NotTreatedImage))
                {
                    existAllFilesOnTrecho = false;
                }
            }

            if (existAllFilesOnTrecho)
            {
                fileInfo.ExistAllFiles = existAllFilesOnTrecho;
            }

            return fileInfo;
        }

        private bool EndDocument(string identifier, List<EndFileEntity> files, long indexId, IndexFieldDataCollection userFieldData,
            string userLogon, int userId, int? userAssumeId, int appId,
            string appCode, string appAlias, string source, bool exist,
            string mode, int docPerFile, string serverUpload, int bytesPerPacket, int uploadThreads, int errorAttempt,
            string serverAddress, string serverUploadBackup, string lockInfoPath, string logInfoPath, string xmlDetails)
        {
            bool errorOnEnd = false;
            string[] responseData = null;

            long fileSize = 0;
            try
            {
                var filesArray = new List<string>();
                var barcodeProtocol = new List<string>();
                foreach (var file in files)
                {
                    if (File.Exists(file.FullPath))
                    {
                        filesArray.Add(file.FullPath);
                        fileSize += new FileInfo(file.FullPath).Length;
                    }
                    else
                    {
                        filesArray.Add(file.NotTreatedImage);
                        fileSize += new FileInfo(file.NotTreatedImage).Length;
                    }
                    barcodeProtocol.Add(file.XmlBarcode);
                }

                responseData = DocumentHelper.EndDocument(identifier, userFieldData, filesArray.ToArray(), serverUpload, userLogon, userId, exist,
                    appId, appCode, appAlias, indexId, source, mode, docPerFile, false, serverUploadBackup, bytesPerPacket, uploadThreads, errorAttempt,
                    barcodeProtocol.ToArray(), false);

                DeleteFile(filesArray.ToArray());
            }
            catch (Exception ex)
            {
                errorOnEnd = true;
                SaveEndDocumentLogError(serverAddress, indexId, userId, appCode, ex.ToString(), userAssumeId);
            }
            finally
            {
                if (!errorOnEnd)
                {
                    DeleteFile(lockInfoPath);
                    DeleteFile(logInfoPath);
                    DeleteFile(xmlDetails);
                }
            }
            SaveLogEndDocument(serverAddress, responseData, indexId, identifier, appId, fileSize, serverUpload, userLogon);
            return errorOnEnd;
        }

        /// <param name="identifier">Identificador da Transmissão</param>
        /// <param name="files">Lista de arquivos com seus códigos de barras para serem transmitidos no mesmo processo de EndBatch(Lote)</param>
        /// <param name="userFieldData">Lista de campos do documento. Converter o xml em uma string de campos separada por e comercial sendo: "nomeCampo;valorCampo;nomeExibicao&"</param>
        /// <param name="serverUpload">Endereço do servidor de transmissão Zeev Server</param>
        /// <param name="userLogon">Login utilizado na conexão com o Zeev Server</param>
        /// <param name="userId">identificador do usuário utilizado na conexão com o Zeev Server</param>
        /// <param name="exist">Na transmissão do arquivo realizar a verificação de existencia ou nao</param>
        /// <param name="appId">Identificador MXX da Applicação</param>
        /// <param name="appCode">Alias da aplicação</param>
        /// <param name="source">Tipo de captura do documento(FullTime, PartTime, Express)</param>
        /// <param name="docPerFile">Qtd de documento por arquivo</param>
        /// <param name="serverUploadBackup">Backup do serverUpload</param>
        /// <returns>true em caso de erro</returns>
        private bool EndBatch(string identifier, List<EndFileEntity> files, bool hasPendency, IndexFieldDataCollection userFieldData,
            string serverUpload, string userLogon, int userId, int? userAssumeId, bool exist, int appId, string appCode,
            string appAlias, string source, string mode, int docPerFile, string serverUploadBackup, int bytesPerPacket,
            int uploadThreads, int errorAttempt, int actionCover, string serverAddress, string lockInfoPath, string logInfoPath,
            string xmlDetails, string rules)
        {
            List<string> protocol = new List<string>();
            List<string> identifierList = new List<string>();
            List<long> fileSize = new List<long>();
            List<long> indIdListCover = new List<long>();
            IndexFieldDataCollection indexFieldDataCollectionCover = new IndexFieldDataCollection();
            IndexFieldDataCollection indexFieldDataCollectionDoc = new IndexFieldDataCollection();
            long? indexId = null;
            bool flagReset = false;
            long sumFileSize = 0;
            List<long> indIdList = new List<long>();
            List<string> fileArray = new List<string>();
            List<string> barcodeProtocol = new List<string>();
            string barcodeCheck = string.Empty;
            bool flagIndexReturn = true;
            EndFileEntity lastFileToClose = null;

            try
            {
                for (int i = 0; i < files.Count + 1; i++)
                {
                    bool actionCoverFlag = false;
                    EndFileEntity currentFile = i < files.Count ? files[i] : null;
                    if (currentFile != null && !currentFile.Reconstruct)
                    {
                        flagReset = true;
                        continue;
                    }

                    if (currentFile == null || !string.IsNullOrEmpty(currentFile.BreakByBarcode))
                    {
                        if (!string.IsNullOrEmpty(barcodeCheck))
                        {
                            IndexFieldDataCollection indCollection = GetFieldsByRule(barcodeCheck, rules);
                            indCollection.Add(new IndexFieldDataEntity("IND_BARCODE", barcodeCheck));

                            foreach (var field in indexFieldDataCollectionDoc)
                            {
                                if (indCollection.Where(x => x.Name == field.Name).Select(x => x).ToList().Count == 0 && !string.IsNullOrEmpty(field.Value))
                                {
                                    indCollection.Add(new IndexFieldDataEntity(field.Name, field.Value, field.Display));
                                }
                            }

                            foreach (var field in indexFieldDataCollectionCover)
                            {
                                if (indCollection.Where(x => x.Name == field.Name).Select(x => x).ToList().Count == 0 && !string.IsNullOrEmpty(field.Value))
                                {
                                    indCollection.Add(new IndexFieldDataEntity(field.Name, field.Value, field.Display));
                                }
                            }

                            foreach (var field in userFieldData)
                            {
                                if (indCollection.Where(x => x.Name == field.Name).Select(x => x).ToList().Count == 0)
                                {
                                    indCollection.Add(new IndexFieldDataEntity(field.Name, field.Value, field.Display));
                                }
                            }

                            if (lastFileToClose != null)
                            {
                                if (!string.IsNullOrEmpty(lastFileToClose.FullPath) || !string.IsNullOrEmpty(lastFileToClose.NotTreatedImage))
                                {
                                    barcodeProtocol.Add(lastFileToClose.XmlBarcode);
                                    identifierList.Add(identifier);
                                    if (!string.IsNullOrEmpty(lastFileToClose.FullPath) && File.Exists(lastFileToClose.FullPath))
                                    {
                                        fileArray.Add(lastFileToClose.FullPath);
                                    }
                                    else
                                    {
                                        fileArray.Add(lastFileToClose.NotTreatedImage);
                                    }
                                    sumFileSize += new FileInfo(fileArray[fileArray.Count - 1]).Length;
                                }
                            }

                            var errorOnEnd = false;
                            try
                            {
                                protocol.AddRange(DocumentHelper.EndDocument(identifier, indCollection, fileArray.ToArray(), serverUpload, userLogon, userId, exist,
                                appId, appCode, appAlias, indexId, source, mode, docPerFile, false, serverUploadBackup, bytesPerPacket, uploadThreads, errorAttempt,
                                barcodeProtocol.ToArray(), flagIndexReturn));
                            }
                            catch (Exception erroEndDocument)
                            {
                                errorOnEnd = true;
                                //Causas -> 1 problemas na index  ou 2 problemas nos arquivos eles foram corrompidos ou nao existem mais 
                                flagReset = true;
                                SaveEndDocumentLogError(serverAddress, indexId.Value, userId, appCode, erroEndDocument.ToString(), userAssumeId);
                            }
                            finally
                            {
                                if (!errorOnEnd)
                                {
                                    DeleteFile(fileArray.ToArray());
                                    if (indexId.HasValue)
                                    {
                                        indIdList.Add(indexId.Value);
                                    }
                                    fileSize.Add(sumFileSize);
                                }
                            }

                            barcodeProtocol = new List<string>();
                            sumFileSize = 0;
                            fileArray = new List<string>();
                            lastFileToClose = null;

                            indexFieldDataCollectionDoc = new IndexFieldDataCollection();
                        }

                        if (currentFile != null)
                        {
                            barcodeCheck = currentFile.BreakByBarcode;
                            indexId = currentFile.IndexId;
                            if (currentFile != null && currentFile.CoverBatchId != null)
                            {
                                indexFieldDataCollectionCover = JsonConvert.DeserializeObject<IndexFieldDataCollection>(Fenbeto.EContent.Integration.Helper.DesktopIntegrationServiceHelper.GetSerializeCoverField(serverAddress, currentFile.CoverBatchId.Value, appId, appCode, userId));
                                indIdListCover.Add(currentFile.CoverBatchId.Value);
                                actionCoverFlag = true;
                            }
                            if (currentFile != null && currentFile.CoverDocucmentId != null)
                            {
                                indexFieldDataCollectionDoc = JsonConvert.DeserializeObject<IndexFieldDataCollection>(Fenbeto.EContent.Integration.Helper.DesktopIntegrationServiceHelper.GetSerializeCoverField(serverAddress, currentFile.CoverDocucmentId.Value, appId, appCode, userId));
                                indIdListCover.Add(currentFile.CoverDocucmentId.Value);
                                actionCoverFlag = true;
                            }
                        }
                    }

                    if (currentFile != null)
                    {
                        if (!string.IsNullOrEmpty(currentFile.FullPath) || !string.IsNullOrEmpty(currentFile.NotTreatedImage))
                        {
                            if (!(actionCoverFlag && (actionCover == 2 || actionCover == 3)))
                            {
                                barcodeProtocol.Add(currentFile.XmlBarcode);
                                identifierList.Add(identifier);
                                if (!string.IsNullOrEmpty(currentFile.FullPath) && File.Exists(currentFile.FullPath))
                                {
                                    fileArray.Add(currentFile.FullPath);
                                }
                                else
                                {
                                    fileArray.Add(currentFile.NotTreatedImage);
                                }
                                sumFileSize += new FileInfo(fileArray[fileArray.Count - 1]).Length;
                            }
                            else
                            {
                                if (actionCover == 2)
                                {
                                    lastFileToClose = currentFile;
                                }
                            }
                        }
                    }




                }
            }
            catch
            {
                flagReset = true;
            }
            finally
            {
                if (!flagReset && !hasPendency)
                {
                    DeleteFile(lockInfoPath);
                    DeleteFile(logInfoPath);
                    DeleteFile(xmlDetails);
                }
            }

            SaveLogEndBatch(serverAddress, protocol.ToArray(), indIdList.ToArray(), indIdListCover.ToArray(), identifierList.ToArray(), appId, fileSize.ToArray(), serverUpload, userLogon, appCode);
            return flagReset;
        }

        private void SaveLogEndDocument(string serverAddress, string[] protocol, long? indexId, string identifier, int applicationId,
            long fileSize, string server, string userLogin)
        {
            try
            {
                string userPath = new ConnectUsers().GetDirectoryUser(true);
                string computerName = Environment.MachineName;
                DesktopIntegrationServiceHelper.SaveTransmissionLogDoc(serverAddress, protocol, indexId, identifier,
                    applicationId, computerName, fileSize, server, userLogin, userPath);
            }
            catch
            {
                // Nao implementar catch
            }
        }

        private void SaveLogEndBatch(string serverAddress, string[] protocol, long[] indIds, long[] indIdCover, string[] identifier, int applicationId, long[] fileSize, string server, string userLogin, string applicationCode)
        {
            try
            {
                string userPath = new ConnectUsers().GetDirectoryUser(true);
                string computerName = Environment.MachineName;
                DesktopIntegrationServiceHelper.SaveTransmissionLogBatch(serverAddress, protocol, indIds, indIdCover, identifier, applicationId, computerName, fileSize, server, userLogin, userPath, applicationCode);
            }
            catch
            {
                // Nao implementar catch
            }
        }

        private void ReconstructOrphanDocument(LockEntity lockInfo, EndProcessLogEntity logInfo, string lockInfoPath, string logInfoPath, string xmlDetails)
        {
            if (!logInfo.HasOrpahnDoc)
            {
                return;
            }


            string barcode = string.Empty;
            string documentId = string.Empty;
            bool existAllFilesOnTrecho = true;
            var filesToEnd = new List<EndFileEntity>();

            int pendencyCount = logInfo.Content.Where(x => !string.IsNullOrEmpty(x.BreakByBarcode) && x.IndexId == -1).Select(x => x).ToList().Count;

            foreach (var file in logInfo.Content)
            {
                if (file.IndexId == -1)
                {
                    if (!string.IsNullOrEmpty(file.BreakByBarcode))
                    {
                        if (existAllFilesOnTrecho && filesToEnd.Count > 0)
                        {
                            pendencyCount = SearchDocument(lockInfo, logInfo, filesToEnd, pendencyCount, documentId,
                                barcode, lockInfoPath, logInfoPath, xmlDetails);
                        }

                        barcode = file.BreakByBarcode;
                        documentId = file.DocumentId;
                        existAllFilesOnTrecho = true;
                        filesToEnd = new List<EndFileEntity>();
                    }

                    if (!file.Exist)
                    {
                        existAllFilesOnTrecho = false;
                    }

                    file.Reconstruct = true;
                    filesToEnd.Add(file);
                }
            }

            if (existAllFilesOnTrecho && filesToEnd.Count > 0)
            {
                pendencyCount = SearchDocument(lockInfo, logInfo, filesToEnd, pendencyCount, documentId, barcode,
                    lockInfoPath, logInfoPath, xmlDetails);
            }

            var erroMsg = "Entered the method that provides continuity in orphaned documents, but still remained pending and the files were moved to the log folder  {userpath}\\\\Zeev Docs\\Log\\EndDocument\\{date}";
            if (pendencyCount > 0)
                RestructureError(lockInfo.ServerAddress, lockInfo.Identifier, null, lockInfo.UserId, lockInfo.AppCode, erroMsg, lockInfo.UserAssumeId, lockInfoPath, logInfoPath);
        }

        private int SearchDocument(LockEntity lockInfo, EndProcessLogEntity logInfo, List<EndFileEntity> filesToEnd, int pendencyCount,
            string identifier, string barcode, string lockInfoPath, string logInfoPath, string xmlDetails)
        {
            try
            {
                var errorOnEnd = false;
                var field = new IndexFieldDataCollection
                                    {
                                        { "IND_MACHINE", Environment.MachineName, Environment.MachineName },
                                        { "IND_IDENTIFIER", identifier, identifier },
                                        { "IND_BARCODE", barcode, barcode },
                                        { "IND_INSERTDATE_A", lockInfo.Date.ToString("dd/MM/yyyy HH:mm:ss"), lockInfo.Date.ToString("dd/MM/yyyy HH:mm:ss") },
                                        { "IND_INSERTDATE_B", lockInfo.Date.ToString("dd/MM/yyyy 23:59:59"), lockInfo.Date.ToString("dd/MM/yyyy 23:59:59") }
                                    };

                long indexId = Fenbeto.EContent.Integration.Helper.DesktopIntegrationServiceHelper.GetIndexIdWithoutFile(
                    lockInfo.ServerAddress, JsonConvert.SerializeObject(field), lockInfo.UserId, lockInfo.AppId, lockInfo.AppCode, true, "IND_ID", "ASC");
                if (indexId != -1 && indexId > 0)
                {
                    filesToEnd[0].IndexId = indexId;
                    errorOnEnd = EndBatch(lockInfo.Identifier, filesToEnd, pendencyCount > 1, DocumentHelper.GetFieldData(lockInfo.Field),
                            lockInfo.ServerUpload, lockInfo.UserLogon, lockInfo.UserId, lockInfo.UserAssumeId,
                            lockInfo.Exist, lockInfo.AppId, lockInfo.AppCode, lockInfo.AppAlias, lockInfo.Source, lockInfo.Mode,
                            lockInfo.DocPerFile, lockInfo.ServerUploadBackup, lockInfo.BytesPerPacket, lockInfo.UploadThreads, lockInfo.ErrorAttempt,
                            lockInfo.ActionCover, lockInfo.ServerAddress, lockInfoPath, logInfoPath, xmlDetails, lockInfo.Rules);
                }
                else if (indexId == 0)
                {
                    int? userAssumeId = null;
                    if (lockInfo.UserAssumeId != 0)
                    {
                        userAssumeId = lockInfo.UserAssumeId;
                    }

                    indexId = DesktopIntegrationServiceHelper.PreIndexBatch(lockInfo.ServerAddress, lockInfo.DocumentTypeId, lockInfo.PendencyId, lockInfo.QueueId, lockInfo.SituationId, lockInfo.Field, lockInfo.AppId, lockInfo.AppCode, Environment.MachineName, identifier, barcode, null, null, lockInfo.Rules, lockInfo.UserId, userAssumeId);

                    if (indexId != -1 && indexId > 0)
                    {
                        filesToEnd[0].IndexId = indexId;
                        errorOnEnd = EndBatch(lockInfo.Identifier, filesToEnd, pendencyCount > 1, DocumentHelper.GetFieldData(lockInfo.Field),
                               lockInfo.ServerUpload, lockInfo.UserLogon, lockInfo.UserId, lockInfo.UserAssumeId,
                               lockInfo.Exist, lockInfo.AppId, lockInfo.AppCode, lockInfo.AppAlias, lockInfo.Source, lockInfo.Mode,
                               lockInfo.DocPerFile, lockInfo.ServerUploadBackup, lockInfo.BytesPerPacket, lockInfo.UploadThreads, lockInfo.ErrorAttempt,
                               lockInfo.ActionCover, lockInfo.ServerAddress, lockInfoPath, logInfoPath, xmlDetails, lockInfo.Rules);
                    }
                }

                if (!errorOnEnd && indexId != -1 && indexId > 0)
                {
                    pendencyCount = pendencyCount - 1;
                }
            }
            catch
            {
                //Nao implementar catch
            }
            return pendencyCount;
        }

        private void RestructureError(string serverAddress, string identifier, long? id, int userId, string applicationCode, string error, int? userAssumeId, string lockInfoPath, string logInfoPath)
        {
            SaveLogError(serverAddress, id, userId, applicationCode, error, userAssumeId);
            MoveToError(identifier, lockInfoPath, logInfoPath);
        }

        private void SaveLogError(string serverAddress, long? id, int userId, string applicationCode, string error, int? userAssumeId)
        {
            try
            {
                if (!string.IsNullOrEmpty(serverAddress))
                {
                    DesktopIntegrationServiceHelper.RestructureLogError(serverAddress, id, userId, applicationCode, error, userAssumeId);
                }
            }
            catch (Exception ex)
            {
                string userAssumeIdStringCompleted = userAssumeId.HasValue ? userAssumeId.Value.ToString() : string.Empty;
                string identifier = id.HasValue ? id.Value.ToString() : string.Empty;
                LogHelper.WriteExceptionLog("SaveLogError() - Details --- id = " + identifier + " applicationCode = " + applicationCode + " error = " + error + " userAssumeId = " + userAssumeIdStringCompleted + " --- \n\r Error = " + ex.ToString());
            }
        }

        private void SaveEndDocumentLogError(string serverAddress, long id, int userId, string applicationCode, string error, int? userAssumeId)
        {
            try
            {
                if (!string.IsNullOrEmpty(serverAddress))
                {
                    DesktopIntegrationServiceHelper.SaveEndDocumentLogError(serverAddress, id, userId, applicationCode, error, userAssumeId);
                }
            }
            catch (Exception ex)
            {
                string userAssumeIdStringCompleted = userAssumeId.HasValue ? userAssumeId.Value.ToString() : string.Empty;
                LogHelper.WriteExceptionLog("SaveEndDocumentLogError() - Details --- id = " + id.ToString() + " applicationCode = " + applicationCode + " error = " + error + " userAssumeId = " + userAssumeIdStringCompleted + " --- \n\r Error = " + ex.ToString());
            }
        }

        private void MoveToError(string identifier, string lockInfoPath, string logInfoPath)
        {
            try
            {
                string lockInfoPathDirectory = Path.GetDirectoryName(lockInfoPath);
                string lockInfoMovePath = Path.Combine(Path.GetDirectoryName(logInfoPath), identifier);
                Directory.Move(lockInfoPathDirectory, lockInfoMovePath);
            }
            catch (Exception ex)
            {
                LogHelper.WriteExceptionLog("MoveToError() - Details --- Identifier = " + identifier + " lockInfoPath = " + logInfoPath + " --- \n\r Error = " + ex.ToString());
            }
        }

        private void DeleteFile(string[] files)
        {
            foreach (string fileName in files)
            {
                DeleteFile(fileName);
            }
        }

        private void DeleteFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch
            {
                // Nao implementar catch
            }
        }

        private IndexFieldDataCollection GetFieldsByRule(string barcode, string rules)
        {
            IndexFieldDataCollection indCollection = new IndexFieldDataCollection();

            if (string.IsNullOrEmpty(rules))
            {
                return indCollection;
            }

            try
            {
                indCollection = Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.GetFieldsByRule(barcode, rules);
            }
            catch
            {
            }

            return indCollection;
        }
    }
}
