/*
 * Declares per-application-code operations over indexed document content: listing files, reading
 * and inserting content for an index, and marking a file as indexed.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    public interface IIndexContentBiz
    {
        DataTable GetFile(string appCode, int topRow);

        DataTable GetFileContent(string appCode, long indexId, int? startRow, int? endRow);

        void InsertFileContent(string appCode, long indexId, long fileId, string content);

        void UpdateFileToIndexed(string appCode, long fileId);
    }
}
