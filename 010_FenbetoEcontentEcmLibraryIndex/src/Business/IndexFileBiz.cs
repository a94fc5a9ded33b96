using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using FenbetoCustomException = Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.PdfSharp.Interfaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.Process.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Security.Criptography;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    /// <summary>
    /// Business layer for files under an index: reads, storage and database inserts, deletes,
    /// ordering, versions, thumbnails and merged print PDFs. Most public methods rethrow failures
    /// as FenbetoCustomException with code NotSpecified. Stored child paths are decrypted with the
    /// CriptografyKey app setting.
    /// </summary>
    public class IndexFileBiz : IIndexFileBiz
    {
        #region [ ATTRIBUTES ]

        private readonly IConnectionHelper _connectionHelper;
        private readonly IIndexFileDataAccess _dataAccess;
        private readonly IStorageBiz _storageBiz;
        private readonly IApplicationBiz _applicationBiz;
        private readonly IIndexLogXmlHelper _indexLogXmlHelper;
        private readonly IIndexLogBiz _indexLogBiz;
        private readonly Parameter.Helpers.Interfaces.IParameterHelper _parameterHelper;
        private readonly IFileStorageBiz _fileStorageBiz;
        private readonly Fenbeto.Econtent.Ecm.Library.IO.Business.IImageBiz _imageBiz;
        private readonly IPdfAsposeFileConverter _pdfAsposeFileConverter;
        private readonly IDigitalSignatureBiz _digitalSignatureBiz;
        private readonly Fenbeto.Econtent.Ecm.Library.IO.PdfSharp.Interfaces.IPdfSharpDocument _pdfSharpDocument;

        #endregion

        #region [ CONSTRUCTORS ]

        public IndexFileBiz(IConnectionHelper connectionHelper, IIndexFileDataAccess dataAccess,
            IStorageBiz storageBiz, IApplicationBiz applicationBiz, IIndexLogXmlHelper indexLogXmlHelper,
            IIndexLogBiz indexLogBiz, IFileStorageBiz fileStorageBiz,
            Fenbeto.Econtent.Ecm.Library.IO.Business.IImageBiz imageBiz,
            IPdfAsposeFileConverter pdfAsposeFileConverter, IDigitalSignatureBiz digitalSignatureBiz,
            Fenbeto.Econtent.Ecm.Library.IO.PdfSharp.Interfaces.IPdfSharpDocument pdfSharpDocument,
            Parameter.Helpers.Interfaces.IParameterHelper parameterHelper)
        {
            _connectionHelper = connectionHelper;
            _dataAccess = dataAccess;
            _storageBiz = storageBiz;
            _applicationBiz = applicationBiz;
            _indexLogXmlHelper = indexLogXmlHelper;
            _indexLogBiz = indexLogBiz;
            _fileStorageBiz = fileStorageBiz;
            _imageBiz = imageBiz;
            _pdfAsposeFileConverter = pdfAsposeFileConverter;
            _digitalSignatureBiz = digitalSignatureBiz;
            _pdfSharpDocument = pdfSharpDocument;
            _parameterHelper = parameterHelper;
        }


        #endregion

        #region ***** SELECTS *****

        /// <summary>
        /// Gets the specified ID.
        /// </summary>
        /// <typeparam name="TResult">The type of the esult.</typeparam>
        /// <param name="result">The esult.</param>
        /// <param name="id">The ID.</param>
        /// <param name="applicationId">The application ID.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///ReturnTypeNotSupported;
        /// Return type '" + typeof(TResult).ToString() + "' is not supported.
        /// or
        /// NotSpecified;
        /// </exception>
        public TResult Get<TResult>(TResult result, long id, int applicationId, string applicationCode)
        {
            var x = new object();
            try
            {
                // Dispatch is by simple type name, so only IndexFileEntity and
                // IndexFileDetailsEntity are accepted. The result argument only fixes TResult, and
                // its value is replaced. A missing row yields an empty entity, not null.
                switch (typeof(TResult).Name)
                {
                    case "IndexFileEntity":
                        x = BindEntity(_dataAccess.Get(id, null, null, applicationCode, ResultType.One, false,
                            out _));
                        break;

                    case "IndexFileDetailsEntity":
                        x = BindDetailsEntity(_dataAccess.Get(id, null, null, applicationCode, ResultType.Details,
                            false, out _));
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported",
                            @"Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                // Any FenbetoCustomException, ReturnTypeNotSupported included, reaches the caller
                // as NotSpecified with applicationId appended without a separator: message "x" and
                // id 7 give "x7". Other exception types pass through unchanged.
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }

            result = (TResult)x;
            return result;
        }

        /// <summary>
        /// Gets all files from a specific index.
        /// </summary>
        /// <typeparam name="TResult">The type of the esult.</typeparam>
        /// <param name="result">The esult.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="count">The count.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///ReturnTypeNotSupported;
        /// Return type '" + typeof(TResult).ToString() + "' is not supported.
        /// or
        /// NotSpecified;
        /// </exception>
        public TResult GetByIndex<TResult>(TResult result, long indexId, Helper.Filter filter, out int? count,
            int applicationId, string applicationCode)
        {
            // count starts at 0 and is then set by the data-access call.
            count = 0;
            var x = new object();
            try
            {
                // IndexFileCollection is always bound as ResultType.One here, while DataTable
                // returns the raw rows.
                switch (typeof(TResult).Name)
                {
                    case "IndexFileCollection":
                        x = BindCollection(
                            _dataAccess.Get(null, indexId, filter, applicationCode, ResultType.One, false, out count),
                            ResultType.One);
                        break;

                    case "DataTable":
                        x = _dataAccess.Get(null, indexId, filter, applicationCode, ResultType.One, false, out count);
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported",
                            @"Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                // Here the whole exception text, stack trace included, comes before the
                // application id.
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex + applicationId.ToString());
            }

            result = (TResult)x;
            return result;
        }

        /// <summary>
        /// Gets all files from a specific index.
        /// </summary>
        /// <typeparam name="TResult">The type of the esult.</typeparam>
        /// <param name="result">The esult.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public TResult GetByIndex<TResult>(TResult result, long indexId, int applicationId, string applicationCode,
            ResultType type)
        {
            return GetByIndex(result, indexId, applicationId, applicationCode, type, null);
        }

        /// <summary>
        /// Gets the by index.
        /// </summary>
        /// <typeparam name="TResult">The type of the esult.</typeparam>
        /// <param name="result">The esult.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="type">The type.</param>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///ReturnTypeNotSupported;
        /// Return type '" + typeof(TResult).ToString() + "' is not supported.
        /// or
        /// NotSpecified;
        /// </exception>
        public TResult GetByIndex<TResult>(TResult result, long indexId, int applicationId, string applicationCode,
            ResultType type, IFenbetoConnection connection)
        {
            var x = new object();
            try
            {
                // The connection is passed through so the read can join a caller's transaction.
                switch (typeof(TResult).Name)
                {
                    case "IndexFileCollection":
                        x = BindCollection(
                            _dataAccess.Get(null, indexId, null, applicationCode, type, false, out _, connection),
                            type);
                        break;

                    case "DataTable":
                        x = _dataAccess.Get(null, indexId, null, applicationCode, type, false, out _, connection);
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported",
                            @"Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }

            result = (TResult)x;
            return result;
        }

        /// <summary>
        /// Gets all files from a specific index.
        /// </summary>
        /// <typeparam name="TResult">The type of the esult.</typeparam>
        /// <param name="result">The esult.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///ReturnTypeNotSupported;
        /// Return type '" + typeof(TResult).ToString() + "' is not supported.
        /// or
        /// NotSpecified;
        /// </exception>
        public TResult GetByIndexWithDeleted<TResult>(TResult result, long indexId, int applicationId,
            string applicationCode, ResultType type)
        {
            var x = new object();
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "IndexFileCollection":
                        // The true flag includes deleted rows.
                        x = BindCollection(
                            _dataAccess.Get(null, indexId, null, applicationCode, type, true, out _), type);
                        break;

                    case "DataTable":
                        x = _dataAccess.Get(null, indexId, null, applicationCode, type, true, out _);
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported",
                            @"Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }

            result = (TResult)x;
            return result;
        }

        #endregion

        #region ***** DELETES *****

        /// <summary>
        /// Deletes the by index identifier.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        public void DeleteByIndexId(long indexId, int applicationId, string applicationCode, bool permanent,
            LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            Delete(null, indexId, applicationId, applicationCode, permanent, logType, user, commonLogInformation);
        }

        /// <summary>
        /// Deletes the by index identifier.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="connection">The connection.</param>
        /// <exception cref="Exception">
        /// </exception>
        public void DeleteByIndexId(long indexId, string applicationCode, bool permanent, IFenbetoConnection connection)
        {
            try
            {
                // No version ids are named, nothing is removed from storage, no log is written,
                // and the caller's connection carries the transaction.
                var fileVersionId = new List<string>();
                _dataAccess.Delete(null, indexId, fileVersionId, applicationCode, permanent, connection);
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception whose message is the full text of the original.
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Deletes the specified ids.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="removePhysical">if set to <c>true</c> [remove physical].</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        public void Delete(long[] ids, int applicationId, string applicationCode, bool permanent, bool removePhysical,
            LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // ids.ToList throws on a null array.
            Delete(ids.ToList(), null, applicationId, applicationCode, permanent, logType, user, removePhysical,
                commonLogInformation);
        }

        /// <summary>
        /// Deletes the specified ids.
        /// </summary>
        /// <param name="id">Id do arquivo</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="removePhysical">if set to <c>true</c> [remove physical].</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        public void Delete(long id, int applicationId, string applicationCode, bool permanent, bool removePhysical,
            LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // Single-file form of the list delete.
            var ids = new List<long>();
            ids.Add(id);
            Delete(ids, null, applicationId, applicationCode, permanent, logType, user, removePhysical,
                commonLogInformation);
        }

        /// <summary>
        /// Deletes the specified ids.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        public void Delete(long[] ids, int applicationId, string applicationCode, bool permanent, LogTypes? logType,
            UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            Delete(ids.ToList(), null, applicationId, applicationCode, permanent, logType, user, commonLogInformation);
        }

        /// <summary>
        /// Deletes the specified ids.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        private void Delete(List<long> ids, long? indexId, int applicationId, string applicationCode, bool permanent,
            LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // Here removePhysical takes the value of permanent. A permanent delete also removes
            // the stored files, and a soft delete keeps them. The connection is null, so the
            // callee opens and owns its own transaction.
            Delete(ids, indexId, applicationId, applicationCode, permanent, logType, user, permanent, commonLogInformation
                , null);
        }


        /// <summary>
        /// Deletes the specified ids.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="user">The user.</param>
        /// <param name="removePhysical">if set to <c>true</c> [remove physical].</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <param name="connection">The connection.</param>
        /// <exception cref="Exception"></exception>
        private void Delete(List<long> ids, long? indexId, int applicationId, string applicationCode, bool permanent,
            LogTypes? logType, UserLoggedEntity user, bool removePhysical, CommonLogInformation commonLogInformation,
            IFenbetoConnection connection = null)
        {
            // This call owns the transaction only when no connection is passed in. The commit flag
            // records that ownership, and it alone decides whether this method begins, commits,
            // rolls back and closes. With a caller's connection, every step below joins the
            // caller's transaction, and the caller commits.
            var commit = false;

            try
            {
                var fileVersionId = new List<string>();
                long? indxId = null;
                var fileVersionIds = new Dictionary<long, List<string>>();
                var indexSourceFiles = new IndexSourceFileCollection();
                commit = connection == null;

                if (commit)
                {
                    connection = _connectionHelper.FenbetoConnection;
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                var filePaths = new List<string>();
                // An indexId of 0 counts as no index, and the ids list then drives the delete. The
                // second branch below tests the same condition, so the two must stay in step.
                if (indexId != null && indexId != 0)
                {
                    indexSourceFiles = GetIndexFileSourceAndRemoveFile(indexId.Value, applicationId, applicationCode,
                        ref fileVersionId, permanent, removePhysical);
                }
                else
                {
                    // For an id list, version ids come back keyed by file id, so each file deleted
                    // below is given only its own versions.
                    indexSourceFiles = GetIndexFileSourceAndRemoveFile(ids, applicationId, applicationCode,
                        ref fileVersionIds, permanent, removePhysical, ref indxId, ref filePaths, connection);
                }

                if (indexId != null && indexId != 0)
                {
                    _dataAccess.Delete(null, indexId, fileVersionId, applicationCode, permanent, connection);
                }
                else
                {
                    if (ids != null)
                    {
                        foreach (var fileId in ids)
                        {
                            // A file with no entry in fileVersionIds gets null. That happens when
                            // the delete is not permanent or the file has no versions.
                            _dataAccess.Delete(fileId, null,
                                fileVersionIds.ContainsKey(fileId) ? fileVersionIds[fileId] : null, applicationCode,
                                permanent, connection);
                        }
                    }

                    // From here on indexId holds the index of the last listed file that resolved,
                    // or null if none did. The reorder and the log below act on that one index.
                    indexId = indxId;
                }

                // Reordering runs only for permanent removals of these log types. ToString on a
                // null logType gives an empty string, so null never matches. Any member whose name
                // contains ReIndex does match.
                if (permanent && (logType == LogTypes.RemovalFilePermanent ||
                                  logType.ToString().Contains("ReIndex") ||
                                  logType == LogTypes.ReplaceFilesConvert))
                {
                    _dataAccess.ReOrderAfterDelete(indexId.Value, applicationCode, connection);
                }

                // The log is written only when user, index and log type are all known.
                // OverwriteFiles passes a null log type and writes its own entry instead.
                if (user != null && (indexId != null && logType != null))
                    _dataAccess.LogAfterDelete(indexId.Value, indexSourceFiles, applicationId, applicationCode, user,
                        logType.Value, connection, commonLogInformation);

                if (commit)
                {
                    connection.CommitTransaction();
                }

                //Despois do commit necessita remover os arquivos do storage
                if (removePhysical)
                {
                    // filePaths is filled only through the ref argument of the id-list branch, so
                    // after an index-wide delete this loop finds nothing. In that branch the
                    // stored files were already removed inside GetIndexFileSourceAndRemoveFile.
                    // With an owned connection the loop runs after the commit, so a rolled-back
                    // delete leaves these files in place. With a caller's connection it runs
                    // before the caller commits.
                    foreach (var filePath in filePaths)
                    {
                        _storageBiz.DeleteFile(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rollback and close apply only to a connection this call opened. Every failure
                // reaches the caller as NotSpecified, carrying the inner message only.
                if (commit)
                {
                    connection.RollbackTransaction();
                }

                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                if (commit)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Gets the index file source and remove file.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="fileVersionId">The file version id.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="removePhysical">if set to <c>true</c> [remove physical].</param>
        /// <returns></returns>
        private IndexSourceFileCollection GetIndexFileSourceAndRemoveFile(long indexId, int applicationId,
            string applicationCode, ref List<string> fileVersionId, bool permanent, bool removePhysical)
        {
            // Lists every file of the index, deleted ones included, to feed the delete log. When
            // removePhysical is set, each stored file is removed right here, before the caller's
            // transaction commits.
            var indexSourceFiles = new IndexSourceFileCollection();

            #region GET IndexSource and REMOVE FILE

            var files = GetFilesWithDeleted(indexId, applicationId, applicationCode);

            foreach (var file in files)
            {
                indexSourceFiles.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName,
                    file.SourceId, file.Version, false);
                if (removePhysical)
                    _storageBiz.RemoveFile(file.StorageId, file.FullPath, file.FileSize, null);
            }

            #endregion

            #region GET/REMOVE FILE VERSION

            if (permanent)
            {
                // Version rows are gathered only for a permanent removal. Their ids go to the
                // data-access delete. Each file is located from the storage parent path plus the
                // decrypted child path.
                var dTFileVersion = _dataAccess.GetFileVerionToRemove(null, indexId, applicationCode);

                if (dTFileVersion != null && dTFileVersion.Rows.Count > 0)
                {
                    // The key is read from the CriptografyKey app setting, which the other
                    // decryptions in this class also read.
                    var tripleDES = new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"]);

                    foreach (DataRow dr in dTFileVersion.Rows)
                    {
                        fileVersionId.Add(dr["IDXIMGVRS_ID"].ToString());
                        if (removePhysical)
                            _storageBiz.RemoveFile(dr["STR_ID"].ToString().ToInt(),
                                Path.Combine(dr["STR_PARENTPATH"].ToString(),
                                    tripleDES.Decrypt(dr["IDXIMG_CHILDPATH"].ToString())),
                                dr["IDXIMG_FILESIZE"].ToString().ToLong(), connection: null);
                    }
                }
            }

            #endregion

            return indexSourceFiles;
        }

        /// <summary>
        /// Gets the index file source and remove file.
        /// </summary>
        /// <param name="fileId">The file id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="fileVersionId">The file version id.</param>
        /// <param name="permanent">if set to <c>true</c> [permanent].</param>
        /// <param name="removePhysical">if set to <c>true</c> [remove physical].</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="paths">The paths.</param>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        private IndexSourceFileCollection GetIndexFileSourceAndRemoveFile(List<long> fileId, int applicationId,
            string applicationCode, ref Dictionary<long, List<string>> fileVersionId, bool permanent,
            bool removePhysical, ref long? indexId, ref List<string> paths, IFenbetoConnection connection = null)
        {
            var indexSourceFiles = new IndexSourceFileCollection();

            var dTFileVersion = new DataTable();
            var storageId = 0;
            var storagePath = string.Empty;
            #region GET IndexSource and REMOVE FILE

            // Id 0 is skipped. So is an id whose lookup yields no positive IndexId, since Get
            // returns an empty entity when no row is found.
            foreach (var id in fileId)
            {
                if (id == 0) continue;
                var file = Get(new IndexFileDetailsEntity(), id, applicationId, applicationCode);
                if (file.IndexId <= 0) continue;

                indexId = file.IndexId;
                // storageId starts at 0, so the first file loads its storage. Later files reuse
                // the parent path while they share a storage id.
                if (storageId != file.StorageId)
                {
                    storagePath = file.Storage(_storageBiz).ParentPath;
                    storageId = file.StorageId;
                }

                indexSourceFiles.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName, file.SourceId,
                    file.Version, false);
                // paths is passed by ref so RemoveFile can add to it. The caller deletes whatever
                // paths holds once its own commit is done.
                if (removePhysical)
                    _storageBiz.RemoveFile(file.StorageId, Path.Combine(storagePath, file.ChildPath), file.FileSize,
                        ref paths, connection);

                // dTFileVersion keeps its value across iterations. With permanent false it stays
                // the empty table created above, and the version block is skipped.
                if (permanent)
                    dTFileVersion = _dataAccess.GetFileVerionToRemove(id, null, applicationCode);
                var fileVersionIdList = new List<string>();
                if (dTFileVersion != null && dTFileVersion.Rows.Count > 0)
                {
                    var tripleDES = new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"]);
                    foreach (DataRow dr in dTFileVersion.Rows)
                    {
                        fileVersionIdList.Add(dr["IDXIMGVRS_ID"].ToString());
                        if (removePhysical)
                            _storageBiz.RemoveFile(dr["STR_ID"].ToString().ToInt(),
                                Path.Combine(dr["STR_PARENTPATH"].ToString(),
                                    tripleDES.Decrypt(dr["IDXIMG_CHILDPATH"].ToString())),
                                dr["IDXIMG_FILESIZE"].ToString().ToLong(), connection);
                    }

                    // Dictionary.Add throws on a repeated key, so under a permanent delete the id
                    // list must not repeat an id that has versions.
                    fileVersionId.Add(id, fileVersionIdList);
                }
            }

            #endregion

            return indexSourceFiles;
        }

        #endregion

        #region ***** REORDER *****

        /// <summary>
        /// Gets the order and identifier files.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public DataTable GetOrderAndIdFiles(int indexId, string applicationCode)
        {
            return _dataAccess.GetOrderAndIdFiles(indexId, applicationCode);
        }

        /// <summary>
        /// Res the order.
        /// </summary>
        /// <param name="indId">The ind identifier.</param>
        /// <param name="fileIndexIds">The file index ids.</param>
        /// <param name="position">The position.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        public void REOrder(long indId, long[] fileIndexIds, FilePositions position, int applicationId,
            string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            REOrder(indId, fileIndexIds, position, applicationId, applicationCode, user, null, commonLogInformation);
        }

        /// <summary>
        /// Reorder files.
        /// </summary>
        /// <param name="indId">The index id.</param>
        /// <param name="fileIndexIds">The file index ids.</param>
        /// <param name="position">The position.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The current user.</param>
        ///  /// <param name="singleMessageXml">The log XML message of the single reorder</param>
        ///  /// <param name="commonLogInformation">The common log information.</param>
        public void REOrder(long indId, long[] fileIndexIds, FilePositions position, int applicationId,
            string applicationCode, UserLoggedEntity user, string singleMessageXml,
            CommonLogInformation commonLogInformation)
        {
            try
            {
                _dataAccess.ReOrder(indId, fileIndexIds, null, position, applicationId, applicationCode, user, null,
                    singleMessageXml, commonLogInformation, this);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// Reorders the file.
        /// </summary>
        /// <param name="indId">The index id.</param>
        /// <param name="fileIndexIds">The file index ids.</param>
        /// <param name="order">The order.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///OrderNotSupported;Order '" + order.ToString(CultureInfo.CurrentCulture) + "' is not supported.
        /// or
        /// NotSpecified;
        /// </exception>
        public void REOrder(long indId, long[] fileIndexIds, int order, int applicationId, string applicationCode,
            UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            try
            {
                // Order 0 is rejected. The throw sits inside the try, so callers receive it as
                // NotSpecified with the application id appended, not as OrderNotSupported.
                if (order.Equals(0))
                    throw new FenbetoCustomException.FenbetoCustomException("OrderNotSupported",
                        @"Order '" + order.ToString(CultureInfo.CurrentCulture) + "' is not supported.");
                _dataAccess.ReOrder(indId, fileIndexIds, order, null, applicationId, applicationCode, user, logType,
                    null, commonLogInformation, this);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }
        #endregion

        #region ***** INSERTS *****

        /// <summary>
        /// Adds the file.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="recognition">The recognition.</param>
        /// <param name="removeSource">if set to <c>true</c> [remove source].</param>
        /// <param name="thumbnailPath">The thumbnail path.</param>
        /// <param name="aliasFile">The alias file.</param>
        /// <param name="fileSize">Size of the file.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="sourceId">The source id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">User object</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="position">Indica em qual posição (first/last) o arquivo será inserido </param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <returns>
        /// The file identifier
        /// </returns>
        public long AddFile(long indexId, string sourceFilePath, string thumbnailPath, bool removeSource,
            string recognition, string aliasFile, long fileSize, string userName, int sourceId, int applicationId,
            string applicationCode, UserLoggedEntity user, LogTypes logType, string position,
            CommonLogInformation commonLogInformation, bool signed = false)
        {
            return AddFile(indexId, sourceFilePath, removeSource, aliasFile, fileSize, userName, sourceId,
                applicationId, applicationCode, user, logType, null, position, commonLogInformation, signed);
        }

        /// <summary>
        /// Adds the file.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="removeSource">if set to <c>true</c> [remove source].</param>
        /// <param name="aliasFile">The alias file.</param>
        /// <param name="fileSize">Size of the file.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="sourceId">The source id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The current user.</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="outterConnection">The outter connection.</param>
        /// <param name="position">Indica em qual posição (first/last) o arquivo será inserido </param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///FileNotFound;O arquivo não existe ou não está disponível no momento.
        /// or
        /// StorageNotConfigured; Storage for application {0} has not been configured
        /// or
        /// NotSpecified;
        /// </exception>
        public long AddFile(long indexId, string sourceFilePath, bool removeSource, string aliasFile, long fileSize,
            string userName, int sourceId, int applicationId, string applicationCode, UserLoggedEntity user,
            LogTypes logType, IFenbetoConnection outterConnection, string position,
            CommonLogInformation commonLogInformation, bool signed = false)
        {
            try
            {
                var storage = new StorageDetailsEntity();
                // The application's last storage receives the file. A null result means no storage
                // is configured.
                storage = _storageBiz.GetLastStorageByApplication(storage, applicationId, outterConnection);

                if (storage == null)
                {
                    throw new FenbetoCustomException.FenbetoCustomException("StorageNotConfigured",
                        string.Format(CultureInfo.CurrentCulture,
                            "Storage for application {0} has not been configured", applicationCode));
                }

                // Hash and page count are read from the source before it is copied, since with
                // removeSource the storage copy and the delete below can remove the source.
                var filesDetails = GetFilesDetails(sourceFilePath);

                //GENERATE NEW FILE INTO STORAGE
                var newFileName = _storageBiz.AddFile(storage, sourceFilePath, fileSize, removeSource);

                // Storage is updated with one file and its size before the row is inserted. With a
                // null outterConnection this update is not tied to the insert.
                _storageBiz.Update((long)storage.Id.Value, 1, fileSize, outterConnection);

                //INSERT FILE INTO DATABASE
                var fileId = _dataAccess.AddFile(indexId, newFileName, storage.Id.Value, aliasFile, fileSize, sourceId,
                    null, filesDetails.Hash256, filesDetails.PageQuantity, userName, applicationCode, user,
                    outterConnection, logType, position, commonLogInformation, signed);

                // The source is deleted only after its row exists.
                if (removeSource)
                    _fileStorageBiz.FileDelete(sourceFilePath);

                return fileId;
            }
            catch (IOException)
            {
                // Any IOException raised above, wherever it arises, is reported as FileNotFound.
                throw new FenbetoCustomException.FenbetoCustomException("FileNotFound",
                    "O arquivo não existe ou não está disponível no momento.");
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// Sources that already carry a StorageId are only recorded, reusing their path, and get
        /// their NewId here. The others are copied into the last storage. Returns null when no
        /// source needed copying; otherwise it returns the ids of the copied ones.
        /// </summary>
        public List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId,
            string applicationCode, bool removeSource, UserLoggedEntity user, IFenbetoConnection connection,
            LogTypes? logType, string position, CommonLogInformation commonLogInformation, bool replaceAll = false)
        {
            var totalFilesSize = 0.0d;
            var newSources = new IndexSourceFileCollection();
            try
            {
                foreach (IndexSourceFileEntity indexSourceFile in indexSourceFiles)
                {
                    var filesDetails = GetFilesDetails(indexSourceFile.Path);
                    indexSourceFile.Hash256 = filesDetails.Hash256;
                    indexSourceFile.PageQuantity = filesDetails.PageQuantity;

                    if (!indexSourceFile.StorageId.HasValue)
                    {
                        // Only copied files add to the size total passed to storage Update.
                        totalFilesSize += indexSourceFile.FileSize;
                        newSources.Add(indexSourceFile);
                    }
                    else
                    {
                        indexSourceFile.NewId = _dataAccess.AddFile(indexId, indexSourceFile.Path,
                            indexSourceFile.StorageId.Value,
                            indexSourceFile.AliasFile,
                            indexSourceFile.FileSize, indexSourceFile.SourceId,
                            indexSourceFile.Version, indexSourceFile.Hash256, indexSourceFile.PageQuantity,
                            indexSourceFile.UserName, applicationCode, user, connection, logType, position,
                            commonLogInformation, indexSourceFile.Signed);
                    }
                }

                if (newSources.Count <= 0) return null;

                var storage = new StorageDetailsEntity();
                storage = _storageBiz.GetLastStorageByApplication(storage, applicationId, connection);

                if (storage == null)
                {
                    throw new FenbetoCustomException.FenbetoCustomException("StorageNotConfigured",
                        string.Format(CultureInfo.CurrentCulture,
                            "Storage for application {0} has not been configured", applicationCode));
                }

                _storageBiz.AddFiles(storage, newSources, removeSource, connection);

                _storageBiz.Update((long)storage.Id.Value, newSources.Count, totalFilesSize, connection);

                // Only this overload forwards replaceAll.
                return _dataAccess.AddFiles(indexId, newSources, storage.Id.Value, applicationCode, user, connection,
                    commonLogInformation, replaceAll);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// Same flow as the overload above, taking user ids in place of a logged-user entity.
        /// </summary>
        public List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId,
            string applicationCode, bool removeSource, int userId, int? userAssumeId, IFenbetoConnection connection,
            LogTypes? logType,
            string position, CommonLogInformation commonLogInformation)
        {
            var totalFilesSize = 0.0d;
            var newSources = new IndexSourceFileCollection();
            try
            {
                foreach (IndexSourceFileEntity indexSourceFile in indexSourceFiles)
                {
                    var filesDetails = GetFilesDetails(indexSourceFile.Path);
                    indexSourceFile.Hash256 = filesDetails.Hash256;
                    indexSourceFile.PageQuantity = filesDetails.PageQuantity;

                    if (!indexSourceFile.StorageId.HasValue)
                    {
                        totalFilesSize += indexSourceFile.FileSize;
                        newSources.Add(indexSourceFile);
                    }
                    else
                    {
                        indexSourceFile.NewId = _dataAccess.AddFile(indexId, indexSourceFile.Path,
                            indexSourceFile.StorageId.Value,
                            indexSourceFile.AliasFile,
                            indexSourceFile.FileSize, indexSourceFile.SourceId,
                            indexSourceFile.Version, indexSourceFile.UserName, indexSourceFile.Hash256,
                            indexSourceFile.PageQuantity, applicationCode, userId, userAssumeId, connection, logType,
                            position, commonLogInformation, indexSourceFile.Signed);
                    }
                }

                if (newSources.Count <= 0) return null;

                var storage = new StorageDetailsEntity();
                storage = _storageBiz.GetLastStorageByApplication(storage, applicationId, connection);

                if (storage == null)
                {
                    throw new FenbetoCustomException.FenbetoCustomException("StorageNotConfigured",
                        string.Format(CultureInfo.CurrentCulture,
                            "Storage for application {0} has not been configured", applicationCode));
                }

                _storageBiz.AddFiles(storage, newSources, removeSource, connection);

                _storageBiz.Update((long)storage.Id.Value, newSources.Count, totalFilesSize, connection);

                return _dataAccess.AddFiles(indexId, newSources, storage.Id.Value, applicationCode, userId,
                    userAssumeId, connection, commonLogInformation);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// Upload multiple files into an index
        /// </summary>
        /// <param name="indexId"></param>
        /// <param name="indexSourceFiles"></param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <param name="user"></param>
        /// <param name="commonLogInformation"></param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///StorageNotConfigured;
        /// Storage for application {0} has not been configured
        /// </exception>
        public void AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId,
            string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // Every source is copied whether or not it has a StorageId, and sources are kept. No
            // connection is passed, so storage, counters and rows are written without a shared
            // transaction.
            try
            {
                //DEFINE THE TARGET STORAGE
                var storage = new StorageDetailsEntity();

                storage = _storageBiz.GetLastStorageByApplication(storage, applicationId);

                if (storage == null)
                {
                    throw new FenbetoCustomException.FenbetoCustomException("StorageNotConfigured",
                        string.Format(CultureInfo.CurrentCulture,
                            "Storage for application {0} has not been configured", applicationCode));
                }

                var totalFilesSize = 0.0d;
                foreach (IndexSourceFileEntity indexSourceFile in indexSourceFiles)
                {
                    var filesDetails = GetFilesDetails(indexSourceFile.Path);
                    indexSourceFile.Hash256 = filesDetails.Hash256;
                    indexSourceFile.PageQuantity = filesDetails.PageQuantity;
                    totalFilesSize += indexSourceFile.FileSize;
                }

                _storageBiz.AddFiles(storage, indexSourceFiles, false, null);

                _storageBiz.Update((long)storage.Id.Value, indexSourceFiles.Count, totalFilesSize, null);

                _dataAccess.AddFiles(indexId, indexSourceFiles, storage.Id.Value, applicationCode,
                    user, null, commonLogInformation);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        #endregion

        #region ***** GETS *****
        public string GetFileFullPath(long id, int applicationId, string applicationCode, bool isVersion = false)
        {
            IndexFileEntity indexFile = new IndexFileEntity();

            // isVersion makes id a file version id.
            indexFile = isVersion ? GetFileVerionById(indexFile, id, applicationCode) : Get(indexFile, id, applicationId, applicationCode);
            var storage = indexFile.Storage(_storageBiz);
            return GetFileFullPath(indexFile, storage);
        }
        /// <summary>
        /// Gets the file full path.
        /// </summary>
        /// <param name="indexFile">The index file.</param>
        /// <param name="storage">The storage.</param>
        /// <returns></returns>
        public string GetFileFullPath(IndexFileEntity indexFile, StorageEntity storage)
        {
            // Path.Combine returns ChildPath alone when it is a rooted path.
            return Path.Combine(storage.ParentPath, indexFile.ChildPath);
        }

        /// <summary>
        /// Gets the file print.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public IndexFilePrintEntity GetFilePrint(long id, int applicationId, string applicationCode)
        {
            var indexFile = new IndexFileEntity();

            indexFile = Get(indexFile, id, applicationId, applicationCode);
            var storage = new StorageEntity();

            storage = indexFile.Storage(_storageBiz);

            return new IndexFilePrintEntity(indexFile.Id, indexFile.IndexId, indexFile.StorageId, indexFile.ChildPath,
                indexFile.AliasFile,
                indexFile.FileSize, indexFile.UserName, indexFile.Version, indexFile.Order, indexFile.Deleted,
                indexFile.SourceId,
                GetFileFullPath(indexFile, storage));
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public IndexFilePrintCollection GetFiles(long indexId, int applicationId, string applicationCode)
        {
            var files = new IndexFileCollection();
            files = GetByIndex(files, indexId, applicationId, applicationCode, ResultType.One);

            var storage = new StorageEntity();
            var filePrints = new IndexFilePrintCollection();
            foreach (IndexFileEntity file in files)
            {
                // The storage is fetched again only when the storage id changes from the previous
                // file, so consecutive files on one storage cost one lookup.
                if (storage.Id != file.StorageId)
                {
                    storage = file.Storage(_storageBiz);
                }

                filePrints.Add(file.Id, file.IndexId, file.StorageId, file.EncryptedChildPath,
                    file.AliasFile, file.FileSize, file.UserName, file.Version, file.Order, file.Deleted,
                    file.SourceId, GetFileFullPath(file, storage));
            }

            return filePrints;
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="isVersion"></param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public IndexFilePrintCollection GetFiles(string list, int applicationId, string applicationCode, bool isVersion)
        {
            var filesPrint = new IndexFilePrintCollection();

            try
            {
                // Groups are split on ",,", and each group is an index id followed by file ids.
                // "12,0,,15,7,8" yields all files of index 12, then files 7 and 8. The index id of
                // a group with file ids is not used.
                var indexes = list.Split(new[] { ",," }, StringSplitOptions.RemoveEmptyEntries);
                for (var k = 0; k <= indexes.Length - 1; k++)
                {
                    var files = indexes[k].Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    var indexId = files[0];

                    // Only the exact form "id,0" means the whole index. In "12,0,5", both 0 and 5
                    // are read as file ids.
                    if (files.Length == 2 && files[1] == "0") //Esse IF verifica se deseja imprimir/baixar um indice completo.
                    {
                        foreach (var file in GetFiles(indexId.ToInt(), applicationId, applicationCode))
                        {
                            filesPrint.Add(file);
                        }
                    }
                    else
                    {
                        for (var n = 1; n <= files.Length - 1; n++)
                        {
                            // With isVersion set, the ids are file version ids.
                            if (isVersion)
                                filesPrint.Add(GetFileVersionPrint(files[n].ToInt(), applicationId, applicationCode));
                            else
                                filesPrint.Add(GetFilePrint(files[n].ToInt(), applicationId, applicationCode));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported as NotSpecified with the full exception text and the
                // application id.
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.ToString() + applicationId);
            }

            return filesPrint;
        }

        /// <summary>
        /// Gets the files with deleted.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public IndexFilePrintCollection GetFilesWithDeleted(long indexId, int applicationId, string applicationCode)
        {
            var files = new IndexFileCollection();
            files = GetByIndexWithDeleted(files, indexId, applicationId, applicationCode, ResultType.One);

            var storage = new StorageEntity();
            var filePrints = new IndexFilePrintCollection();
            foreach (IndexFileEntity file in files)
            {
                if (storage.Id != file.StorageId)
                {
                    storage = file.Storage(_storageBiz);
                }

                filePrints.Add(file.Id, file.IndexId, file.StorageId, file.EncryptedChildPath,
                    file.AliasFile, file.FileSize, file.UserName, file.Version, file.Order, file.Deleted,
                    file.SourceId, GetFileFullPath(file, storage));
            }

            return filePrints;
        }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public string GetThumbnail(int id, int applicationId, string applicationCode)
        {
            var file = new IndexFileEntity();
            file = Get(file, id, applicationId, applicationCode);
            // A thumbnail is regenerated when the stored path is empty or its file is gone. The
            // new path is returned but not written back, so every call repeats the check.
            if (string.IsNullOrEmpty(file.ThumbnailPath) || !_fileStorageBiz.FileExists(file.ThumbnailPath))
            {
                var storage = new StorageEntity();
                storage = file.Storage(_storageBiz);
                return SaveThumbnailFromPath(id, GetFileFullPath(file, storage), applicationCode);
            }

            return file.ThumbnailPath;
        }

        /// <summary>
        /// Gets the thumbnails.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public string[] GetThumbnails(long indexId, int applicationId, string applicationCode)
        {
            var files = new IndexFileCollection();
            files = GetByIndex(files, indexId, applicationId, applicationCode, ResultType.One);

            var thumbnails = new List<string>();
            foreach (IndexFileEntity file in files)
            {
                if (string.IsNullOrEmpty(file.ThumbnailPath) || !_fileStorageBiz.FileExists(file.ThumbnailPath))
                {
                    var storage = new StorageEntity();
                    storage = file.Storage(_storageBiz);
                    thumbnails.Add(SaveThumbnailFromPath(file.Id, GetFileFullPath(file, storage), applicationCode));
                }
                else
                {
                    thumbnails.Add(file.ThumbnailPath);
                }
            }

            return thumbnails.ToArray();
        }

        /// <summary>
        /// Saves the thumbnail path.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public string SaveThumbnailFromPath(long id, string filePath, string applicationCode)
        {
            // "D:\st\a\doc.pdf" gives the folder "D:\st\a\Thumb\" and the file
            // "D:\st\a\Thumb\doc.jpg". The folder is created before the file name is appended.
            var thumbnailPath = Path.GetDirectoryName(filePath) + "\\" + "Thumb\\";
            _fileStorageBiz.CreateDirectory(thumbnailPath);
            thumbnailPath += Path.ChangeExtension(Path.GetFileName(filePath), ".jpg");
            // ThumbWidth must be an integer app setting. int.Parse throws when it is missing or
            // not numeric.
            var thumbSize = int.Parse(ConfigurationManager.AppSettings["ThumbWidth"], CultureInfo.CurrentCulture);
            _imageBiz.FileToThumbnail(filePath, thumbnailPath, thumbSize, _parameterHelper.WriteBytesSaveThumb);
            return thumbnailPath;
        }

        #endregion

        #region MERGE PDF/TIFF FILES

        /// <summary>
        /// Set the text to in the bottom file as a footer
        /// </summary>
        /// <param name="fullPath">Full path of the file</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="footerTextTemplate">The footer text.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="pageTranslate">Translates of page words.</param>
        /// <param name="indexBiz">The index biz.</param>
        /// <param name="myDocumentsBiz">My documents BIZ</param>
        /// <param name="checkDigitalSign">Check if the file is digital signed</param>
        public Stream SetFooterPdf(string fullPath, long indexId, int applicationId, string applicationCode,
            string footerTextTemplate, int userId, string pageTranslate, IIndexBiz indexBiz,
            IMyDocumentsBiz myDocumentsBiz = null, bool checkDigitalSign = true)
        {
            // A missing file returns null rather than a stream.
            if (!_fileStorageBiz.FileExists(fullPath))
            {
                return null;
            }

            // A signed PDF is returned as stored, because writing a footer would change its signed
            // content. Passing checkDigitalSign as false skips this check.
            if (checkDigitalSign && _digitalSignatureBiz.HasSignature(fullPath))
            {
                return _fileStorageBiz.GetStream(fullPath);
            }

            // myDocumentsBiz must be non-null when the application is not of the default type.
            var footerTextData = GetFooterTextData(indexId, applicationId, applicationCode, footerTextTemplate,
                userId, indexBiz, myDocumentsBiz);
            return _pdfAsposeFileConverter.SetFooterPdf(fullPath, pageTranslate, footerTextData);
        }

        /// <summary>
        /// Merges files to print PDF.
        /// </summary>
        /// <param name="sourceFiles">The source files.</param>
        /// <param name="destinyFilePath">The destiny file path.</param>
        /// <param name="pagesNumber">The pages number.</param>
        /// <param name="fileSize">Size of the file.</param>
        /// <param name="convertedFileCount">The converted file count.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="footerTextTemplate">The footer text.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="pageTranslate">The page translate.</param>
        /// <param name="indexBiz">The index biz.</param>
        /// <param name="myDocumentsBiz">The my documents biz.</param>
        /// <returns>
        /// Itens to send response to controller
        /// </returns>
        public (object[], object[]) MergeFilesToPrintPdf(IndexFilePrintEntity[] sourceFiles,
            string destinyFilePath, out int pagesNumber, out int fileSize, out int convertedFileCount,
            int applicationId, string applicationCode, string footerTextTemplate, int userId, string pageTranslate,
            IIndexBiz indexBiz, IMyDocumentsBiz myDocumentsBiz = null)
        {
            fileSize = 0;
            pagesNumber = 0;
            convertedFileCount = 0;

            // A null or empty input returns (null, null) and writes nothing.
            if (sourceFiles == null || sourceFiles.Length == 0)
            {
                //nothing to do
                return (null, null);
            }

            var unsupportedFiles = new List<object>();
            var unsignedFiles = new List<object>();
            var filesToMerge =
                new List<(string FilePath, IO.Enums.FileExtension Extension, string FooterTextData)>();
            var hasFooter = !string.IsNullOrEmpty(footerTextTemplate);
            //For 1 request, all files has same index id. Avoid query database for each file
            var lastIndexId = 0L;
            string lastFooterTextData = null;

            foreach (IndexFilePrintEntity file in sourceFiles)
            {
                var extension = _fileStorageBiz.GetFileExtensionEnum(Path.GetExtension(file.FullPath));
                //Check for unsupported files types
                if (extension == IO.Enums.FileExtension.None)
                {
                    // Files with an unsupported extension are left out of the merge and returned
                    // in the first array.
                    unsupportedFiles.Add(GetUnsupportedFileObject(file));
                }
                else if (extension == IO.Enums.FileExtension.Pdf && _digitalSignatureBiz.HasSignature(file.FullPath))
                {
                    // Signed PDFs are left out of the merge and returned in the second array.
                    unsignedFiles.Add(GetUnsupportedFileObject(file));
                }
                else if (hasFooter && lastIndexId != file.IndexId)
                {
                    // Footer text is rebuilt each time the index id differs from the previous
                    // file's, so one request for one index queries once. It starts from 0, so a
                    // first file with IndexId 0 takes the else branch and gets a null footer.
                    lastIndexId = file.IndexId;
                    var footerTextData = GetFooterTextData(lastIndexId, applicationId,
                        applicationCode, footerTextTemplate,
                        userId, indexBiz, myDocumentsBiz);
                    lastFooterTextData = footerTextData;
                    filesToMerge.Add((file.FullPath, extension, footerTextData));
                }
                else
                {
                    // Without a footer template this stays null for every file.
                    filesToMerge.Add((file.FullPath, extension, lastFooterTextData));
                }
            }

            var memStream = _pdfAsposeFileConverter.GetStreamPdfMergedSupportedFiles(filesToMerge.ToArray(), out pagesNumber, pageTranslate);
            // The size is in thousands of bytes, truncated: 2,500,499 bytes gives 2500.
            fileSize = memStream == null ? 0 : (int)(memStream.Length / 1000);
            // Counts the files sent to the merge, not pages. pagesNumber comes from the converter.
            convertedFileCount = filesToMerge.Count;
            _fileStorageBiz.SaveFromStream(memStream, destinyFilePath);

            return (unsupportedFiles.ToArray(), unsignedFiles.ToArray());
        }

        private object GetUnsupportedFileObject(IndexFilePrintEntity file)
        {
            // A blank alias falls back to the file name. FileSize is in units of 1024 bytes,
            // rounded to two places: 1536 bytes gives 1.5.
            return new
            {
                FileName = file.AliasFile.Trim().Length > 0 ? file.AliasFile.Trim() : Path.GetFileName(file.FullPath),
                FileSize = Math.Round(file.FileSize / 1024f, 2),
                FileType = FilesHelper.GetFileType(file.FullPath),
                FileId = file.Id,
                FullPath = file.FullPath
            };
        }
        #endregion
        #region [ORDERING / ALIAS]

        /// <summary>
        /// Updates the file alias.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="indexFileId">The index file identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="oldAliasFile">The old alias file.</param>
        /// <param name="newAliasFile">The new alias file.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public void UpdateFileAlias(long indexId, long indexFileId, string applicationCode, string oldAliasFile,
            string newAliasFile, CommonLogInformation commonLogInformation)
        {
            try
            {
                _dataAccess.UpdateFileAlias(indexId, indexFileId, applicationCode, oldAliasFile, newAliasFile,
                    commonLogInformation);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Overwrites the specified files.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="indexSourceFiles">The source files.</param>
        /// <param name="filesToRemove">The files to remove.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="url">The url.</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public void OverwriteFiles(long indexId, IndexSourceFileCollection indexSourceFiles,
            IndexFilePrintCollection filesToRemove, int applicationId, string applicationCode,
            UserLoggedEntity user, string url, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            // One owned transaction covers the whole replace. It adds the new files, writes the
            // replace log, then permanently deletes the old files, so a failure in any step undoes
            // the rows of all of them.
            var connection = _connectionHelper.FenbetoConnection;
            try
            {
                //Total Count of the files before all operations
                var totalFiles = GetIndexFileCount(indexId, applicationCode);
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                //Adiciona arquivos antes de remover
                var newSourceFiles = indexSourceFiles.Cast<IndexSourceFileEntity>().Where(x => !x.StorageId.HasValue).ToList();
                // removeSource is true, so the source files of new entries may be gone after this
                // call. AddFiles returns null when every entry already had a storage, hence the
                // null test in the loop.
                var newIds = AddFiles(indexId, indexSourceFiles, applicationId, applicationCode, true, null, connection,
                    null, null,
                    commonLogInformation, filesToRemove.Count == totalFiles);

                for (var i = 0; newIds != null && i < newIds.Count; i++)
                {
                    newSourceFiles[i].NewId = newIds[i];
                }

                _indexLogBiz.Insert(indexId, logType, user.Id, url,
                    _indexLogXmlHelper.GenerateReplaceXml(filesToRemove, indexSourceFiles),
                    applicationCode, user, commonLogInformation, connection);

                //REMOVE OLD FILES
                if (filesToRemove.Count > 0)
                {
                    var filesToRemoveIds = filesToRemove.Select(x => x.Id).ToList();
                    // This is a permanent delete with removePhysical true and a null log type. It
                    // joins this transaction and skips its own reorder and log. Because the
                    // connection is not its own, it also removes the stored files before this
                    // commit.
                    Delete(filesToRemoveIds, null, applicationId, applicationCode, true, null, user, true,
                        commonLogInformation, connection);
                }

                connection.CommitTransaction();
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                // AddFiles and Delete both rethrow their failures as FenbetoCustomException, so
                // failures from them reach this rollback. user must be non-null, since user.Id is
                // read above.
                connection.RollbackTransaction();
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// INSERE ARQUIVO(S) NO INICIO DA LISTA, ATUALIZANDO A ORDERM DOS ARQUIVOS EXISTENTE
        /// </summary>
        /// <param name="indexId"></param>
        /// <param name="indexSourceFiles"></param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <param name="user"></param>
        /// <param name="logType"></param>
        /// <param name="commonLogInformation"></param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public void AddFilesBefore(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId
            , string applicationCode
            , UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            try
            {
                //INSERE NO INICIO DA LISTA ASSIM MANTENDO A ORDEM DOS ARQUIVOS
                for (var i = indexSourceFiles.Count - 1; i >= 0; i--)
                {
                    // Inserting from the last entry with position "start" keeps list order: adding
                    // C, then B, then A leaves A, B, C at the head. Each AddFile runs without a
                    // shared connection and removes its source.
                    indexSourceFiles[i].NewId = AddFile(indexId, indexSourceFiles[i].Path, "", true, "",
                        indexSourceFiles[i].AliasFile
                        , indexSourceFiles[i].FileSize
                        , indexSourceFiles[i].UserName
                        , ((IndexSourceFileEntity)indexSourceFiles[i]).SourceId
                        , applicationId, applicationCode, user, logType, "start"
                        , commonLogInformation, ((IndexSourceFileEntity)indexSourceFiles[i]).Signed);
                }

                //ATUALIZA A ORDEM
                REOrder(indexId, indexSourceFiles.Select(x => x.NewId).ToArray(), FilePositions.First, applicationId,
                    applicationCode
                    , user, "Documentos ordenados em função da inserção de arquivos no início da lista.",
                    commonLogInformation);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex + applicationId.ToString());
            }
        }

        /// <summary>
        /// Gets the file verion.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public DataTable GetFileVerion(long id, string applicationCode)
        {
            DataTable dtResult = null;
            try
            {
                dtResult = _dataAccess.GetFileVerion(id, false, applicationCode);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            return dtResult;
        }

        /// <summary>
        /// Gets the file verion.
        /// </summary>
        /// <typeparam name="TResult">The type of the esult.</typeparam>
        /// <param name="result">The esult.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">
        ///ReturnTypeNotSupported;
        /// Return type '" + typeof(TResult).ToString() + "' is not supported.
        /// or
        /// NotSpecified;
        /// </exception>
        public TResult GetFileVerionById<TResult>(TResult result, long id, string applicationCode)
        {
            var x = new object();
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "IndexFileEntity":
                        x = BindEntity(_dataAccess.GetFileVerion(id, true, applicationCode));
                        break;

                    case "IndexFileDetailsEntity":
                        x = BindDetailsEntity(_dataAccess.GetFileVerion(id, true, applicationCode));
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported",
                            @"Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)x;
            return result;
        }

        /// <summary>
        /// Gets the file version print.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public IndexFilePrintEntity GetFileVersionPrint(long id, int applicationId, string applicationCode)
        {
            var indexFile = new IndexFileEntity();
            indexFile = GetFileVerionById(indexFile, id, applicationCode);
            var storage = new StorageEntity();
            storage = indexFile.Storage(_storageBiz);
            return new IndexFilePrintEntity(indexFile.Id, indexFile.IndexId, indexFile.StorageId, indexFile.ChildPath,
                indexFile.AliasFile,
                indexFile.FileSize, indexFile.UserName, indexFile.Version, indexFile.Order, indexFile.Deleted,
                indexFile.SourceId,
                GetFileFullPath(indexFile, storage));
        }

        /// <summary>
        /// Adds the new file version.
        /// </summary>
        /// <param name="indexSourceFiles">The source files.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="updateIdxImgIdOnly">if set to <c>true</c> [update index image identifier only].</param>
        /// <param name="removeSource">if set to <c>true</c> [remove source].</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <returns>new file identifiers</returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public List<long> NewFileVersion(IndexSourceFileCollection indexSourceFiles, long indexId,
            bool updateIdxImgIdOnly, bool removeSource, int applicationId, string applicationCode,
            UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            try
            {
                var connection = _connectionHelper.FenbetoConnection;
                var newFilesIds = new List<long>();
                var originalFiles = new IndexSourceFileCollection();
                try
                {
                    var filesToMove = string.Empty;
                    var existingFiles = GetFiles(indexId, applicationId, applicationCode);
                    // Every new file gets the version after the highest existing one, e.g.
                    // existing versions 1, 1 and 2 give 3. An index with no files starts at 1.
                    var nextVersion = 1;
                    if (existingFiles.Count > 0)
                        nextVersion = existingFiles.Where(f => f.Version.HasValue).Select(f => f.Version.Value).Max()
                                      + 1;

                    // Existing files are read before the transaction opens. Their ids become a
                    // comma list such as "5,6,7", and their details form the original side of the
                    // version log.
                    foreach (var existingFile in existingFiles)
                    {
                        var existingIndexFile = Get(new IndexFileEntity(), existingFile.Id, applicationId,
                            applicationCode);
                        filesToMove += (string.IsNullOrEmpty(filesToMove)
                            ? string.Empty
                            : ",") + existingFile.Id;
                        originalFiles.Add(existingIndexFile.ChildPath, existingIndexFile.AliasFile,
                            existingIndexFile.FileSize, existingIndexFile.UserName,
                            existingIndexFile.SourceId, existingIndexFile.Version, false);
                    }

                    // ToList forces the lazy Select to run. Without it, no Version would be set on
                    // any source.
                    indexSourceFiles.Select(c => { ((IndexSourceFileEntity)c).Version = nextVersion; return c; }).ToList();
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // AddFiles returns null when every source already had a storage. In that case
                    // the NewId values it set on those sources are used instead.
                    newFilesIds = AddFiles(indexId, indexSourceFiles, applicationId, applicationCode, removeSource, user
                    ,
                    connection, null, null,
                    commonLogInformation) ?? indexSourceFiles.Select(x => x.NewId).ToList();

                    // Ids 10 and 11 build "10,11,", and the TrimEnd below turns that into "10,11".
                    var sbNewFileIds = newFilesIds.Select(s => s).Aggregate(new StringBuilder(), (sb, n) => sb.Append(n).Append(","));
                    // With no existing files there is nothing to move, so the new files are only
                    // added.
                    if (existingFiles.Count > 0)
                    {
                        _dataAccess.NewFileVersion(filesToMove, sbNewFileIds.ToString().TrimEnd(','),
                            indexId, updateIdxImgIdOnly, applicationCode, user.Id, originalFiles, indexSourceFiles,
                            connection, logType, user.AssumedUserId, commonLogInformation);
                    }

                    connection.CommitTransaction();
                }
                catch (FenbetoCustomException.FenbetoCustomException ex)
                {
                    // Only FenbetoCustomException rolls back here. The outer catch wraps it once
                    // more, still as NotSpecified with the same message.
                    connection.RollbackTransaction();
                    throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
                }
                finally
                {
                    connection.Close();
                }

                return newFilesIds;
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Adds the new file version.
        /// </summary>
        /// <param name="indexSourceFiles">The source files.</param>
        /// <param name="moveIdxImgIds">The move index image ids.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="updateIdxImgIdOnly">if set to <c>true</c> [update index image identifier only].</param>
        /// <param name="removeSource">if set to <c>true</c> [remove source].</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <returns>new file identifiers</returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public List<long> NewFileVersion(IndexSourceFileCollection indexSourceFiles, string moveIdxImgIds,
            long indexId, bool updateIdxImgIdOnly, bool removeSource, int applicationId, string applicationCode,
            UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            try
            {
                var connection = _connectionHelper.FenbetoConnection;
                var newFilesIds = new List<long>();
                var originalFiles = new IndexSourceFileCollection();
                try
                {
                    // moveIdxImgIds is a comma list of file ids. Each entry is parsed with
                    // ExtendsHelper.ToLong, and its current details form the original side of the
                    // log.
                    foreach (var idxImgId in moveIdxImgIds.Split(','))
                    {
                        var file = Get(new IndexFileEntity(), Helper.ExtendsHelper.ToLong(idxImgId), applicationId,
                            applicationCode);
                        originalFiles.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName,
                            file.SourceId, file.Version, false);
                    }

                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    newFilesIds = AddFiles(indexId, indexSourceFiles, applicationId, applicationCode,
                        removeSource, user, connection, null,
                        null, commonLogInformation) ?? indexSourceFiles.Select(x => x.NewId).ToList();

                    var sbNewFileIds = newFilesIds.Select(s => s).Aggregate(new StringBuilder(), (sb, n) => sb.Append(n).Append(","));

                    // Unlike the overload above, the move always runs, whether or not
                    // moveIdxImgIds named any file.
                    _dataAccess.NewFileVersion(moveIdxImgIds, sbNewFileIds.ToString().TrimEnd(','), indexId,
                        updateIdxImgIdOnly, applicationCode, user.Id, originalFiles, indexSourceFiles,
                        connection, logType, user.AssumedUserId, commonLogInformation);

                    connection.CommitTransaction();
                }
                catch (FenbetoCustomException.FenbetoCustomException ex)
                {
                    connection.RollbackTransaction();
                    throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
                }
                finally
                {
                    connection.Close();
                }

                return newFilesIds;
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Adds the new file version.
        /// </summary>
        /// <param name="moveIdxImgIds">The move index image ids.</param>
        /// <param name="newIdxImgIds">The new index image ids.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="updateIdxImgIdOnly">if set to <c>true</c> [update index image identifier only].</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="currentUserId">The current user identifier.</param>
        /// <param name="assumeUserId">The assume user identifier.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public void NewFileVersion(string moveIdxImgIds, string newIdxImgIds, long indexId, bool updateIdxImgIdOnly,
            string applicationCode, int currentUserId, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            try
            {
                _dataAccess.NewFileVersion(moveIdxImgIds, newIdxImgIds, indexId, updateIdxImgIdOnly, applicationCode,
                    currentUserId, null, null, null, LogTypes.AddNewFileVersion, assumeUserId, commonLogInformation);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Rollbacks the file version.
        /// </summary>
        /// <param name="moveIdxImgIds">The move index image ids.</param>
        /// <param name="newIdxImgIds">The new index image ids.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="version">The version.</param>
        /// <param name="versionToLog">The version to log.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="referer">The referer.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public void RollbackFileVersion(string moveIdxImgIds, string newIdxImgIds, long indexId, int version,
            int versionToLog, int applicationId, string applicationCode, string referer,
            UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // No transaction is opened here. Each restored row is copied and updated on its own,
            // and the log entry is written last.
            try
            {
                var originalFiles = new IndexSourceFileCollection();
                var restoredFiles = new IndexSourceFileCollection();
                foreach (var idxImgId in moveIdxImgIds.Split(','))
                {
                    var file = Get(new IndexFileEntity(), Helper.ExtendsHelper.ToLong(idxImgId), applicationId, applicationCode);
                    originalFiles.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName, file.SourceId, file.Version, false);
                }

                var storage = new StorageDetailsEntity();
                storage = _storageBiz.GetLastStorageByApplication(storage, applicationId);
                if (storage == null)
                {
                    throw new FenbetoCustomException.FenbetoCustomException("StorageNotConfigured", string.Format(CultureInfo.CurrentCulture, "Storage for application {0} has not been configured", applicationCode));
                }
                var tripleDES = new TripleDESText(string.IsNullOrEmpty(ConfigurationManager.AppSettings["CriptografyKey"]) ? string.Empty : ConfigurationManager.AppSettings["CriptografyKey"]);

                // Each returned row is a version file to restore. Its stored path is the storage
                // parent plus the decrypted child path.
                foreach (DataRow restoredFile in _dataAccess.RollbackFileVersion(moveIdxImgIds, newIdxImgIds, indexId, version, applicationCode).Rows)
                {
                    var path = System.IO.Path.Combine(restoredFile["STR_PARENTPATH"].ToString(), tripleDES.Decrypt(restoredFile["IDXIMG_CHILDPATH"].ToString()));
                    // Rows whose file is missing on disk are skipped, and they are left out of the
                    // log.
                    if (!File.Exists(path))
                        continue;

                    // The file is copied into the application's current storage with removeSource
                    // false, so the version copy stays where it is. The returned name is what gets
                    // encrypted into the new child path.
                    var fileId = _storageBiz.AddFile(
                        storage,
                        path,
                        restoredFile["IDXIMG_FILESIZE"].ToString().ToLong(),
                        false);

                    var encryptedName = tripleDES.Encrypt(fileId);

                    long pagesNumber = 0;
                    // The page count is read from the new copy only when encryption produced a
                    // name. Otherwise 0 is stored.
                    if (!string.IsNullOrEmpty(encryptedName))
                    {
                        var fileNewPath = System.IO.Path.Combine(storage.ParentPath, fileId);
                        pagesNumber = GetFilesDetails(fileNewPath).PageQuantity;
                    }

                    // Points the row at the new storage and the new encrypted child path.
                    _dataAccess.IndexFileUpdate(restoredFile["IDXIMG_ID"].ToString().ToLong(),
                        storage.Id, encryptedName, pagesNumber, applicationCode, null,
                        commonLogInformation);

                    // The log records the child path as read from the row and the caller's log-on
                    // name.
                    restoredFiles.Add(restoredFile["IDXIMG_CHILDPATH"].ToString(),
                        restoredFile["IDXIMG_ALIASFILE"].ToString(), restoredFile["IDXIMG_FILESIZE"].ToString().ToLong(),
                        user.LogOn, restoredFile["IDXSRC_ID"].ToString().ToInt(), version, false);
                }

                var xmlLog = _indexLogXmlHelper.GenerateVersionRollbackControlXml(originalFiles, restoredFiles,
                    versionToLog);
                _indexLogBiz.Insert(indexId, LogTypes.RollbackFileVersion, user.Id, referer, xmlLog, applicationCode,
                    user, commonLogInformation);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Discards the file version.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="version">The version.</param>
        /// <param name="xmlLogAdditional">The XML log additional.</param>
        /// <param name="indexId">The index identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="referer">The referer.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common log information.</param>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public void DiscardFileVersion(long fileId, string fileName, int version, XElement xmlLogAdditional,
            long indexId,
            int applicationId, string applicationCode, string referer,
            UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            try
            {
                // user must be non-null, and every exception becomes NotSpecified.
                _dataAccess.DiscardFileVersion(fileId, fileName, version, xmlLogAdditional, indexId, applicationId,
                    applicationCode,
                    referer, user.Id, user.AssumedUserId, commonLogInformation);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Gets the file related file version.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public DataTable GetFileRelatedFileVersion(long fileId, string applicationCode)
        {
            DataTable dtResult = null;
            try
            {
                dtResult = _dataAccess.GetFileRelatedFileVersion(fileId, applicationCode);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            return dtResult;
        }

        /// <summary>
        /// Gets the index file count.
        /// </summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        /// <exception cref="FenbetoCustomException.FenbetoCustomException">NotSpecified;</exception>
        public long GetIndexFileCount(long indexId, string applicationCode)
        {
            long fileCount = 0;
            try
            {
                fileCount = _dataAccess.GetIndexFileCount(indexId, applicationCode);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            return fileCount;
        }

        /// <summary>
        /// Caso o hash de outros arquivos seja igual ao do arquivo de referência, 
        /// remoção física não será permitida para evitar a remoção de arquivos que estão na lixeira e que poderão ser recuperados.
        /// Retornar false indica que a remoção física não será permitida.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public bool VerifyRemovePhysicalPermited(long fileId, string applicationCode)
        {
            // True only when the data access reports no other file with the same hash.
            return _dataAccess.GetHasFileHashCodeDuplicated(fileId, applicationCode) == 0;
        }

        /// <summary>
        /// Extensions match with or without the dot, but case-sensitively, which is why
        /// GetFilesDetails lowercases first. Any other extension counts as one page.
        /// </summary>
        public long GetFilePageQuantity(string filePath, string extension)
        {
            int pageCount = 1;
            switch (extension)
            {
                case ".pdf": //PDF files
                case "pdf":
                    pageCount = _pdfSharpDocument.GetPagesNumber(filePath);
                    break;
                case ".tif":
                case ".tiff": //TIFF files
                case "tif":
                case "tiff":
                    using (var stream = _fileStorageBiz.GetStream(filePath))
                    {
                        // The stream is rewound before System.Drawing reads it. Each frame in the
                        // page dimension counts as a page.
                        stream.Position = 0;
                        using (var img = System.Drawing.Image.FromStream(stream))
                        {
                            pageCount = img.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
                        }
                    }
                    break;
            }
            return pageCount;
        }
        #region Binds

        /// <summary>
        /// Binds the entity.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private IndexFileEntity BindEntity(DataTable data)
        {
            // Only the first row is read. An empty table gives a default entity, which callers
            // detect by its IndexId.
            return data.Rows.Count == 0
                ? new IndexFileEntity()
                : new IndexFileEntity(
                    data.Rows[0]["IDXIMG_ID"].ToString().ToInt(), data.Rows[0]["IND_ID"].ToString().ToInt(),
                    data.Rows[0]["STR_ID"].ToString().ToInt(), data.Rows[0]["IDXIMG_CHILDPATH"].ToString(),
                    data.Rows[0]["IDXIMG_ALIASFILE"].ToString(), data.Rows[0]["IDXIMG_FILESIZE"].ToString().ToLong(),
                    data.Rows[0]["USER_NAME"].ToString(), data.Rows[0]["IDXIMG_VERSION"].ToString().ToInt(),
                    data.Rows[0]["IDXIMG_ORDER"].ToString().ToInt(),
                    data.Rows[0]["IDXIMG_DELETED"].ToString().ToBoolean(), data.Rows[0]["IDXSRC_ID"].ToString().ToInt());
        }

        /// <summary>
        /// Binds the details entity.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private IndexFileDetailsEntity BindDetailsEntity(DataTable data)
        {
            return data.Rows.Count == 0
                ? new IndexFileDetailsEntity()
                : new IndexFileDetailsEntity(data.Rows[0]["IDXIMG_ID"].ToString().ToInt(),
                    data.Rows[0]["IND_ID"].ToString().ToInt(),
                    data.Rows[0]["STR_ID"].ToString().ToInt(), data.Rows[0]["IDXIMG_CHILDPATH"].ToString(),
                    data.Rows[0]["IDXIMG_ALIASFILE"].ToString(), data.Rows[0]["IDXIMG_FILESIZE"].ToString().ToLong(),
                    data.Rows[0]["USER_NAME"].ToString(), data.Rows[0]["IDXIMG_VERSION"].ToString().ToInt(),
                    data.Rows[0]["IDXIMG_ORDER"].ToString().ToInt(),
                    data.Rows[0]["IDXIMG_DELETED"].ToString().ToBoolean(), data.Rows[0]["IDXSRC_ID"].ToString().ToInt(),
                    data.Rows[0]["IDXSRC_ALIAS"].ToString(), data.Rows[0]["IDXIMG_INSERTDATE"].ToString().ToDateTime(),
                    data.Rows[0]["IDXIMG_UPDATEDATE"].ToString().ToDateTime(),
                    data.Rows[0]["IDXIMG_PAGEQUANTITY"].ToString().ToInt(),
                    data.Rows[0]["INDDATA_BARCODE"].ToString());
        }

        /// <summary>
        /// Bind the collection.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public IndexFileCollection BindCollection(DataTable data, ResultType type)
        {
            var collection = new IndexFileCollection();
            if (data.Rows.Count == 0) return collection;

            // Any ResultType other than One or Details returns an empty collection. Both shapes
            // need the IDXIMG_HASH256 and IDXIMG_SIGNED columns, since DataRow throws on an
            // unknown column name.
            if (type == ResultType.One)
            {
                foreach (DataRow row in data.Rows)
                {
                    collection.Add(row["IDXIMG_ID"].ToString().ToInt(), row["IND_ID"].ToString().ToInt(),
                        row["STR_ID"].ToString().ToInt(), row["IDXIMG_CHILDPATH"].ToString(),
                        row["IDXIMG_ALIASFILE"].ToString(), row["IDXIMG_FILESIZE"].ToString().ToLong(),
                        row["USER_NAME"].ToString(), row["IDXIMG_VERSION"].ToString().ToInt(),
                        row["IDXIMG_ORDER"].ToString().ToInt(),
                        row["IDXIMG_DELETED"].ToString().ToBoolean(), row["IDXSRC_ID"].ToString().ToInt(), row["IDXIMG_HASH256"]?.ToString(), row["IDXIMG_SIGNED"].ToString().ToBoolean());
                }
            }
            else if (type == ResultType.Details)
            {
                foreach (DataRow row in data.Rows)
                {
                    collection.Add(row["IDXIMG_ID"].ToString().ToInt(), row["IND_ID"].ToString().ToInt(),
                        row["STR_ID"].ToString().ToInt(), row["IDXIMG_CHILDPATH"].ToString(),
                        row["IDXIMG_ALIASFILE"].ToString(), row["IDXIMG_FILESIZE"].ToString().ToLong(),
                        row["USER_NAME"].ToString(), row["IDXIMG_VERSION"].ToString().ToInt(),
                        row["IDXIMG_ORDER"].ToString().ToInt(),
                        row["IDXIMG_DELETED"].ToString().ToBoolean(), row["IDXSRC_ID"].ToString().ToInt(),
                        row["IDXSRC_ALIAS"].ToString(), row["IDXIMG_INSERTDATE"].ToString().ToDateTime(),
                        row["IDXIMG_UPDATEDATE"].ToString().ToDateTime(), row["IDXIMG_PAGEQUANTITY"].ToString().ToInt(),
                        row["INDDATA_BARCODE"].ToString(), row["IDXIMG_HASH256"]?.ToString(), row["IDXIMG_SIGNED"].ToString().ToBoolean());
                }
            }

            return collection;
        }
        #endregion

        private string GetFooterTextData(long lastIndexId, int applicationId, string applicationCode,
            string footerTextTemplate, int userId, IIndexBiz indexBiz, IMyDocumentsBiz myDocumentsBiz)
        {
            // Without a template, or with application id 0, the template is returned unchanged,
            // placeholders included.
            if (string.IsNullOrEmpty(footerTextTemplate) || applicationId == 0)
                return footerTextTemplate;
            try
            {
                // A placeholder is a brace, a letter, at least one more word character, and a
                // closing brace. "{Name}" matches, while "{A}" and "{1x}" do not.
                var pattern = @"({)([A-Za-z])\w+(})";
                var footerTemplateMatches = Regex.Matches(footerTextTemplate, pattern);
                if (footerTemplateMatches.Count <= 0)
                    return footerTextTemplate;

                var index = new DataTable();
                // The application type picks the data source: field data for the default type,
                // myDocumentsBiz for any other type.
                var appBiz = _applicationBiz.Get(new ApplicationEntity(), applicationId, userId, null);
                if (appBiz.ApplicationTypeId == (int)ApplicationType.Default)
                {
                    index = indexBiz.GetFieldData(index, lastIndexId, applicationId, applicationCode, userId);
                }
                else
                {
                    index = myDocumentsBiz.GetIndexInfo(lastIndexId, userId, applicationCode);
                }

                if (index.Rows.Count <= 0)
                {
                    // When the index has no row, every placeholder is removed.
                    return Regex.Replace(footerTextTemplate, pattern, "");
                }

                foreach (var key in footerTemplateMatches)
                {
                    // Strips the braces: for "{Name}", IndexOf gives 0 and 5, so Substring(1, 4)
                    // is "Name".
                    var column = key.ToString().Substring(key.ToString().IndexOf('{') + 1,
                        key.ToString().IndexOf('}') - key.ToString().IndexOf('{') - 1);
                    var footerText = string.Empty;

                    if (appBiz.ApplicationTypeId == (int)ApplicationType.Default)
                    {
                        // For the default type, a PICK_LIST_DISP column for the field takes
                        // precedence over the plain column.
                        if (index.Columns.Cast<DataColumn>().ToList().Select(x => x.ColumnName).ToList()
                            .Any(x => x.Equals("PICK_LIST_DISP" + column)))
                        {
                            footerText = index.Rows[0]["PICK_LIST_DISP" + column].ToString();
                            footerTextTemplate = footerTextTemplate.Replace(key.ToString(), footerText);
                            continue;
                        }
                    }

                    if (index.Columns.Cast<DataColumn>().ToList().Select(x => x.ColumnName).ToList()
                        .Any(x => x.Equals(column)))
                    {
                        footerText = index.Rows[0][column].ToString();
                    }
                    else
                    {
                        footerText = "";
                    }

                    // Replace swaps every occurrence, so a repeated placeholder is filled on its
                    // first match. A placeholder with no matching column becomes empty.
                    footerTextTemplate = footerTextTemplate.Replace(key.ToString(), footerText);
                }

                return footerTextTemplate;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Retorna hash do arquivo e número de páginas
        /// </summary>
        /// <param name="filePath">
        /// </param>
        private (string Hash256, long PageQuantity) GetFilesDetails(string filePath)
        {
            // Lowercased so ".PDF" and ".pdf" count alike. A path without an extension gives one
            // page.
            var extension = Path.GetExtension(filePath).ToLower();
            var pageQuantity = GetFilePageQuantity(filePath, extension);

            return (_fileStorageBiz.GetFileHash(filePath), pageQuantity);
        }
    }
}
