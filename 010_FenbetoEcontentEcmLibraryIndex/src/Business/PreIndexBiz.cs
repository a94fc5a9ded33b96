using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;

using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    /// <summary>
    /// Cover handling for pre-indexing: reading covers, adding a cover with its file, updating
    /// covers, and deleting an index together with its cover and files.
    /// </summary>
    public class PreIndexBiz : IPreIndexBiz
    {
        private readonly IPreIndexDataAccess _dataAccess;
        private readonly IConnectionHelper _connectionHelper;
        private readonly IIndexFileBiz _indexFileBiz;
        private readonly IIndexLogBiz _indexLogBiz;
        private readonly IIndexBiz _indexBiz;
        private readonly IIndexLogXmlHelper _indexLogXmlHelper;

        public PreIndexBiz(
            IPreIndexDataAccess dataAccess,
            IConnectionHelper connectionHelper,
            IIndexFileBiz indexFileBiz,
            IIndexLogBiz indexLogBiz,
            IIndexBiz indexBiz,
            IIndexLogXmlHelper indexLogXmlHelper)
        {
            _dataAccess = dataAccess;
            _connectionHelper = connectionHelper;
            _indexFileBiz = indexFileBiz;
            _indexLogBiz = indexLogBiz;
            _indexBiz = indexBiz;
            _indexLogXmlHelper = indexLogXmlHelper;   
        }
        
        /// <summary>
        /// Get applied cover to index
        /// </summary>
        /// <param name="result">Object return</param>
        /// <param name="coverId">Cover Id</param>
        /// <param name="idxImgId">Index Image Id</param>
        /// <param name="indId">Index Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <returns>Object</returns>
        public TResult Get<TResult>(TResult result, long? coverId, long? idxImgId, long? indId, string applicationCode)
        {
            object obj;

            // Only a TResult whose simple name is DataTable is served. Any other type throws
            // ReturnTypeNotSupported, which the catch below rewraps as NotSpecified. The incoming
            // result value is never read; it only fixes TResult, so callers may pass null.
            try
            {
                //DataTable
                if (typeof(TResult).Name == "DataTable")
                    obj = _dataAccess.Get(coverId, idxImgId, indId, applicationCode);
                else
                    throw new FenbetoCustomException("ReturnTypeNotSupported", string.Format("Return type '{0}' is not supported.", typeof(TResult).ToString()));
            }
            catch (FenbetoCustomException e)
            {
                // Only FenbetoCustomException is rewrapped, always under NotSpecified with the
                // message followed by coverId. Other exceptions reach the caller unchanged.
                throw new FenbetoCustomException("NotSpecified", e.Message + coverId);
            }

            result = (TResult) obj;

            return result;
        }

        /// <summary>
        /// Add cover file
        /// </summary>
        /// <param name="indexId">Index Id</param>
        /// <param name="sourceFilePath">Source File Path</param>
        /// <param name="aliasFile">Alias File</param>
        /// <param name="fileSize">File Size</param>
        /// <param name="sourceId">Source Id</param>
        /// <param name="version">Version</param>
        /// <param name="userName">User Name</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="logType">Log Type</param>
        /// <param name="position">Position</param>
        /// <param name="coverXml">Cover XML</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        /// <returns>long</returns>
        public long AddFileCover(long indexId, string sourceFilePath, string aliasFile, long fileSize, int sourceId, int? version, string userName, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, string position, XElement coverXml, CommonLogInformation commonLogInformation)
        {
            try
            {
                IFenbetoConnection connection = _connectionHelper.FenbetoConnection;

                try
                {
                    // The new file row, the cover XML and the log entry all use this one
                    // connection inside a ReadCommitted transaction, so they are committed
                    // together or all rolled back.
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // The id of the newly added file is needed both to attach the cover XML and as
                    // the return value.
                    long idxImgId = _indexFileBiz.AddFile(indexId, sourceFilePath, true, aliasFile, fileSize, userName,
                        sourceId, applicationId, applicationCode, user, logType, connection, position, commonLogInformation);

                    // Add cover XML
                    _dataAccess.AddFileCover(indexId, idxImgId, applicationId, applicationCode, user, logType, coverXml, connection);

                    //Create XML to Log
                    var fileNameXml = _indexLogXmlHelper.GenerateCoverFileXml(System.IO.Path.GetFileName(sourceFilePath));
                    // This is always logged as IncludeFilePreIndex, whatever logType says. user
                    // and commonLogInformation must not be null because Id and Url are read here.
                    _indexLogBiz.Insert(indexId, LogTypes.IncludeFilePreIndex, user.Id, commonLogInformation.Url, fileNameXml, applicationCode, user, commonLogInformation, connection);                            

                    // The commit happens only after all three writes succeed; the file id is
                    // returned after that.
                    connection.CommitTransaction();
                    return idxImgId;
                }
                catch (Exception e)
                {
                    // Any failure, not only FenbetoCustomException, rolls back before rethrowing.
                    // The finally block closes the connection on both paths.
                    connection.RollbackTransaction();
                    throw e;
                }
                finally
                {
                    connection.Close();
                }
            }
            catch (FenbetoCustomException e)
            {
                // Here the whole exception text, not just its message, is put in front of the
                // index id.
                throw new FenbetoCustomException("NotSpecified", e + Convert.ToString(indexId));
            }
        }

        /// <summary>
        /// Add file cover
        /// </summary>
        /// <param name="indexId">Index Id</param>
        /// <param name="idxImgId">Index Image Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="logType">Log Type</param>
        /// <param name="coverXml">Cover XML</param>
        public void AddFileCover(long indexId, long idxImgId, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, XElement coverXml)
        {
            try
            {
                // Unlike the overload above, no connection or transaction is opened here, and null
                // is passed as the connection.
                _dataAccess.AddFileCover(indexId, idxImgId, applicationId, applicationCode, user, logType, coverXml, null);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e + Convert.ToString(indexId));
            }
        }

        /// <summary>
        /// File Cover Update
        /// </summary>
        /// <param name="coverId">Cover Id</param>
        /// <param name="imgIdxId">Image Index Id</param>
        /// <param name="isUsed">Is Used</param>
        /// <param name="reusable">Reusable</param>
        /// <param name="xml">XML</param>
        /// <param name="applicationCode">Application Code</param>
        public void FileCoverUpdate(long coverId, long imgIdxId, bool isUsed, bool reusable, XElement xml, string applicationCode)
        {
            try
            {
                _dataAccess.FileCoverUpdate(coverId, imgIdxId, isUsed, reusable, xml, applicationCode);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message + coverId);
            }
        }

        /// <summary>
        /// File Cover Update Use
        /// </summary>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="indexId">Index Id</param>
        public void FileCoverUpdateUse(string applicationCode, long indexId)
        {
            try
            {
                _dataAccess.FileCoverUpdateUse(applicationCode, indexId);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e + Convert.ToString(indexId));
            }
        }

        /// <summary>
        /// Physical Delete cover
        /// </summary>
        /// <param name="coverId">Cover Id</param>
        /// <param name="applicationCode">Application Code</param>
        public void PhysicalDelete(long coverId, string applicationCode)
        {
            try
            {
                _dataAccess.PhysicalDelete(coverId, applicationCode);
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e + Convert.ToString(coverId));
            }
        }

        /// <summary>
        /// Delete (physical and logical) index and its cover
        /// </summary>
        /// <param name="indexId">Index Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="permanent">Permanent</param>
        /// <param name="logType">Log Type</param>
        /// <param name="user">User </param>
        /// <param name="commonLogInformation">Common Log Information</param>
        public void Delete(long indexId, string applicationCode, int applicationId, bool permanent, LogTypes logType, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            long[] indImid = new long[1];

            // The steps run in this order: physical cover delete, logical index delete, then file
            // delete. They share no connection or transaction here.
            try
            {
                 DataTable data = null;
                 // The null DataTable only selects the DataTable result type; the lookup is by
                 // index id alone.
                 data = Get(data, null, null, indexId, applicationCode);

                // This plain Exception is not a FenbetoCustomException, so the catch below lets it
                // reach the caller unwrapped.
                if (data.Rows.Count == 0)
                    throw new Exception("IndexWithoutCover", new Exception("O documento não tem nenhuma capa associada."));

                // Only the first cover row is used; any further cover rows for the index are left
                // untouched.
                long cvrid = data.Rows[0]["CVR_ID"].ToString().ToLong();

                //physically excludes cover
                indImid[0] = _dataAccess.Delete(cvrid, applicationCode);

                //logically excludes document
                _indexBiz.Delete(indexId, applicationId, applicationCode, user, permanent, logType, commonLogInformation);

                //delete the files of the document
                long[] idLogicalDeleteFile = _indexFileBiz.GetByIndex<IndexFileCollection>(new IndexFileCollection(), indexId, applicationId, applicationCode)
                    .Select(x => x.Id).ToArray();

                // An index without files skips the delete call instead of passing an empty array.
                if (idLogicalDeleteFile.Length > 0)
                {
                    _indexFileBiz.Delete(idLogicalDeleteFile, applicationId, applicationCode, false, null, user, commonLogInformation);
                }
            }
            catch (FenbetoCustomException e)
            {
                // Only FenbetoCustomException is rewrapped here; exceptions thrown by the steps
                // above of any other type reach the caller unchanged.
                throw new FenbetoCustomException("NotSpecified", e + " - IndexId: " + indexId);
            }
        }
    }
}
