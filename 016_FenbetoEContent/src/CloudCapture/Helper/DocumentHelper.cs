/*
 * Converts capture data into the index-library entities and hands finished documents to
 * `EndDocumentHelper`. Both `EndDocument` overloads build a fresh helper per call, so no upload
 * state is shared between documents. `GetFieldData` turns a JSON table of index fields into an
 * `IndexFieldDataCollection`, and `GenerateIndentification` forwards straight to the helper's
 * static method.
 */
using Newtonsoft.Json;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using System.Collections.Generic;
using System.Data;

namespace Fenbeto.EContent.CloudCapture.Helper
{
    /// <summary>
    /// Helpers methods for documentos from Captura
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>
        /// Builds an `EndDocumentHelper` with `null` as its first argument plus the upload tuning
        /// values, then forwards everything else. The call passes `indId` before `exist` and `mode`
        /// before `source`, which is not the order this signature declares them in.
        /// </summary>
        public static string[] EndDocument(string documentId, IndexFieldDataCollection fieldData, string[] files, string serverUpload,
            string userLogon, int userId, bool exist, int applicationId, string applicationCode, string applicationAlias, long? indId, string source,
            string mode, int docPerFile, bool appPool, string uploadPathBackup, int bytesPerPacket, int uploadThreads, int errorAttempt, string[] xmlBarcode, 
            bool isPriority)
        {

            var endDocumentHelper = new EndDocumentHelper(null, uploadPathBackup, bytesPerPacket, uploadThreads, errorAttempt);
            var result = endDocumentHelper.CaptureEndDocument(
                documentId,
                fieldData,
                files,
                serverUpload,
                userLogon,
                userId,
                indId,
                exist,
                applicationId,
                applicationCode,
                applicationAlias,
                mode,
                source,
                docPerFile,
                appPool,
                xmlBarcode,
                isPriority);

            return result;
        }

        /// <summary>
        /// Same flow as the string-array overload. The only difference is that files arrive as a
        /// list of string pairs, which selects the matching `CaptureEndDocument` overload.
        /// </summary>
        public static string[] EndDocument(string documentId, IndexFieldDataCollection fieldData, List<System.Tuple<string, string>> files,
            string serverUpload,
            string userLogon, int userId, bool exist, int applicationId, string applicationCode, string applicationAlias, long? indId, string source,
            string mode, int docPerFile, bool appPool, string uploadPathBackup, int bytesPerPacket, int uploadThreads, int errorAttempt, string[] xmlBarcode, 
            bool isPriority)
        {

            var endDocumentHelper = new EndDocumentHelper(null, uploadPathBackup, bytesPerPacket, uploadThreads, errorAttempt);
            var result = endDocumentHelper.CaptureEndDocument(
                documentId,
                fieldData,
                files,
                serverUpload,
                userLogon,
                userId,
                indId,
                exist,
                applicationId,
                applicationCode,
                applicationAlias,
                mode,
                source,
                docPerFile,
                appPool,
                xmlBarcode,
                isPriority);

            return result;
        }

        /// <summary>
        /// Null or empty input gives an empty collection rather than null.
        /// </summary>
        public static IndexFieldDataCollection GetFieldData(string fields)
        {
            var result = new IndexFieldDataCollection();

            if (string.IsNullOrEmpty(fields)) return result;

            // Newtonsoft maps a JSON array of objects to a `DataTable`, with one column per
            // property name.
            var fd = JsonConvert.DeserializeObject<DataTable>(fields);

            if (fd == null || fd.Rows.Count == 0) return result;

            // Every row must have `Display`, `MultiSelect`, `Name` and `Value` columns, or the
            // `DataRow` indexer throws. `MultiSelect` is true only for text equal to "true"
            // ignoring case: "True" gives true, while "1" or "yes" give false.
            foreach (DataRow row in fd.Rows)
            {
                result.Add(new IndexFieldDataEntity()
                {
                    Display = row["Display"].ToString(),
                    MultiSelect = row["MultiSelect"].ToString().ToLower() == "true",
                    Name = row["Name"].ToString(),
                    Value = row["Value"].ToString()
                });
            }

            return result;
        }

        public static string GenerateIndentification(bool isBatch)
        {
            return EndDocumentHelper.GenerateIndentification(isBatch);
        }
    }
}
