/*
 * Declares reading and storing of per-file content for an index, and marking a file as indexed.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    /// <summary>
    /// Interface to manage file content
    /// </summary>
    public interface IIndexContentData
    {
        DataTable GetFile(string appCode, int topRow);

        /// <summary>
        /// startRow and endRow are nullable, so a row range is optional.
        /// </summary>
        DataTable GetFileIndexContent(string applicationCode, long indexId, int? startRow, int? endRow);

        void InsertFileContent(string appCode, long indexId, long fileId, string content);

        /// <summary>
        /// This overload runs the insert on a caller-supplied connection.
        /// </summary>
        void InsertFileContent(string appCode, long indexId, long fileId, string content, Connection.IFenbetoConnection connection);

        void UpdateFileToIndexed(string appCode, long fileId);

        void UpdateFileToIndexed(string appCode, long fileId, Connection.IFenbetoConnection connection);
    }
}
