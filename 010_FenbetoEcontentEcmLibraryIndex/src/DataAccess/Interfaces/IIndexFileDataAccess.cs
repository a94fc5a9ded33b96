/*
 * Declares data access for the files attached to an index record. It covers adding single files or
 * batches, reading file rows and versions, deleting, reordering, versioning, rolling back and
 * renaming. The add operations come in pairs keyed either by numeric user ids or by a
 * UserLoggedEntity, and both forms take a caller-supplied IFenbetoConnection. ReOrder also
 * receives an IIndexFileBiz, so this contract depends on a business-layer interface.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IIndexFileDataAccess
    {
        long AddFile(long indexId, string sourceFilePath, int storageId, string aliasFile, long fileSize, int sourceId, int? version, string hash256, long pageQuantity, string userName, string applicationCode, UserLoggedEntity user, IFenbetoConnection connection, LogTypes? logType, string position, CommonLogInformation commonLogInformation, bool signed);
        /// <summary>
        /// Parameter order differs from the overload above: here userName precedes hash256, while
        /// above hash256 comes first. Both are strings, so swapped positional arguments still
        /// compile.
        /// </summary>
        long AddFile(long indexId, string sourceFilePath, int storageId, string aliasFile, long fileSize, int sourceId, int? version, string userName, string hash256, long pageQuantity, string applicationCode, int userId, int? userAssumeId, IFenbetoConnection connection, LogTypes? logType, string position, CommonLogInformation commonLogInformation, bool signed);
        List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int storageId, string applicationCode, int userId, int? userAssumeId, IFenbetoConnection connection, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Only the UserLoggedEntity overload offers isReplacingAll, which defaults to false.
        /// </summary>
        List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int storageId, string applicationCode, UserLoggedEntity user, IFenbetoConnection connection, CommonLogInformation commonLogInformation, bool isReplacingAll = false);
        /// <summary>
        /// Both id and indexId are nullable, and file version ids travel as a list of strings.
        /// </summary>
        void Delete(long? id, long? indexId, List<string> fileVersionId, string applicationCode, bool permanent, IFenbetoConnection connection);
        void DiscardFileVersion(long fileId, string fileName, int version, XElement xmlLogAdditional, long indexId, int applicationId, string applicationCode, string referer, int currentUserId, int? assumeUserId, CommonLogInformation commonLogInformation);
        /// <summary>
        /// The overload below adds only a caller-supplied IFenbetoConnection; both report a
        /// nullable out count.
        /// </summary>
        DataTable Get(long? id, long? indexId, Filter filter, string applicationCode, ResultType type, bool showDeleted, out int? count);
        DataTable Get(long? id, long? indexId, Filter filter, string applicationCode, ResultType type, bool showDeleted, out int? count, IFenbetoConnection connection);
        DataTable GetFileRelatedFileVersion(long fileId, string applicationCode);
        DataTable GetFileVerion(long id, bool oldVersion, string applicationCode);
        DataTable GetFileVerionToRemove(long? id, long? indexId, string applicationCode);
        long GetHasFileHashCodeDuplicated(long fileId, string applicationCode);
        long GetIndexFileCount(long indexId, string applicationCode);
        DataTable GetOrderAndIdFiles(long indexId, string applicationCode);
        void IndexFileUpdate(long id, int? storageId, string childPath, long pageQuantity, string applicationCode, LogTypes? logType, CommonLogInformation commonLogInformation);
        void LogAfterDelete(long indexId, IndexSourceFileCollection indexSourceFileCollection, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation);
        /// <summary>
        /// File id lists travel as strings rather than arrays, in the same form RollbackFileVersion
        /// takes them.
        /// </summary>
        void NewFileVersion(string moveIdxImgIds, string newIdxImgIds, long indexId, bool updateIdxImgIdOnly, string applicationCode, int currentUserId, IndexSourceFileCollection currentFiles, IndexSourceFileCollection newFiles, IFenbetoConnection connection, LogTypes logTypes, int? assumeUserId, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Both order and position are nullable; FilePositions offers First, End, Next and
        /// Previous.
        /// </summary>
        void ReOrder(long indId, long[] fileIndexIds, int? order, FilePositions? position, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes? logType, string singleMessageXml, CommonLogInformation commonLogInformation, IIndexFileBiz indexFileBiz);
        void ReOrderAfterDelete(long indexId, string applicationCode, IFenbetoConnection connection);
        DataTable RollbackFileVersion(string moveIdxImgIds, string newIdxImgIds, long indexId, int version, string applicationCode);
        void UpdateFileAlias(long indexId, long indexFileId, string applicationCode, string oldAliasFile, string newAliasFile, CommonLogInformation commonLogInformation);
    }
}
