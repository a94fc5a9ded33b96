/*
 * Declares data access for each owner's personal document area, where folders are addressed by
 * path and documents by index id. Reads cover folder contents, recents, deleted items, index info
 * and full-text lookup. Writes move, delete, restore, transfer ownership of, save and annotate
 * entries. Almost every member is keyed by an owner or user id and an application code, and most
 * writes take a caller-supplied IFenbetoConnection.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IMyDocumentsDataAccess
    {
        bool CheckLevelExists(IndexFieldDataCollection fieldDataCollection, string applicationCode, int ownerId, bool recived, IFenbetoConnection connection);
        void Delete(long indexId, int ownerId, string applicationCode, IFenbetoConnection connection);
        DataTable DeleteFolder(string path, int ownerId, string applicationCode, bool received, IFenbetoConnection connection);
        /// <summary>
        /// The deleted and received filters are nullable, onlyFolders is required, and connection
        /// defaults to null.
        /// </summary>
        DataTable Get(IndexFieldDataCollection fieldDataCollection, string appCode, int ownerId, bool? deleted, bool? received, bool onlyFolders, IFenbetoConnection connection = null);
        DataTable Get(string applicationCode, int ownerId, string fulltext);
        /// <summary>
        /// top caps the rows returned; the files-only variant below takes the same arguments.
        /// </summary>
        DataTable GetAllContentInPath(string path, int ownerId, string applicationCode, int top, bool recived);
        DataTable GetAllFilesInPath(string path, int ownerId, string applicationCode, int top, bool recived);
        DataTable GetDeleted(int ownerId, string applicationCode);
        DataTable GetIndexInfo(long indexId, int ownerId, string applicationCode, IFenbetoConnection connection);
        DataTable GetRecents(string applicationCode, int ownerId);
        int GetTotalFiles(string path, int ownerId, string applicationCode, IFenbetoConnection connection);
        void MoveToFile(long indexId, IndexFieldDataCollection fieldDataCollection, int ownerId, string applicationCode, IFenbetoConnection outterConnection);
        /// <summary>
        /// Carries both isSent and received flags together with the destination path.
        /// </summary>
        void MoveToFolder(string pathToMove, IndexFieldDataCollection fieldDataCollection, int ownerId, string applicationCode, bool isSent, bool received, IFenbetoConnection outterConnection);
        void Restore(long indexId, int ownerId, string applicationCode, IFenbetoConnection connection);
        void RestorePath(string path, string applicationCode, int ownerId, IFenbetoConnection connection);
        /// <summary>
        /// Both indexId and ownerId are nullable, and the call returns a long.
        /// </summary>
        long Save(IndexFieldDataCollection fieldDataCollection, string observation, long? indexId, int applicationId, string applicationCode, int typeId, string indexSystemMachine, string indexSystemBarCode, string indexSystemIdentify, bool usingDoc, int userId, int? ownerId, IFenbetoConnection connection);
        void SetOwner(long indexId, int currentOwnerId, int newOwnerId, string applictionCode, IFenbetoConnection connection);
        /// <summary>
        /// The path-based form also appends observationToAdd, which the index-based overload above
        /// lacks.
        /// </summary>
        void SetOwner(string path, string observationToAdd, int currentOwnerId, int newOwnerId, string applictionCode, IFenbetoConnection connection);
        /// <summary>
        /// The only write here taking assumeUserId and CommonLogInformation, and it takes no
        /// connection.
        /// </summary>
        void UpdateDirectoryLevel(string applicationCode, long indexId, int ownerId, string directoryLevelName, string oldAlias, string newAlias, int? assumeUserId, CommonLogInformation commonLogInformation);
        void UpdateObservation(long indexId, string observation, int userId, string applicationCode, IFenbetoConnection connection);
    }
}
