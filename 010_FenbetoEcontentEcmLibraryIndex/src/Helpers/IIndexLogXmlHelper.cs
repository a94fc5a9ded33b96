/*
 * Declares the operations that turn the details of a document action into a string for a log
 * entry. The actions include blocking, moving, renaming, versioning, replacing, downloading,
 * mailing and searching. A separate member, Compare, sets a value against a DataRow column instead
 * of describing an action. The interface holds no properties or state, and every member takes its
 * inputs as parameters and returns a string.
 */
using System;
using System.Xml.Linq;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.IO.Entities;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    public interface IIndexLogXmlHelper
    {
        /// <summary>
        /// The row and fieldName together name the stored value that valueA is set against.
        /// </summary>
        string Compare(string alias, string valueA, DataRow compareRow, string fieldName);
        string GenerateBlockDocumentAdHocXml(string userName, string blockedTo);
        string GenerateBlockDocumentNewDocumentXml();
        string GenerateBlockDocumentPreIndexXml();
        /// <summary>
        /// Both fieldData and singleMessageXml default to null, so an implementation must handle a
        /// call that passes only the two entities.
        /// </summary>
        string GenerateXml(AIndexEntity indexEntity, AIndexInputEntity indexInputEntity, DataTable fieldData = null, string singleMessageXml = null);
        string GenerateCoverFileXml(string fileName);
        string GenerateChangeObservationXml(string filePath, string oldObservation, string newObservation);
        string GenerateCreateFolderXml(string folderFullPath);
        /// <summary>
        /// This is the only member that takes an XElement, which carries extra log content
        /// alongside the version number and file id.
        /// </summary>
        string GenerateDiscardVersionXml(int version, long fileId, string fileName, XElement xmlLogAdditional);
        string GenerateDownloadFileXml(IndexSourceFileCollection sourceFile, string titleLog);
        string GenerateDownloadMyDocumentFileXml(string[] downloadedFiles, string titleLog);
        string GenerateImportFileXml(string fullPath);
        string GenerateMoveXml(string oldPath, string newPath, bool received);
        string GenerateMoveToUserXml(string fileName, UserLoggedEntity user, UserEntity newOwner, bool isFolder);
        string GenerateMyDocumentCopy(string copyTo);
        string GenerateRenameFileAliasXml( string oldFileAlias, string newFileAlias);
        /// <summary>
        /// The current files arrive as a print collection, but the new files arrive as a source
        /// collection.
        /// </summary>
        string GenerateReplaceXml(IndexFilePrintCollection currentFiles, IndexSourceFileCollection newFiles);
        string GenerateSearchDocumentXml(IndexFieldDataCollection filters);
        /// <summary>
        /// mailsTo and fileName are arrays, while mailsCc is a single string.
        /// </summary>
        string GenerateSendMailXml(string[] mailsTo, string mailsCc, bool attachment, string[] fileName);
        string GenerateServiceWatcherAdHocXml(string blockedTo);
        string GenerateUnBlockDocumentAdHocXml(string userName, string unblocked);
        string GenerateVersionControlXml(IndexSourceFileCollection currentFiles, IndexSourceFileCollection newFiles);
        /// <summary>
        /// This member takes the current set and the returned set of files, plus the version
        /// number.
        /// </summary>
        string GenerateVersionRollbackControlXml(IndexSourceFileCollection currentFiles, IndexSourceFileCollection returnedFiles, int version);
        string GenerateViewMyDocs(long indexId, string filePath);
    }
}
