using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using SolraFen;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    /// <summary>
    /// Encerra documentos capturados: grava o XML de transmissão (EndDocumentXmlHelper) na pasta TransmissionFiles do usuário,
    /// de onde o serviço de upload envia o documento
    /// </summary>
    public class EndDocumentHelper
    {
        private readonly string strServerUpload;
        private readonly string strPathBackup;
        private readonly int intBytesPerPacket;
        private readonly int intThreads;
        private readonly int intErrorAttempt;

        /// <param name="serverUpload">Endereço do serviço de upload ({0} = endereço do servidor)</param>
        public EndDocumentHelper(string serverUpload, string backupPath, int bytesPerPacket, int threads, int errorAttempt)
        {
            strServerUpload = serverUpload;
            strPathBackup = backupPath;
            intBytesPerPacket = bytesPerPacket;
            intThreads = threads;
            intErrorAttempt = errorAttempt;
        }

        /// <summary>
        /// Encerra os arquivos da integração desktop / AutoStore (um documento, ou um por arquivo)
        /// </summary>
        public void EndDocument(IndexFieldDataCollection fieldData, string[] files, string serverAddress, string userLogon, int userId, int applicationId,
            string applicationCode, string applicationAlias, long? indId, string source, bool oneDocPerFile, bool appPool, string[] xmlBarcode)
        {
            string serverUpload = string.Format(CultureInfo.InvariantCulture, strServerUpload, serverAddress);
            int docPerFile = oneDocPerFile ? 1 : 0;

            CloseDocuments(files.Length, docPerFile, (skip, take) => CloseDocument(GenerateIndentification(false), fieldData,
                (xml, path, users) => xml.AttachAdd(files.Skip(skip).Take(take).ToArray(), path, users, Slice(xmlBarcode, skip, take)),
                serverUpload, userLogon, userId, indId, indId.HasValue, applicationId, applicationCode, applicationAlias, "0", source, appPool, false));
        }

        /// <summary>
        /// Encerra os arquivos da captura; retorna os protocolos gerados
        /// </summary>
        public string[] CaptureEndDocument(string documentId, IndexFieldDataCollection fieldData, string[] files, string serverUpload, string userLogon, int userId,
            long? indId, bool exist, int applicationId, string applicationCode, string applicationAlias, string mode, string source, int docPerFile, bool appPool,
            string[] xmlBarcode, bool isPriority)
        {
            return CloseDocuments(files.Length, docPerFile, (skip, take) => CloseDocument(documentId, fieldData,
                (xml, path, users) => xml.AttachAdd(files.Skip(skip).Take(take).ToArray(), path, users, Slice(xmlBarcode, skip, take)),
                serverUpload, userLogon, userId, indId, exist, applicationId, applicationCode, applicationAlias, mode, source, appPool, true));
        }

        /// <param name="files">Arquivo e scanner de cada página</param>
        public string[] CaptureEndDocument(string documentId, IndexFieldDataCollection fieldData, List<Tuple<string, string>> files, string serverUpload, string userLogon, int userId,
            long? indId, bool exist, int applicationId, string applicationCode, string applicationAlias, string mode, string source, int docPerFile, bool appPool,
            string[] xmlBarcode, bool isPriority)
        {
            return CloseDocuments(files.Count, docPerFile, (skip, take) => CloseDocument(documentId, fieldData,
                (xml, path, users) => xml.AttachAdd(files.Skip(skip).Take(take).ToList(), path, users, Slice(xmlBarcode, skip, take)),
                serverUpload, userLogon, userId, indId, exist, applicationId, applicationCode, applicationAlias, mode, source, appPool, true));
        }

        /// <summary>
        /// Gera o identificador de um documento ou lote
        /// </summary>
        public static string GenerateIndentification(bool isBatch)
        {
            return (isBatch ? "LOTE" : "DOC") + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        /// <summary>
        /// Nome (sem caminho) que o arquivo recebe na pasta do documento sem sobrescrever outro: nome(1).ext, nome(2).ext ...
        /// </summary>
        public static string GetFileUniqueFileName(string filePath, string pathDocument)
        {
            string name = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            string result = name + extension;

            for (int i = 1; File.Exists(Path.Combine(pathDocument, result)); i++)
            {
                result = name + "(" + Convert.ToString(i) + ")" + extension;
            }
            return result;
        }

        /// <summary>
        /// Um documento por grupo de docPerFile arquivos (0: um documento com todos)
        /// </summary>
        private static string[] CloseDocuments(int count, int docPerFile, Func<int, int, string> close)
        {
            int take = docPerFile > 0 ? docPerFile : Math.Max(count, 1);
            var protocols = new List<string>();
            for (int skip = 0; skip < Math.Max(count, 1); skip += take)
            {
                protocols.Add(close(skip, take));
            }
            return protocols.ToArray();
        }

        private static string[] Slice(string[] values, int skip, int take)
        {
            return values == null ? null : values.Skip(skip).Take(take).ToArray();
        }

        private string CloseDocument(string id, IndexFieldDataCollection fieldData, Action<EndDocumentXmlHelper, string, ConnectUsers> attach, string serverUpload,
            string userLogon, int userId, long? indId, bool exist, int applicationId, string applicationCode, string applicationAlias, string mode, string source,
            bool appPool, bool isCapture)
        {
            var connectUsers = new ConnectUsers();
            var xml = new EndDocumentXmlHelper
            {
                Id = id,
                IndId = indId.HasValue ? indId.Value.ToString(CultureInfo.InvariantCulture) : "",
                ExistDocument = exist ? "true" : "false",
                IsCapture = isCapture ? "true" : "false",
                Source = source ?? "",
                AppPool = appPool ? "true" : "false",
                AttachMode = mode ?? "",
                AppCode = applicationCode,
                AppAlias = applicationAlias ?? "",
                AppId = applicationId,
                UserName = userLogon,
                UserId = userId,
                UploadServer = serverUpload,
                BufferSize = intBytesPerPacket,
                ThreadsCount = intThreads,
                ErrorAttempt = intErrorAttempt,
                BackupEnabled = !string.IsNullOrEmpty(strPathBackup),
                UploadPathBackUp = strPathBackup ?? ""
            };

            // XML, anexos e XML de transmissão ficam na pasta TransmissionFiles do usuário
            xml.PathXML = connectUsers.getNewFileName(id, applicationCode);
            string pathDocument = Path.GetDirectoryName(xml.PathXML);

            if (fieldData != null)
            {
                xml.setField(fieldData);
            }
            attach(xml, pathDocument, connectUsers);

            return xml.EndDocument(pathDocument, serverUpload, intBytesPerPacket, xml.BackupEnabled, strPathBackup, intErrorAttempt, intThreads);
        }
    }
}
