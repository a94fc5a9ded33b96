using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Text;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    /// <summary>
    /// The index class.
    /// </summary>
    public class IndexBiz : IIndexBiz
    {
        /// <summary>
        /// All collaborators arrive through the constructor and are never reassigned. None is
        /// checked for null, so a missing dependency fails only when a method first uses it.
        /// </summary>
        private readonly IIndexDataAccess _dataAccess;
        private readonly IApplicationBiz _applicationBiz;
        private readonly IIndexFileBiz _indexFileBiz;
        private readonly IIndexLogXmlHelper _indexLogXmlHelper;
        private readonly IIndexLogDataAccess _indexLogDataAccess;
        private readonly IStorageBiz _storageBiz;
        private readonly IConnectionHelper _connectionHelper;
        private readonly IIndexFileDataAccess _indexFileDataAccess;
        private readonly IIndexLogBiz _indexLogBiz;
        private readonly IMyDocumentsDeleteBiz _myDocumentsBiz;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">
        /// The data access.
        /// </param>
        /// <param name="applicationBiz">
        /// The application biz.
        /// </param>
        /// <param name="indexFileBiz">
        /// The index file biz.
        /// </param>
        /// <param name="indexLogXmlHelper">
        /// The index log xml helper.
        /// </param>
        /// <param name="indexLogDataAccess">
        /// The index log data access.
        /// </param>
        /// <param name="storageBiz">
        /// The storage Biz.
        /// </param>
        /// <param name="connectionHelper">The connectionHelper</param>
        /// <param name="indexFileDataAccess">The IndexFileDataAccess.</param>
        /// <param name="indexLogBiz">The IndexLogBiz.</param>
        /// <param name="myDocumentsBiz">The IMyDocumentsDeleteBiz.</param>
        public IndexBiz(IIndexDataAccess dataAccess, IApplicationBiz applicationBiz, IIndexFileBiz indexFileBiz, IIndexLogXmlHelper indexLogXmlHelper, IIndexLogDataAccess indexLogDataAccess, IStorageBiz storageBiz, IConnectionHelper connectionHelper, IIndexFileDataAccess indexFileDataAccess, IIndexLogBiz indexLogBiz, IMyDocumentsDeleteBiz myDocumentsBiz)
        {
            _dataAccess = dataAccess;
            _applicationBiz = applicationBiz;
            _indexFileBiz = indexFileBiz;
            _indexLogXmlHelper = indexLogXmlHelper;
            _indexLogDataAccess = indexLogDataAccess;
            _storageBiz = storageBiz;
            _connectionHelper = connectionHelper;
            _indexFileDataAccess = indexFileDataAccess;
            _indexLogBiz = indexLogBiz;
            _myDocumentsBiz = myDocumentsBiz;
        }

        #region DoAdHocUser

            /// <summary>
        /// The do ad hoc user.
        /// </summary>
        /// <param name="indexId">
        /// The index id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="userTo">
        /// The user to.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="logType">
        /// The log type.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void DoAdHocUser(long indexId, string applicationCode, UserEntity userTo, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            // A user id of 0 counts the same as no user, and the call returns without blocking or
            // logging anything.
            if (currentUser == null || currentUser.Id == 0)
            {
                return;
            }

            // userTo must not be null, because its Name goes into the log XML before the data
            // access is reached.
            _dataAccess.BlockDocument(indexId, applicationCode, userTo, currentUser, logType, _indexLogXmlHelper.GenerateServiceWatcherAdHocXml(userTo.Name), commonLogInformation);
        }
        #endregion
        #region Get (all indexes, by Id, by FieldData, by filter and others)

        /// <summary>
        /// The get.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="doctypeId">
        /// The document type id.
        /// </param>
        /// <param name="queueId">
        /// The queue id.
        /// </param>
        /// <param name="situationId">
        /// The situation id.
        /// </param>
        /// <param name="pendencyId">
        /// The pendency id.
        /// </param>
        /// <param name="rowcount">
        /// The row count.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <returns>
        /// The System.Data.DataTable.
        /// </returns>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        public DataTable Get(long? id, long? doctypeId, long? queueId, long? situationId, long? pendencyId, long? rowcount, int applicationId, string applicationCode, UserLoggedEntity currentUser)
        {
            // A null user yields null rather than an empty table, so callers must check the result
            // before using it.
            if (currentUser == null)
            {
                return null;
            }

            try
            {
                return _dataAccess.Get(id, doctypeId, queueId, situationId, pendencyId, rowcount, applicationCode);
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped; any other exception passes through
                // unchanged. The application id is appended with no separator, so a message
                // "Timeout" with application 12 becomes "Timeout12".
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// The get.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <typeparam name="TResult">
        /// The TResult.
        /// </typeparam>
        /// <returns>
        /// The TResult.
        /// </returns>
        public TResult Get<TResult>(TResult result, long id, string applicationCode, UserLoggedEntity currentUser)
        {
            // The id travels as a string filter entry named "indexId".
            var filter = new Filter(false);
            filter.Add("indexId", id.ToString());
            // indexType is passed as null, so TResult must be IndexSystemEntity or IndexDataEntity
            // here. The IndexCollection and DataTable branches of the private Get read
            // indexType.Value.
            return Get(result, filter, applicationCode, currentUser, null);
        }

        /// <summary>
        /// The get.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="count">
        /// The count.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="indexType">
        /// The index type.
        /// </param>
        /// <typeparam name="TResult">
        /// The TResult.
        /// </typeparam>
        /// <returns>
        /// The TResult.
        /// </returns>
        public TResult Get<TResult>(TResult result, out int? count, string applicationCode, UserLoggedEntity currentUser, ResultIndexType indexType)
        {
            // count is set before the user check so the out parameter holds 0 on every return
            // path.
            count = 0;

            if (currentUser == null)
            {
                return result;
            }

            object mResult;
            try
            {
                // The match is on the simple type name, not the full type, so any type called
                // IndexCollection or DataTable takes these branches.
                switch (typeof(TResult).Name)
                {
                    case "IndexCollection":
                        // A null filter asks the data access for the unfiltered set.
                        mResult = BindCollection(_dataAccess.Get((Filter)null, applicationCode, indexType, out count), indexType);
                        break;
                    case "DataTable":
                        mResult = _dataAccess.Get((Filter)null, applicationCode, indexType, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                // Here the whole exception text, stack trace included, becomes the new message.
                // The other overloads keep only ex.Message.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            // The cast sits outside the try, so a failure here is not rewrapped. It matches
            // because mResult was built for the same TResult name.
            result = (TResult)mResult;
            return result;
        }

        /// <summary>
        /// The get document full text search.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="selectedAppCode">
        /// The selected app code.
        /// </param>
        /// <param name="topRank">
        /// The top Rank.
        /// </param>
        /// <param name="appCodePool">
        /// The app Code Pool.
        /// </param>
        /// <param name="appIdPool">
        /// The app Id Pool.
        /// </param>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="assumeUserId">
        /// The assume User Id.
        /// </param>
        /// <param name="permissionName">The permissionName</param>
        /// <param name="commonLogInformation">The context</param>
        /// <returns>
        /// The System.Data.DataTable.
        /// </returns>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        public DataTable GetDocumentFullTextSearch(string key, string selectedAppCode, int topRank, string appCodePool, int? appIdPool, int userId, int? assumeUserId, string permissionName, CommonLogInformation commonLogInformation)
        {
            // The result table is built before the empty-key check, so even an empty search
            // returns the full column set. No search log is written in that case.
            var dataTableResult = this.GetDataTableFulltextResult();
            if (string.IsNullOrEmpty(key))
            {
                return dataTableResult;
            }

            try
            {
                // An empty selectedAppCode means every application the user may search under
                // permissionName. GetByFulltext receives null for that case.
                bool all = string.IsNullOrEmpty(selectedAppCode);
                // The pool is recognised by comparing codes while ignoring case. When the pool is
                // the selected code, the per-application loop is skipped entirely.
                bool isAppCodePool = string.Equals(selectedAppCode, appCodePool, StringComparison.InvariantCultureIgnoreCase);
                // Free-text mode is decided on the raw key, before quotes are stripped. "annual
                // report" in quotes is free text; annual report without them is not. A key made of
                // a single quote character also counts, because it both starts and ends with one.
                bool isFreeText = key.StartsWith("\"") && key.EndsWith("\"");
                string formatedFullText = this.FormatFulltextExpression(key, isFreeText);
                // The stopwatch covers only the searches. It is stopped before the log insert, so
                // the logged time excludes the logging itself.
                var stopWatch = Stopwatch.StartNew();
                List<int> inAppList = new List<int>();
                if (!isAppCodePool)
                {
                    foreach (var application in _applicationBiz.GetByFulltext(new ApplicationCollection(), all ? null : selectedAppCode, true, userId, permissionName))
                    {
                        // Each searched application id is recorded for the log whether or not it
                        // returned rows.
                        inAppList.Add(application.Id);
                        foreach (DataRow row in this.GetDocumentFullTextSearch(formatedFullText, application.Code, userId, application.Id, topRank, isFreeText).Rows)
                        {
                            // Rows are copied by value through ItemArray because a DataRow can
                            // belong to only one table. The copy is positional. Every search
                            // result must therefore list its columns in the same order as
                            // GetDataTableFulltextResult, with convertible types; otherwise Add
                            // throws or fills the wrong column.
                            dataTableResult.Rows.Add(row.ItemArray);
                        }
                    }
                }

                // The pool is searched when it has an id and the selection is either all
                // applications or the pool itself. Selecting any other single application leaves
                // the pool out.
                if (appIdPool.HasValue && (all || isAppCodePool))
                {
                    inAppList.Add(appIdPool.Value);
                    foreach (DataRow row in this.GetMyDocumentFullTextSearch(formatedFullText, appCodePool, userId, topRank, isFreeText).Rows)
                    {
                        dataTableResult.Rows.Add(row.ItemArray);
                    }
                }

                stopWatch.Stop();

                long totalMilliseconds = stopWatch.ElapsedMilliseconds;
                // inAppList is logged comma-joined. For example, applications 3 and 7 plus pool 12
                // give "3,7,12".
                this.InsertFullextSearchLog(key, (int)totalMilliseconds, (short)dataTableResult.Rows.Count, string.Join(",", inAppList), userId, assumeUserId,
                    commonLogInformation.IsSsl, commonLogInformation.MachineClient, commonLogInformation.IpClient, commonLogInformation.ServerName, commonLogInformation.IpServer);
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped, and only its message is kept. The
                // search log is not written when a search fails.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            return dataTableResult;
        }

        /// <summary>The format fulltext expression.</summary>
        /// <param name="key">The key.</param>
        /// <param name="isFreeText">The is Free Text.</param>
        /// <returns>The formatted key.</returns>
        private string FormatFulltextExpression(string key, bool isFreeText)
        {
            // Every double quote is removed first, so quotes typed inside the key never reach the
            // query. Free text is then wrapped in exactly one pair. For example, the key "net
            // "tax"" becomes "net tax".
            key = key.Replace("\"", "");
            if (isFreeText)
            {
                return $"\"{key}\"";
            }

            var formatedFullText = string.Empty;

            // The wildcard form applies only when the key both starts and ends with *. A key that
            // is just * qualifies and yields an empty expression.
            if (key.StartsWith("*") && key.EndsWith("*"))
            {
                // Parentheses are padded with spaces so they split out as tokens of their own even
                // when typed against a word. For example, "(fee" becomes "(" and "fee".
                key = key.Replace("(", " ( ").Replace(")", " ) ");

                // Worked example: the key *tax and (fee or cost)* becomes "*tax*" and ( "*fee*" or
                // "*cost*" ). Only the outer asterisks are trimmed, and empty tokens left by
                // repeated spaces are dropped.
                foreach (var word in key.Replace("\"", string.Empty).TrimStart('*').TrimEnd('*').Split(' ').Where(x => !string.IsNullOrEmpty(x)).Select(x => x).ToArray())
                {
                    // The operators and, or and not are matched ignoring case under the current
                    // culture and copied as typed, so AND stays AND. Every other token becomes a
                    // quoted term with a wildcard on both sides.
                    if (string.Equals(word, "and", StringComparison.CurrentCultureIgnoreCase) || string.Equals(word, "or", StringComparison.CurrentCultureIgnoreCase) || string.Equals(word, "not", StringComparison.CurrentCultureIgnoreCase) || string.Equals(word, "(", StringComparison.CurrentCultureIgnoreCase) || string.Equals(word, ")", StringComparison.CurrentCultureIgnoreCase))
                    {
                        formatedFullText = $"{formatedFullText} {word}";
                    }
                    else
                    {
                        formatedFullText = $"{formatedFullText} \"*{word}*\"";
                    }
                }

                // Each piece was appended with a leading space, so the single leading space of the
                // first piece is removed here.
                formatedFullText = formatedFullText.TrimStart(' ');
            }
            else
            {
                // Without wildcards, the key is searched as the exact phrase or as all of its
                // words with wildcards. For example, annual report gives "annual report" or
                // "*annual*" and "*report*". join is empty for the first word, so no and comes
                // before the first term.
                formatedFullText = $"\"{key}\" or {"\"*"}";
                string join = string.Empty;
                foreach (var word in key.Split(' ').Where(x => !string.IsNullOrEmpty(x)).Select(x => x).ToArray())
                {
                    formatedFullText = formatedFullText + join + word;
                    join = "*\" and \"*";
                }

                // Closes the last open wildcard term.
                formatedFullText += "*\"";
            }

            return formatedFullText;
        }

        /// <summary>The get document full text search.</summary>
        /// <param name="formatedFullText">The formatedFullText.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="topRank">The top Rank.</param>
        /// <param name="isFreeText">The Is Free Text</param>
        /// <returns>The System.Data.DataTable.</returns>
        private DataTable GetDocumentFullTextSearch(string formatedFullText, string applicationCode, int userId, int applicationId, int topRank, bool isFreeText)
        {
            // An empty application code yields an empty table with no columns, so copying its rows
            // adds nothing to the caller's result.
            if (string.IsNullOrEmpty(applicationCode))
            {
                return new DataTable();
            }

            // The false flag marks a regular application search. A null result from the data
            // access is replaced by an empty table.
            return _dataAccess.GetDocumentFullTextSearch(formatedFullText, applicationCode, userId, applicationId, topRank, false, isFreeText) ?? new DataTable();
        }

        /// <summary>The get document full text search.</summary>
        /// <param name="formatedFullText">The formatedFullText.</param>
        /// <param name="appCodeMyDoc">Application Code MyDoc.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="topRank">The top rank.</param>
        /// <param name="isFreeText">The Is Free Text.</param>
        /// <returns>The System.Data.DataTable.</returns>
        private DataTable GetMyDocumentFullTextSearch(string formatedFullText, string appCodeMyDoc, int userId, int topRank, bool isFreeText)
        {
            if (string.IsNullOrEmpty(appCodeMyDoc))
            {
                return new DataTable();
            }

            // Pool searches pass application id 0 and the flag true; the user id still goes with
            // them.
            return _dataAccess.GetDocumentFullTextSearch(formatedFullText, appCodeMyDoc, userId, 0, topRank, true, isFreeText) ?? new DataTable();
        }

        /// <summary>
        /// The get result data table.
        /// </summary>
        /// <returns>
        /// The DataTable.
        /// </returns>
        private DataTable GetDataTableFulltextResult()
        {
            // The column order and types here are the contract for the rows copied in
            // GetDocumentFullTextSearch. INSERTDATE is held as text, not as a date.
            return new DataTable()
            {
                Columns =
                                            {
                                                new DataColumn("RANK1", typeof(int)),
                                                new DataColumn("APP_ID", typeof(int)),
                                                new DataColumn("IND_ID", typeof(long)),
                                                new DataColumn("IDXIMG_ID", typeof(long)),
                                                new DataColumn("IDXIMG_ALIASFILE", typeof(string)),
                                                new DataColumn("FC_CONTENT", typeof(string)),
                                                new DataColumn("STR_PARENTPATH", typeof(string)),
                                                new DataColumn("IDXIMG_CHILDPATH", typeof(string)),
                                                new DataColumn("IDXIMG_ORDER", typeof(int)),
                                                new DataColumn("INSERTDATE", typeof(string)),
                                                new DataColumn("IND_DATA", typeof(string))
                                            }
            };
        }

        /// <summary>
        /// The get field data.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="fieldDataCollection">
        /// The field data collection.
        /// </param>
        /// <param name="indexId">
        /// The index id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="listIds">
        /// The list ids.
        /// </param>
        /// <param name="showDeleted">
        /// The show deleted.
        /// </param>
        /// <param name="sort">
        /// The sort.
        /// </param>
        /// <param name="sortDir">
        /// The sort dir.
        /// </param>
        /// <param name="filter">
        /// The filter.
        /// </param>
        /// <param name="codFlowExecuteUid">
        /// The cod Flow Execute Uid.
        /// </param>
        /// <param name="codFlowExecute">
        /// The cod Flow Execute.
        /// </param>
        /// <param name="codFlowExecuteTaskUid">
        /// The cod Flow Execute Task Uid.
        /// </param>
        /// <param name="codFlowExecuteTask">
        /// The cod Flow Execute Task.
        /// </param>
        /// <param name="count">
        /// The count.
        /// </param>
        /// <typeparam name="TResult">
        /// The TResult.
        /// </typeparam>
        /// <returns>
        /// The TResult.
        /// </returns>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        public TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, long? indexId, int applicationId, string applicationCode, UserLoggedEntity currentUser, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count)
        {
            count = 0;

            // Unlike the other overloads, a null user does not stop the call. The query runs with
            // a null user id.
            int? currentUserId = (currentUser != null ? currentUser.Id : (int?)null);

            try
            {
                object mResult;

                switch (typeof(TResult).Name)
                {
                    case "IndexDataCollection":
                        // Both branches run the same query; only the shape of the result differs.
                        mResult = BindFieldData(_dataAccess.GetFieldData(fieldDataCollection, indexId, applicationId, applicationCode, currentUserId, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count));
                        break;
                    case "DataTable":
                        mResult = _dataAccess.GetFieldData(fieldDataCollection, indexId, applicationId, applicationCode, currentUserId, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }

                result = (TResult)mResult;
                return result;
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped, with the application id appended to
                // its message without a separator.
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>The get field data.</summary>
        /// <param name="result">The result.</param>
        /// <param name="fieldDataCollection">The field data collection.</param>
        /// <param name="fieldCollection">The field collection.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="listIds">The list ids.</param>
        /// <param name="showDeleted">The show deleted.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="sortDir">The sort dir.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="codFlowExecuteUid">The cod Flow Execute Uid.</param>
        /// <param name="codFlowExecute">The cod Flow Execute.</param>
        /// <param name="codFlowExecuteTaskUid">The cod Flow Execute Task Uid.</param>
        /// <param name="codFlowExecuteTask">The cod Flow Execute Task.</param>
        /// <param name="count">The count.</param>
        /// <typeparam name="TResult">The TResult.</typeparam>
        /// <returns>The TResult.</returns>
        /// <exception cref="FenbetoCustomException"> </exception>
        public TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId, string applicationCode, int? userId, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count, bool allQueue, bool allDoc)
        {
            count = 0;

            try
            {
                object mResult;

                switch (typeof(TResult).Name)
                {
                    case "IndexDataCollection":
                        // This overload takes the user id directly and forwards allQueue and
                        // allDoc. A null userId is passed on unchanged.
                        mResult = BindFieldData(_dataAccess.GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, userId, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count, allQueue, allDoc));
                        break;
                    case "DataTable":
                        mResult = _dataAccess.GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, userId, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count, allQueue, allDoc);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }

                result = (TResult)mResult;
                return result;
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>The get field data.</summary>
        /// <param name="result">The result.</param>
        /// <param name="fieldDataCollection">The field data collection.</param>
        /// <param name="fieldCollection">The field collection.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="currentUser">The current user.</param>
        /// <param name="listIds">The list ids.</param>
        /// <param name="showDeleted">The show deleted.</param>
        /// <param name="sort">The sort.</param>
        /// <param name="sortDir">The sort dir.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="codFlowExecuteUid">The cod Flow Execute Uid.</param>
        /// <param name="codFlowExecute">The cod Flow Execute.</param>
        /// <param name="codFlowExecuteTaskUid">The cod Flow Execute Task Uid.</param>
        /// <param name="codFlowExecuteTask">The cod Flow Execute Task.</param>
        /// <param name="count">The count.</param>
        /// <typeparam name="TResult">The TResult.</typeparam>
        /// <returns>The TResult.</returns>
        /// <exception cref="FenbetoCustomException"> </exception>
        public TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId, string applicationCode, UserLoggedEntity currentUser, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count)
        {
            count = 0;

            // A null user returns the caller's own result object unchanged, with count left at 0.
            if (currentUser == null)
            {
                return result;
            }

            try
            {
                object mResult;

                switch (typeof(TResult).Name)
                {
                    case "IndexDataCollection":
                        mResult = BindFieldData(_dataAccess.GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, currentUser.Id, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count));
                        break;
                    case "DataTable":
                        mResult = _dataAccess.GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, currentUser.Id, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }

                result = (TResult)mResult;
                return result;
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// The get field data.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="fieldDataCollection">
        /// The field data collection.
        /// </param>
        /// <param name="fieldCollection">
        /// The field collection.
        /// </param>
        /// <param name="indexId">
        /// The index id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="codFlowExecuteUid">
        /// The cod Flow Execute Uid.
        /// </param>
        /// <param name="codFlowExecute">
        /// The cod Flow Execute.
        /// </param>
        /// <param name="codFlowExecuteTaskUid">
        /// The cod Flow Execute Task Uid.
        /// </param>
        /// <param name="codFlowExecuteTask">
        /// The cod Flow Execute Task.
        /// </param>
        /// <param name="listIds">
        /// The list ids.
        /// </param>
        /// <param name="showDeleted">
        /// The show deleted.
        /// </param>
        /// <param name="sort">
        /// The sort.
        /// </param>
        /// <param name="sortDir">
        /// The sort dir.
        /// </param>
        /// <param name="filter">
        /// The filter.
        /// </param>
        /// <param name="count">
        /// The count.
        /// </param>
        /// <typeparam name="TResult">
        /// The TResult.
        /// </typeparam>
        /// <returns>
        /// The TResult.
        /// </returns>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        public TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId, string applicationCode, int? userId, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, out int count)
        {
            count = 0;

            try
            {
                object mResult;

                switch (typeof(TResult).Name)
                {
                    case "IndexDataCollection":
                        // The flow codes come before listIds in this overload's signature, but
                        // they are forwarded in the data access order, after filter.
                        mResult = BindFieldData(_dataAccess.GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, userId, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count));
                        break;
                    case "DataTable":
                        mResult = _dataAccess.GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, userId, listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }

                result = (TResult)mResult;
                return result;
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// The get field data.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="indexId">
        /// The index id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <typeparam name="TResult">
        /// The TResult.
        /// </typeparam>
        /// <returns>
        /// The TResult.
        /// </returns>
        public TResult GetFieldData<TResult>(TResult result, long indexId, int applicationId, string applicationCode, UserLoggedEntity currentUser)
        {
            if (currentUser == null)
            {
                return result;
            }

            // Embed is taken from the logged user. It affects only the DataTable result of the
            // overload below.
            return this.GetFieldData(result, indexId, applicationId, applicationCode, currentUser.Id, currentUser.Embed);
        }

        /// <summary>The get field data.</summary>
        /// <param name="result">The result.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <param name="Embed">The Embed.</param>
        /// <typeparam name="TResult">The TResult.</typeparam>
        /// <returns>The TResult.</returns>
        /// <exception cref="FenbetoCustomException"> </exception>
        public TResult GetFieldData<TResult>(TResult result, long indexId, int applicationId, string applicationCode, int? currentUserId, bool? Embed = false)
        {
            try
            {
                object mResult;

                switch (typeof(TResult).Name)
                {
                    case "IndexDataCollection":
                        // The IndexDataCollection branch passes null for Embed and the
                        // IndexFieldDataCollection branch passes false, so only the DataTable
                        // result honours the Embed argument.
                        mResult = BindFieldData(_dataAccess.GetFieldData(indexId, applicationId, applicationCode, currentUserId, null, null));
                        break;
                    case "DataTable":
                        mResult = _dataAccess.GetFieldData(indexId, applicationId, applicationCode, currentUserId, null, Embed);
                        break;
                    case "IndexFieldDataCollection":
                        // Only the first row is bound, giving one flat set of field values for the
                        // index.
                        mResult = BindIndexFieldData(_dataAccess.GetFieldData(indexId, applicationId, applicationCode, currentUserId, null, false));
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }

                result = (TResult)mResult;
                return result;
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// The get field data for service.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="indexId">
        /// The index id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <typeparam name="TResult">
        /// The TResult.
        /// </typeparam>
        /// <returns>
        /// The TResult.
        /// </returns>
        public TResult GetFieldDataForService<TResult>(TResult result, long indexId, int applicationId, string applicationCode, UserLoggedEntity currentUser)
        {
            if (currentUser == null)
            {
                return result;
            }

            try
            {
                object mResult;

                switch (typeof(TResult).Name)
                {
                    case "IndexDataCollection":
                        // This is the same dispatch as GetFieldData but through the service query,
                        // which takes no Embed argument.
                        mResult = BindFieldData(_dataAccess.GetFieldDataForService(indexId, applicationId, applicationCode, currentUser.Id, null));
                        break;
                    case "DataTable":
                        mResult = _dataAccess.GetFieldDataForService(indexId, applicationId, applicationCode, currentUser.Id, null);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }

                result = (TResult)mResult;
                return result;
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        /// <summary>
        /// The get field data id.
        /// </summary>
        /// <param name="fieldDataCollection">
        /// The field data collection.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="topValue">
        /// The top value.
        /// </param>
        /// <returns>
        /// The List.
        /// </returns>
        public List<long> GetFieldDataId(IndexFieldDataCollection fieldDataCollection, int applicationId, string applicationCode, UserLoggedEntity currentUser, int topValue)
        {
            // A null user gets an empty list, not null.
            if (currentUser == null)
            {
                return new List<long>();
            }

            var result = new List<long>();
            try
            {
                // IND_ID is read as text and converted with ToLong. topValue is passed to the data
                // access as given.
                result = _dataAccess.GetFieldDataId(fieldDataCollection, applicationId, applicationCode, currentUser.Id, topValue).Rows.Cast<DataRow>().Select(x => x["IND_ID"].ToString().ToLong()).ToList();
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }

            return result;
        }

        #endregion
        #region Delete

        /// <summary>
        /// The delete.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="permanent">
        /// The permanent.
        /// </param>
        /// <param name="logType">
        /// The log type.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        public void Delete(long id, int applicationId, string applicationCode, UserLoggedEntity currentUser, bool permanent, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null)
            {
                return;
            }

            try
            {
                // When permanent is set, file records are removed through IndexFileBiz first. The
                // file list for the delete log is read only after that call.
                if (permanent)
                {
                    _indexFileBiz.DeleteByIndexId(id, applicationId, applicationCode, permanent, logType, currentUser, commonLogInformation);
                }

                var indexSourceFile = new IndexSourceFileCollection();
                var systemInput = new IndexSystemInputEntity();
                IndexFileCollection listFile = null;
                // listFile starts as null and receives the collection returned by GetByIndex.
                listFile = _indexFileBiz.GetByIndex(listFile, id, applicationId, applicationCode, ResultType.DataTable);
                foreach (var file in listFile)
                {
                    // Files are logged with the signed flag forced to false.
                    indexSourceFile.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName, file.SourceId, file.Version, false);
                }

                systemInput.SetSourceFileCollection(indexSourceFile);
                var xml = _indexLogXmlHelper.GenerateXml(null, systemInput);
                // Neither this call nor the file deletion above is given a connection here, so
                // this method does not bind them into one transaction.
                _dataAccess.Delete(id, applicationCode, permanent, currentUser, logType, xml, commonLogInformation);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        #endregion
        #region Restore

        /// <summary>
        /// The restore.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current User.
        /// </param>
        /// <param name="commonLogInformation">
        /// The log context.
        /// </param>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        public void Restore(long id, int applicationId, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null)
            {
                return;
            }

            try
            {
                _dataAccess.Restore(id, applicationId, applicationCode, currentUser, commonLogInformation);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        #endregion
        #region Join

        /// <summary>
        /// The join.
        /// </summary>
        /// <param name="indexIdMain">
        /// The index id main.
        /// </param>
        /// <param name="indexIdsToJoin">
        /// The index ids to join.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void Join(long indexIdMain, long[] indexIdsToJoin, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // documentSoruceFile gathers the files to copy into the main index, with full paths.
            // documentDeleteSoruceFile gathers every file of every listed index, the main one
            // included, with child paths and storage ids, for the JoinIndex log.
            var documentSoruceFile = new IndexSourceFileCollection();
            var documentDeleteSoruceFile = new IndexSourceFileCollection();
            var systemInput = new IndexSystemInputEntity();
            // The connection is opened only after all files have been read, so the reads in the
            // first loop run outside the transaction.
            var connection = _connectionHelper.FenbetoConnection;

            try
            {
                var documentDeleteListSourceFileToXml = new Dictionary<long, string>();
                var path = string.Empty;
                // path is cached per storage, so the Storage lookup runs only when StorageId
                // changes from the previous file. storageId starts at 0, so a first file with
                // StorageId 0 keeps an empty path, and Path.Combine returns its ChildPath alone.
                int storageId = 0;

                foreach (var indexIdToJoin in indexIdsToJoin)
                {
                    var listFile = _indexFileBiz.GetByIndex(new IndexFileCollection(), indexIdToJoin, applicationId, applicationCode, ResultType.Array);
                    var soruceFileIdsToDelete = new long[listFile.Count()];
                    int count = 0;
                    var deleteSourceFile = new IndexSourceFileCollection(); // whe the file will not to exist, it is necessary to generate file to index log

                    foreach (var file in listFile)
                    {
                        // The main index may appear in indexIdsToJoin. Its own files are not
                        // copied onto itself, but they still go into the log collection.
                        if (indexIdToJoin != indexIdMain)
                        {
                            if (storageId != file.StorageId)
                            {
                                path = file.Storage(_storageBiz).ParentPath;
                                storageId = file.StorageId;
                            }

                            // The full path is built from the storage parent path so the copy can
                            // locate the source file.
                            documentSoruceFile.Add(Path.Combine(path, file.ChildPath), file.AliasFile, file.FileSize, file.UserName, file.SourceId, file.Version, file.Signed);
                            soruceFileIdsToDelete[count] = file.Id;
                            count++;
                        }

                        documentDeleteSoruceFile.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName, file.SourceId, file.Version, file.StorageId, file.Signed);
                    }

                    // Each joined index gets its own delete log. A repeated id in indexIdsToJoin
                    // makes this Add throw before the connection is opened.
                    if (indexIdToJoin != indexIdMain)
                    {
                        var systemInputDelete = new IndexSystemInputEntity();
                        systemInputDelete.SetSourceFileCollection(deleteSourceFile);
                        documentDeleteListSourceFileToXml.Add(indexIdToJoin, _indexLogXmlHelper.GenerateXml(null, systemInputDelete));
                    }
                }

                // opens connection
                connection.Open();

                // begins transaction
                connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                // add files to main document
                _indexFileBiz.AddFiles(indexIdMain, documentSoruceFile, applicationId, applicationCode, false, user, connection, null, null, commonLogInformation);

                // Joined indexes are removed only after their files have been attached to the main
                // index, and both steps run in the one transaction, so they are rolled back
                // together.
                foreach (var indexIdToJoin in indexIdsToJoin)
                {
                    // The dictionary lookup below always finds its key, because the first loop
                    // added an entry for every id that differs from indexIdMain.
                    if (indexIdToJoin != indexIdMain)
                    {
                        // Remove at the DATABASE
                        _indexFileBiz.DeleteByIndexId(indexIdToJoin, applicationCode, false, connection);

                        // Remove the joined document
                        _dataAccess.Delete(indexIdToJoin, applicationCode, false, user, LogTypes.RemovalDocumentJoin, documentDeleteListSourceFileToXml[indexIdToJoin], connection, commonLogInformation);
                    }
                }

                // update index date main document
                _dataAccess.UpdateIndexDate(indexIdMain, applicationCode, connection);

                // The JoinIndex log on the main index lists the files of all listed indexes.
                systemInput.SetSourceFileCollection(documentDeleteSoruceFile);
                var xml = _indexLogXmlHelper.GenerateXml(null, systemInput);
                // user must not be null, because its Id and AssumedUserId go into the log.
                _indexLogDataAccess.Insert(indexIdMain, user.Id, applicationCode, xml, connection, LogTypes.JoinIndex, user.AssumedUserId, commonLogInformation);

                // commit the connection
                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                // rollback the connection
                connection.RollbackTransaction();

                // Any failure leaves this method as a plain Exception whose message is the full
                // text of the original. Callers catching FenbetoCustomException will not see it.
                throw new Exception(ex.ToString());
            }
            finally
            {
                // close the transaction
                connection.Close();
            }
        }

        #endregion
        #region JoinReplace

        /// <summary>
        /// The join replace.
        /// </summary>
        /// <param name="indexIdMain">
        /// The index id main.
        /// </param>
        /// <param name="indexIdToJoin">
        /// The index id to join.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void JoinReplace(long indexIdMain, long indexIdToJoin, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            var mainDocumentSourceFile = new IndexSourceFileCollection();
            var documentSourceFile = new IndexSourceFileCollection();
            // Both file lists are read before the try, so an exception here propagates unwrapped
            // and no rollback runs.
            var listFileToJoin = _indexFileBiz.GetByIndex(new IndexFileCollection(), indexIdToJoin, applicationId, applicationCode, ResultType.Array);
            var listFileMain = _indexFileBiz.GetByIndex(new IndexFileCollection(), indexIdMain, applicationId, applicationCode, ResultType.Array);
            string xml;
            // size totals the FileSize of the joined files for the storage update. For example,
            // files of 10, 20 and 30 give 60, with a count of 3.
            float size = 0;
            int storageId = 0;
            string path = string.Empty;
            string mainfilePath = string.Empty;
            var connection = _connectionHelper.FenbetoConnection;

            // Inside the transaction, the main index's file rows go first, then the joined index's
            // file rows and the index itself. The joined files are then attached to main, storage
            // and index date are updated, and the log compares the old main files with the new
            // set.
            try
            {
                var systemInput = new IndexSystemInputEntity();
                var soruceFileIdsToDelete = new IndexSourceFileCollection();
                foreach (var file in listFileToJoin)
                {
                    // When both ids are equal nothing is collected, leaving size at 0 and
                    // storageId at 0.
                    if (indexIdMain != indexIdToJoin)
                    {
                        if (storageId != file.StorageId)
                        {
                            path = file.Storage(_storageBiz).ParentPath;
                            storageId = file.StorageId;
                        }

                        mainDocumentSourceFile.Add(Path.Combine(path, file.ChildPath), file.AliasFile, file.FileSize, file.UserName, file.SourceId, file.Version, file.Signed);

                        size += file.FileSize;
                        // After the loop storageId holds the storage of the last joined file, and
                        // that single storage receives the whole count and size.
                        storageId = file.StorageId;
                    }
                }

                systemInput = new IndexSystemInputEntity();
                systemInput.SetSourceFileCollection(soruceFileIdsToDelete);
                xml = _indexLogXmlHelper.GenerateXml(null, systemInput);

                // collect main document files to keep
                foreach (var file in listFileMain)
                {
                    // The main index's current files are kept, with child paths and storage ids,
                    // as the old side of the version-control log.
                    documentSourceFile.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName, file.SourceId, file.Version, file.StorageId, file.Signed);
                }

                // opens connection
                connection.Open();

                // begins transaction
                connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                // delete main document files to keep
                _indexFileBiz.DeleteByIndexId(indexIdMain, applicationCode, true, connection);

                // Remove at the DATABASE
                _indexFileBiz.DeleteByIndexId(indexIdToJoin, applicationCode, false, connection);

                // Remove the joined document
                _dataAccess.Delete(indexIdToJoin, applicationCode, false, user, LogTypes.RemovalDocumentJoin, xml, connection, commonLogInformation);

                // add files to main document
                _indexFileBiz.AddFiles(indexIdMain, mainDocumentSourceFile, applicationId, applicationCode, false, user, connection, null, null, commonLogInformation);

                // update storage info
                _storageBiz.Update(storageId, listFileToJoin.Count, size, connection);

                // update index date main document
                _dataAccess.UpdateIndexDate(indexIdMain, applicationCode, connection);

                // generate xml main document
                var xmlMainDocument = _indexLogXmlHelper.GenerateVersionControlXml(documentSourceFile, mainDocumentSourceFile);

                // generate log main document
                _indexLogDataAccess.Insert(indexIdMain, user.Id, applicationCode, xmlMainDocument, connection, LogTypes.JoinReplace, user.AssumedUserId, commonLogInformation);

                // commit the connection
                connection.CommitTransaction();

                // delete main document files from storage
                foreach (var file in listFileMain)
                {
                    // Old main files are removed from disk only after the commit, so a rolled-back
                    // transaction leaves them in place. Each file looks up its own storage here,
                    // without the caching used above.
                    mainfilePath = Path.Combine(file.Storage(_storageBiz).ParentPath, file.ChildPath);

                    // Files already missing from disk are skipped rather than treated as errors.
                    if (File.Exists(mainfilePath))
                    {
                        File.Delete(mainfilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                // rollback the connection
                connection.RollbackTransaction();

                // As in Join, the failure is rethrown as a plain Exception carrying the original's
                // full text.
                throw new Exception(ex.ToString());
            }
            finally
            {
                // close the transaction
                connection.Close();
            }
        }

        #endregion
        #region Join Version

        /// <summary>The join version.</summary>
        /// <param name="sourceList">The source List.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="commonLogInformation">The common Log Information.</param>
        public void JoinVersion(Dictionary<string, bool> sourceList, long indexId, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // Without an index data flow, no index field data is updated during the join.
            this.JoinVersion(sourceList, indexId, applicationId, applicationCode, user, null, commonLogInformation);
        }

        /// <summary>The join version.</summary>
        /// <param name="sourceList">The source List.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="indexDataFlow">The index updating index data flow.</param>
        /// <param name="commonLogInformation">The common Log Information.</param>
        public void JoinVersion(Dictionary<string, bool> sourceList, long indexId, int applicationId, string applicationCode, UserLoggedEntity user, AIndexInputEntity indexDataFlow, CommonLogInformation commonLogInformation)
        {
            try
            {
                var document = new IndexDataEntity();
                document = this.Get(document, indexId, applicationCode, user);

                var files = new IndexFileCollection();
                files = _indexFileBiz.GetByIndex(files, indexId, applicationId, applicationCode);

                // version stays null when the main index has no files, and the joined files then
                // go in with a null version.
                int? version = null;
                if (files.Count > 0)
                {
                    // The new version is one above the highest existing version: versions 1, 3 and
                    // 2 give 4. Null versions sort last in descending order, so if every version
                    // is null the result is 1.
                    version = files.OrderByDescending(x => x.Version).Select(x => x.Version).FirstOrDefault();
                    version = version.HasValue ? version + 1 : 1;
                }

                var soruceFiles = new IndexSourceFileCollection();
                var soruceFilesInput = new IndexSourceFileCollection();
                int storageId = 0;
                string path = string.Empty;

                // Keys are index ids held as strings. Each key's files are read whether or not its
                // value marks the index for deletion.
                foreach (var fileToJoin in sourceList.Keys)
                {
                    var listFile = new IndexFileCollection();
                    listFile = _indexFileBiz.GetByIndex(listFile, fileToJoin.ToInt(), applicationId, applicationCode);

                    // Every copied file is stamped with the joining user's name and the single
                    // version computed above, whatever it had before.
                    foreach (var file in listFile)
                    {
                        if (storageId != file.StorageId)
                        {
                            // The storage path is cached and looked up again only when StorageId
                            // changes from the previous file.
                            path = file.Storage(_storageBiz).ParentPath;
                            storageId = file.StorageId;
                        }

                        // to generate source file to database, with version for STATED
                        soruceFiles.Add(Path.Combine(path, file.ChildPath), file.AliasFile, file.FileSize, user.Name, file.SourceId, version, file.Signed);

                        // to generate source file to log, to check if deleted file
                        soruceFilesInput.Add(file.ChildPath, file.AliasFile, file.FileSize, user.Name, file.SourceId, version, file.Signed);
                    }
                }

                // generates the log to main index
                var systemInput = new IndexSystemInputEntity();
                // The join log lists child paths, not the full paths used for the copy.
                systemInput.SetSourceFileCollection(soruceFilesInput);
                var xmlJoin = _indexLogXmlHelper.GenerateXml(null, systemInput);

                // gets the connection
                var connection = _connectionHelper.FenbetoConnection;
                // These are the ids of the main index's current files. When there are any, they
                // are versioned out instead of the new files simply being added.
                var moveIdxImgIds = files.Select(x => x.Id.ToString()).ToArray();

                // The inner handler rolls back and rethrows unchanged. The outer handler wraps
                // every failure, read failures included, as NotSpecified with the full exception
                // text.
                try
                {
                    // opens connection
                    connection.Open();

                    // begins transaction
                    connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                    // Delete file, generates version of files, add files, generate logs and update index date
                    if (moveIdxImgIds != null && moveIdxImgIds.Length > 0)
                    {
                        // removeSource is passed as false.
                        this.NewFileVersionJoin(soruceFiles, string.Join(",", moveIdxImgIds), indexId, false, applicationId, applicationCode, user, connection, commonLogInformation);
                    }
                    else
                    {
                        _indexFileBiz.AddFiles(indexId, soruceFiles, applicationId, applicationCode, false, user, connection, null, null, commonLogInformation);
                    }

                    // delete other indexes, the base index will keep
                    foreach (var index in sourceList)
                    {
                        // Only keys whose value is true lose their index. Keys with false keep
                        // their index even though their files were copied.
                        if (index.Value)
                        {
                            // remove index in database
                            _indexFileBiz.DeleteByIndexId(index.Key.ToLong(), applicationCode, false, connection);

                            // move index to XXXXXX_DELETED and generate log
                            _dataAccess.Delete(index.Key.ToLong(), applicationCode, false, user, LogTypes.RemovalDocumentLogicVersionJoin, xmlJoin, connection, commonLogInformation);
                        }
                    }

                    if (indexDataFlow != null)
                    {
                        // indexDataFlow must be an IndexDataFlowUpdateEntity. Any other type fails
                        // the cast and rolls the whole join back.
                        this._dataAccess.UpdateIndexDataVersionJoin((IndexDataFlowUpdateEntity)indexDataFlow, applicationCode, user, LogTypes.VersionJoin, connection, commonLogInformation);
                    }

                    // commit the connection
                    connection.CommitTransaction();
                }
                catch (Exception)
                {
                    // rollback the connection
                    connection.RollbackTransaction();
                    throw;
                }
                finally
                {
                    // close the transaction
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>The new file version join.</summary>
        /// <param name="indexSourceFiles">The index source files</param>
        /// <param name="moveIdxImgIds">The move index IMG ids.</param>
        /// <param name="indexId">The index id.</param>
        /// <param name="removeSource">The remove sources.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="user">The user.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="commonLogInformation">The common Log Information.</param>
        private void NewFileVersionJoin(IndexSourceFileCollection indexSourceFiles, string moveIdxImgIds, long indexId, bool removeSource, int applicationId, string applicationCode, UserLoggedEntity user, Fenbeto.Connection.IFenbetoConnection connection, CommonLogInformation commonLogInformation)
        {
            var filesOld = new IndexSourceFileCollection();

            try
            {
                // copies the files to database
                foreach (var fileId in moveIdxImgIds.Split(','))
                {
                    // The old file records are read before AddFiles so the version log can compare
                    // the state before and after.
                    var oldFile = _indexFileBiz.Get(new IndexFileEntity(), fileId.ToLong(), applicationId, applicationCode);
                    filesOld.Add(oldFile.ChildPath, oldFile.AliasFile, oldFile.FileSize, oldFile.UserName, oldFile.SourceId, oldFile.Version, false);
                }

                // The returned ids are joined with commas; for example, 101 and 102 give
                // "101,102". An empty result gives an empty string.
                var moveIdxImgIdsAdd = _indexFileBiz.AddFiles(indexId, indexSourceFiles, applicationId, applicationCode, removeSource, user, connection, null, null, commonLogInformation)
                    .Select(s => s).Aggregate(new StringBuilder(), (ag, n) => ag.Append(n).Append(",")).ToString().TrimEnd(',');

                // Generate file version flags file RETIRED and generate logs
                _indexFileDataAccess.NewFileVersion(moveIdxImgIds, moveIdxImgIdsAdd, indexId, false, applicationCode, user.Id, filesOld, indexSourceFiles, connection, LogTypes.VersionJoin, user.AssumedUserId, commonLogInformation);
            }
            catch
            {
                throw;
            }
        }

        #endregion
        #region Is Permitted Document

        /// <summary>The is Permitted Document.</summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <param name="permissionId">The permission id.</param>
        /// <param name="isSilent">The is Silent.</param>
        /// <returns>The bool.</returns>
        public bool IsPermittedDocument(long indexId, int applicationId, string applicationCode, int? currentUserId, int permissionId, bool isSilent)
        {
            // The call passes straight through with no user check, so a null currentUserId goes on
            // to the data access.
            return this._dataAccess.GetDocumentByPermission(indexId, applicationId, applicationCode, currentUserId, permissionId, isSilent);
        }

        #endregion
        #region Update

        /// <summary>
        /// The update index field.
        /// </summary>
        /// <param name="indexId">
        /// The index Id.
        /// </param>
        /// <param name="applicationCode">
        /// The application Code.
        /// </param>
        /// <param name="fieldName">
        /// The field Name.
        /// </param>
        /// <param name="fieldValue">
        /// The field Value.
        /// </param>
        /// <param name="dataType">
        /// The Data Type.
        /// </param>
        /// <param name="currentUser">
        /// The current User.
        /// </param>
        /// <param name="logType">
        /// The log Type.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void UpdateIndexField(long indexId, string applicationCode, string fieldName, string fieldValue, string dataType, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null)
            {
                throw new FenbetoCustomException("CurrentUserIsNull", "Current User is null.");
            }

            if (string.IsNullOrEmpty(applicationCode))
            {
                throw new FenbetoCustomException("ApplicationCodeIsNullOrEmpty", "ApplicationCode is null or empty.");
            }

            // Only an id of 0 is rejected here.
            if (indexId == 0)
            {
                throw new FenbetoCustomException("IndexIdNotInformed", "Index Id was not informed.");
            }

            string fieldStringValue = null;
            DateTime? fieldDateTimeValue = null;
            decimal? fieldDecimalValue = null;
            bool? fieldBooleanValue = null;
            double? fieldDoubleValue = null;

            try
            {
                // A null dataType throws inside this try and is reported as
                // ConvertParameterValueError, the same as a bad value.
                switch (dataType.ToUpperInvariant())
                {
                    case "DECIMAL":
                        // Convert reads fieldValue with the current culture, so decimal separators
                        // follow the server's culture. A null fieldValue converts to 0.
                        fieldDecimalValue = Convert.ToDecimal(fieldValue);
                        break;
                    case "DOUBLE":
                        fieldDoubleValue = Convert.ToDouble(fieldValue);
                        break;
                    case "BOOLEAN":
                        // Convert.ToBoolean accepts only True or False, in any case. Values such
                        // as 1 or yes fail and are reported as a conversion error.
                        fieldBooleanValue = Convert.ToBoolean(fieldValue);
                        break;
                    case "DATETIME":
                        // A null fieldValue converts to DateTime.MinValue rather than failing.
                        fieldDateTimeValue = Convert.ToDateTime(fieldValue);
                        break;
                    // Integer types and unknown type names are kept as text. Only one of the five
                    // typed values is ever set; the others stay null.
                    case "INT16":
                    case "INT32":
                    case "INT64":
                    case "STRING":
                    default:
                        fieldStringValue = fieldValue;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("ConvertParameterValueError", $"Convert parameter value error. DataType = {dataType}, DataValue = {fieldValue}, exception = {ex}");
            }

            // The target table follows from the field name; see GetApplicationTableName.
            var tableName = this.GetApplicationTableName(fieldName, applicationCode);

            _dataAccess.UpdateIndex(indexId, applicationCode, tableName, fieldName, fieldStringValue, fieldDateTimeValue, fieldDecimalValue, fieldBooleanValue, fieldDoubleValue, currentUser, logType, commonLogInformation);
        }

        /// <summary>
        /// The get application table name.
        /// </summary>
        /// <param name="fieldName">
        /// The field name.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <returns>
        /// The string.
        /// </returns>
        public string GetApplicationTableName(string fieldName, string applicationCode)
        {
            var tableName = string.Format("{0}_DATA", applicationCode);
            // Fields in this list live in the system table and all other fields in the data table.
            // With application code ABC, ind_id maps to ABC_SYSTEM and any other field maps to
            // ABC_DATA.
            var systemTable = new List<string>() { "IND_ID", "GROUPDOC_ID", "DOCTYPE_ID", "IDXQUEUE_ID", "IDXSITDOC_ID", "PNDRSN_ID", "IND_MACHINE", "IND_IDENTIFIER", "IND_BARCODE", "INDTYPE_ALIAS", "IND_INSERTDATE", "IND_UPDATEDATE" };

            // Matching is case-insensitive through ToUpperInvariant. fieldName must not be null.
            if (systemTable.Contains(fieldName.ToUpperInvariant()))
            {
                tableName = string.Format("{0}_SYSTEM", applicationCode);
            }

            return tableName;
        }

        #endregion
        #region Save (dataflow for service watcher and manual index)

        /// <summary>
        /// The save.
        /// </summary>
        /// <param name="indexInput">
        /// The index input.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="logType">
        /// The log type.
        /// </param>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public long Save(AIndexInputEntity indexInput, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            long indexId = 0;
            if (currentUser == null)
            {
                throw new FenbetoCustomException("CurrentUserIsNull", "Current User is null.");
            }

            if (string.IsNullOrEmpty(applicationCode))
            {
                throw new FenbetoCustomException("ApplicationCodeIsNullOrEmpty", "ApplicationCode is null or empty.");
            }

            if (indexInput == null)
            {
                throw new FenbetoCustomException("IndexInputIsNull", "The Index input is null.");
            }

            // Dispatch is on the exact runtime type name, so a subclass of either entity is
            // rejected as TypeNotSupported.
            switch (indexInput.GetType().Name)
            {
                case "IndexSystemInputEntity":
                    indexId = _dataAccess.SaveIndexSystem((IndexSystemInputEntity)indexInput, applicationId, applicationCode, currentUser, logType, commonLogInformation);
                    break;
                case "IndexDataFlowUpdateEntity":
                    // An update produces no new id, so this path returns 0.
                    _dataAccess.UpdateIndexDataFlow((IndexDataFlowUpdateEntity)indexInput, applicationCode, currentUser, logType, commonLogInformation);
                    break;
                default:
                    throw new FenbetoCustomException("TypeNotSupported", "The type '" + indexInput.GetType().Name + "' is not supported.");
            }

            return indexId;
        }

        /// <summary>
        /// The save.
        /// </summary>
        /// <param name="indexInput">
        /// The index input.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="userAssumeId">
        /// The assume user id.
        /// </param>
        /// <param name="logType">
        /// The log type.
        /// </param>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public long Save(AIndexInputEntity indexInput, int applicationId, string applicationCode, int userId, int? userAssumeId, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            // There is no user check here; userId and userAssumeId go to the data access as given.
            long indexId = 0;

            if (string.IsNullOrEmpty(applicationCode))
            {
                throw new FenbetoCustomException("ApplicationCodeIsNullOrEmpty", "ApplicationCode is null or empty.");
            }

            if (indexInput == null)
            {
                throw new FenbetoCustomException("IndexInputIsNull", "The Index input is null.");
            }

            switch (indexInput.GetType().Name)
            {
                case "IndexSystemInputEntity":
                    indexId = _dataAccess.SaveIndexSystem((IndexSystemInputEntity)indexInput, applicationId, applicationCode, userId, userAssumeId, logType, null, commonLogInformation);
                    break;
                case "IndexDataFlowUpdateEntity":
                    _dataAccess.UpdateIndexDataFlow((IndexDataFlowUpdateEntity)indexInput, applicationCode, userId, userAssumeId, logType, commonLogInformation);
                    break;
                default:
                    throw new FenbetoCustomException("TypeNotSupported", "The type '" + indexInput.GetType().Name + "' is not supported.");
            }

            return indexId;
        }

        /// <summary>The save copy of my document.</summary>
        /// <param name="indexInput">The index input.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="currentUser">The current user.</param>
        /// <param name="applicationAlias">The application alias.</param>
        /// <param name="mydocumentIndId">The mydocument <see cref="long"/>.</param>
        /// <param name="poolCode">The pool code.</param>
        /// <param name="url">The url.</param>
        /// <param name="commonLogInformation">The log context.</param>
        /// <exception cref="FenbetoCustomException"></exception>
        /// <returns>The id of saved index.</returns>
        public long SaveCopyOfMyDocument(AIndexInputEntity indexInput, int applicationId, string applicationCode, UserLoggedEntity currentUser, string applicationAlias,
            long[] mydocumentIndId, string poolCode, string url, CommonLogInformation commonLogInformation)
        {
            long indexId = 0;

            if (currentUser == null)
            {
                throw new FenbetoCustomException("CurrentUserIsNull", "Current User is null.");
            }

            if (string.IsNullOrEmpty(applicationCode))
            {
                throw new FenbetoCustomException("ApplicationCodeIsNullOrEmpty", "ApplicationCode is null or empty.");
            }

            if (indexInput == null)
            {
                throw new FenbetoCustomException("IndexInputIsNull", "The Index input is null.");
            }

            // Only IndexSystemInputEntity is accepted, matched by its type name while ignoring
            // case.
            if (string.Equals(indexInput.GetType().Name, "IndexSystemInputEntity", StringComparison.CurrentCultureIgnoreCase))
            {
                var connection = _connectionHelper.FenbetoConnection;

                // Saving the index and writing the copy log to each source document share one
                // transaction. If any log insert fails, the new index is rolled back too.
                try
                {
                    // opens connection
                    connection.Open();

                    // begins transaction
                    connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                    // save the index
                    indexId = _dataAccess.SaveIndexSystem((IndexSystemInputEntity)indexInput, applicationId, applicationCode, currentUser, LogTypes.CopyToApplication, connection, commonLogInformation);

                    // log to my document
                    foreach (var docId in mydocumentIndId)
                    {
                        // Every source document gets the same log XML naming the target
                        // application alias. mydocumentIndId must not be null; an empty array
                        // saves the index without any copy logs.
                        _indexLogBiz.Insert(docId, LogTypes.CopyToApplicationMyDocs, currentUser.Id, url, _indexLogXmlHelper.GenerateMyDocumentCopy(applicationAlias), poolCode, currentUser, commonLogInformation, connection);
                    }

                    // commit the connection
                    connection.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // rollback the connection
                    connection.RollbackTransaction();

                    // After the rollback, every failure is wrapped as NotSpecified with its full
                    // text.
                    throw new FenbetoCustomException("NotSpecified", ex.ToString());
                }
                finally
                {
                    // close the transaction
                    connection.Close();
                }
            }
            else
            {
                throw new FenbetoCustomException("TypeNotSupported", "The type '" + indexInput.GetType().Name + "' is not supported.");
            }

            return indexId;
        }

        /// <summary>The save to move application.</summary>
        /// <param name="indexInput">The index input.</param>
        /// <param name="myDocumentIndexId">The mydocument index id.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="currentUser">The current  user.</param>
        /// <param name="logType">The type.</param>
        /// <param name="commonLogInformation">The log context.</param>
        /// <returns>The id of saved index.</returns>
        /// <exception cref="FenbetoCustomException"></exception>
        public long SaveToMoveApplication(AIndexInputEntity indexInput, long[] myDocumentIndexId, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            long indexId = 0;

            if (currentUser == null)
            {
                throw new FenbetoCustomException("CurrentUserIsNull", "Current User is null.");
            }

            if (string.IsNullOrEmpty(applicationCode))
            {
                throw new FenbetoCustomException("ApplicationCodeIsNullOrEmpty", "ApplicationCode is null or empty.");
            }

            if (indexInput == null)
            {
                throw new FenbetoCustomException("IndexInputIsNull", "The Index input is null.");
            }

            if (string.Equals(indexInput.GetType().Name, "IndexSystemInputEntity", StringComparison.CurrentCultureIgnoreCase))
            {
                // Only IndexSystemInputEntity is accepted, matched by its type name while ignoring
                // case.
                var connection = _connectionHelper.FenbetoConnection;

                // Saving in the target application and deleting the my-documents entries share one
                // transaction, so the move commits only if both succeed.
                try
                {
                    // opens connection
                    connection.Open();

                    // begins transaction
                    connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                    // save document indexes
                    indexId = _dataAccess.SaveIndexSystem((IndexSystemInputEntity)indexInput, applicationId, applicationCode, currentUser, logType, connection, commonLogInformation);

                    // delete document indexes
                    this._myDocumentsBiz.Delete(myDocumentIndexId, currentUser.Id, currentUser.PoolCode, null, commonLogInformation, connection);

                    // commit the connection
                    connection.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // rollback the connection
                    connection.RollbackTransaction();

                    // After the rollback, every failure is wrapped as NotSpecified with its full
                    // text.
                    throw new FenbetoCustomException("NotSpecified", ex.ToString());
                }
                finally
                {
                    // close the transaction
                    connection.Close();
                }
            }
            else
            {
                throw new FenbetoCustomException("TypeNotSupported", "The type '" + indexInput.GetType().Name + "' is not supported.");
            }

            return indexId;
        }
        #endregion
        #region Save (queue/situation/pendency)

        /// <summary>
        /// The save.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="queueId">
        /// The queue id.
        /// </param>
        /// <param name="situationId">
        /// The situation id.
        /// </param>
        /// <param name="pendencyId">
        /// The pendency id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="logType">
        /// The log type.
        /// </param>
        /// <exception cref="FenbetoCustomException">
        /// </exception>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void Save(long id, int queueId, int situationId, int pendencyId, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null)
            {
                return;
            }

            try
            {
                _dataAccess.UpdateIndex(id, queueId, situationId, pendencyId, applicationId, applicationCode, currentUser, logType, commonLogInformation);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message + applicationId);
            }
        }

        #endregion
        #region Block and UnBlock

        /// <summary>
        /// The block document.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void BlockDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null || currentUser.Id == 0)
            {
                return;
            }

            // Blocking for oneself logs BlockDocument with no XML. Blocking on behalf of another
            // user logs BlockDocumentAdHoc with both names. user must not be null.
            var operation = user.Id == currentUser.Id ? LogTypes.BlockDocument : LogTypes.BlockDocumentAdHoc;
            string logData = null;
            if (operation == LogTypes.BlockDocumentAdHoc)
            {
                logData = _indexLogXmlHelper.GenerateBlockDocumentAdHocXml(currentUser.Name, user.Name);
            }

            _dataAccess.BlockDocument(id, applicationCode, user, currentUser, operation, logData, commonLogInformation);
        }

        /// <summary>
        /// The block document.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void BlockDocumentPreIndex(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null || currentUser.Id == 0)
            {
                return;
            }

            // Both pre-index overloads log the same XML. This one takes a logged user; the next
            // takes a raw user id.
            string logData = _indexLogXmlHelper.GenerateBlockDocumentPreIndexXml();
            _dataAccess.BlockDocument(id, applicationCode, user, currentUser, LogTypes.BlockDocument, logData, commonLogInformation);
        }

        /// <summary>
        /// The block document pre index.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="userAssumeId">
        /// The assume user id.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void BlockDocumentPreIndex(long id, string applicationCode, UserEntity user, int userId, int? userAssumeId, CommonLogInformation commonLogInformation)
        {
            // Only user id 0 is rejected; userAssumeId is passed on as given.
            if (userId == 0)
            {
                return;
            }

            string logData = _indexLogXmlHelper.GenerateBlockDocumentPreIndexXml();
            _dataAccess.BlockDocument(id, applicationCode, user, userId, userAssumeId, LogTypes.BlockDocument, logData, commonLogInformation);
        }

        /// <summary>
        /// The block document new document.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void BlockDocumentNewDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null || currentUser.Id == 0)
            {
                return;
            }

            string logData = _indexLogXmlHelper.GenerateBlockDocumentNewDocumentXml();
            _dataAccess.BlockDocument(id, applicationCode, user, currentUser, LogTypes.BlockDocument, logData, commonLogInformation);
        }

        /// <summary>
        /// The un block document.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="commonLogInformation">
        /// The common Log Information.
        /// </param>
        public void UnBlockDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null || currentUser.Id == 0)
            {
                return;
            }

            // Nothing is done or logged when the document is not blocked.
            var blockedUser = _dataAccess.GetBlockedUser(id, applicationCode);

            if (string.IsNullOrEmpty(blockedUser))
            {
                return;
            }

            // A null user counts as the current user unblocking their own document.
            var operation = user == null || user.Id == currentUser.Id ? LogTypes.UnblockDocument : LogTypes.UnblockDocumentAdHoc;

            // blockedUser is passed on only for an ad hoc unblock; for a self unblock it is
            // cleared to null.
            blockedUser = user == null || user.Id == currentUser.Id ? null : blockedUser;
            string logData = null;
            if (operation == LogTypes.UnblockDocumentAdHoc && !string.IsNullOrEmpty(blockedUser))
            {
                logData = _indexLogXmlHelper.GenerateUnBlockDocumentAdHocXml(currentUser.Name, blockedUser);
            }

            _dataAccess.UnBlockDocument(id, applicationCode, currentUser, operation, blockedUser, logData, commonLogInformation);
        }

        /// <summary>
        /// The get blocked user.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <returns>
        /// The string.
        /// </returns>
        public string GetBlockedUser(long id, string applicationCode)
        {
            return _dataAccess.GetBlockedUser(id, applicationCode);
        }

        /// <summary>
        /// The get blocked user.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <returns>
        /// The string.
        /// </returns>
        public string GetBlockedUser(long id, string applicationCode, UserLoggedEntity currentUser)
        {
            if (currentUser == null || currentUser.Id == 0)
            {
                return string.Empty;
            }

            var user = _dataAccess.GetBlockedUser(id, applicationCode);

            // The comparison is exact and case-sensitive. A lock held by the current user reads as
            // no lock.
            if (user == currentUser.Name)
            {
                return string.Empty;
            }

            return user;
        }

        #endregion
        #region Get (View, Deleted, Lookups and others)

        /// <summary>
        /// The get watcher document.
        /// </summary>
        /// <param name="cycle">
        /// The cycle.
        /// </param>
        /// <param name="docTypeId">
        /// The document type id.
        /// </param>
        /// <param name="queueId">
        /// The queue id.
        /// </param>
        /// <param name="situationId">
        /// The situation id.
        /// </param>
        /// <param name="pendencyId">
        /// The pendency id.
        /// </param>
        /// <param name="fields">
        /// The fields.
        /// </param>
        /// <param name="ignoreQueues">
        /// The ignore queues.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="processId">
        /// The process id.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <returns>
        /// The System.Data.DataTable.
        /// </returns>
        public DataTable GetWatcherDocument(int? cycle, int? docTypeId, int? queueId, int? situationId, int? pendencyId, IndexFieldDataCollection fields, string ignoreQueues, int applicationId, string applicationCode, int processId, UserLoggedEntity currentUser)
        {
            // No user gives null, not an empty table.
            if (currentUser == null || currentUser.Id == 0)
            {
                return null;
            }

            return _dataAccess.GetWatcherDocument(cycle, docTypeId, queueId, situationId, pendencyId, fields, ignoreQueues, applicationId, applicationCode, processId, currentUser);
        }

        /// <summary>
        /// The get deleted.
        /// </summary>
        /// <param name="afterDays">
        /// The after days.
        /// </param>
        /// <param name="rowCount">
        /// The row count.
        /// </param>
        /// <param name="queueId">
        /// The queue id.
        /// </param>
        /// <param name="situationId">
        /// The situation id.
        /// </param>
        /// <param name="pendencyId">
        /// The pendency id.
        /// </param>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code (XXXXXX).
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <returns>
        /// The DataSet.
        /// </returns>
        public DataSet GetDeleted(int afterDays, int rowCount, int? queueId, int? situationId, int? pendencyId, int applicationId, string applicationCode, UserLoggedEntity currentUser)
        {
            // No user gives null, not an empty data set.
            if (currentUser == null || currentUser.Id == 0)
            {
                return null;
            }

            return _dataAccess.GetDeleted(afterDays, rowCount, queueId, situationId, pendencyId, applicationCode);
        }

        /// <summary>
        /// The is blocked.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <returns>
        /// The bool.
        /// </returns>
        public bool IsBlocked(long id, string applicationCode)
        {
            // Any non-empty blocked user name counts as blocked, including the caller's own.
            if (!string.IsNullOrEmpty(_dataAccess.GetBlockedUser(id, applicationCode)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The is blocked.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <returns>
        /// The bool.
        /// </returns>
        public bool IsBlocked(long id, string applicationCode, UserLoggedEntity currentUser)
        {
            if (currentUser == null || currentUser.Id == 0)
            {
                return false;
            }

            var user = _dataAccess.GetBlockedUser(id, applicationCode);

            // A lock held by the caller does not count as blocked for that caller.
            if (string.IsNullOrEmpty(user) || user == currentUser.Name)
            {
                return false;
            }

            return true;
        }

        /// <summary>The insert fulltext search log.</summary>
        /// <param name="searchKey">The search key.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        /// <param name="retrieved">The retrieved.</param>
        /// <param name="inApp">The applications.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="assumeUserId">The assume user id.</param>
        /// <param name="isSsl">The is SSL.</param>
        /// <param name="machineClient">The machine client.</param>
        /// <param name="ipClient">The IP client.</param>
        /// <param name="serverName">The server name.</param>
        /// <param name="serverIp">The server IP.</param>
        public void InsertFullextSearchLog(string searchKey, int elapsedTime, short retrieved, string inApp, int userId, int? assumeUserId, bool isSsl, string machineClient, string ipClient, string serverName, string serverIp)
        {
            try
            {
                _dataAccess.InsertFullextSearchLog(searchKey, elapsedTime, retrieved, inApp, userId, assumeUserId, isSsl, machineClient, ipClient, serverName, serverIp);
            }
            catch (FenbetoCustomException ex)
            {
                // The whole exception text, stack trace included, becomes the new message.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>The get indexes status.</summary>
        /// <param name="currentUser">The current user.</param>
        /// <param name="indIds">The indexes IDs.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns>The indexes status data table.</returns>
        public DataTable GetIndexesStatus(UserLoggedEntity currentUser, int?[] indIds, string applicationCode)
        {
            // No user gives null, not an empty table.
            if (currentUser == null || currentUser.Id == 0)
            {
                return null;
            }

            return _dataAccess.GetIndexesStatus(currentUser, indIds, applicationCode);
        }

        /// <summary>The change index type.</summary>
        /// <param name="indexId">The index id.</param>
        /// <param name="indexTypeId">The index type id.</param>
        /// <param name="appCode">The app code.</param>
        public void ChangeIndexType(long indexId, int indexTypeId, string appCode)
        {
            _dataAccess.ChangeIndexType(indexId, indexTypeId, appCode);
        }

        /// <summary>The get last documents accessed.</summary>
        /// <param name="currentUserId">The current user id.</param>
        /// <param name="permissionName">The permission name.</param>
        /// <param name="isSilent">The is silent.</param>
        /// <param name="rowsAmount">The rows amount.</param>
        /// <returns>The data table.</returns>
        public DataTable GetLastDocumentsAccessed(int currentUserId, string permissionName, bool isSilent, int rowsAmount)
        {
            return _dataAccess.GetLastDocumentsAccessed(currentUserId, permissionName, isSilent, rowsAmount);
        }

        /// <summary>The get field value by name.</summary>
        /// <param name="appCode">The application code.</param>
        /// <param name="indId">The index id.</param>
        /// <param name="fieldName">The field name.</param>
        /// <returns>The data table.</returns>
        public DataTable GetFieldValueByName(string appCode, int indId, string fieldName)
        {
            return _dataAccess.GetFieldValueByName(appCode, indId, fieldName);
        }

        /// <summary>
        /// The get.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="filter">
        /// The filter.
        /// </param>
        /// <param name="applicationCode">
        /// The application code.
        /// </param>
        /// <param name="currentUser">
        /// The current user.
        /// </param>
        /// <param name="indexType">
        /// The index type.
        /// </param>
        /// <typeparam name="TResult">
        /// The TResult.
        /// </typeparam>
        /// <returns>
        /// The TResult.
        /// </returns>
        private TResult Get<TResult>(TResult result, Filter filter, string applicationCode, UserLoggedEntity currentUser, ResultIndexType? indexType)
        {
            if (currentUser == null)
            {
                return result;
            }

            object mResult;

            try
            {
                // count is discarded, so callers of this overload get no total.
                int? count;

                switch (typeof(TResult).Name)
                {
                    case "IndexSystemEntity":
                        // These two branches ignore indexType and always query the System or Data
                        // shape.
                        mResult = BindSystemEntity(_dataAccess.Get(filter, applicationCode, ResultIndexType.System, out count));
                        break;
                    case "IndexDataEntity":
                        mResult = BindDataEntity(_dataAccess.Get(filter, applicationCode, ResultIndexType.Data, out count));
                        break;
                    case "IndexCollection":
                        // indexType must have a value for these two branches.
                        mResult = BindCollection(_dataAccess.Get(filter, applicationCode, indexType.Value, out count), indexType.Value);
                        break;
                    case "DataTable":
                        mResult = _dataAccess.Get(filter, applicationCode, indexType.Value, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)mResult;
            return result;
        }

        #endregion

        #region USING BINDS
        /// <summary>
        /// The bind system entity.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The Index.Entities.IndexSystemEntity.
        /// </returns>
        private IndexSystemEntity BindSystemEntity(DataTable data)
        {
            // An empty result gives a default entity, not null.
            if (data.Rows.Count == 0)
            {
                return new IndexSystemEntity();
            }

            // Only the first row is read. Values go through ToString, so a DBNull cell becomes an
            // empty string before ToInt, ToBoolean or ToDateTime.
            return new IndexSystemEntity(
                            data.Rows[0]["IND_ID"].ToString().ToInt(),
                            data.Rows[0]["INDTYPE_ID"].ToString().ToInt(),
                            data.Rows[0]["IDXQUEUE_ID"].ToString().ToInt(),
                            data.Rows[0]["IDXSITDOC_ID"].ToString().ToInt(),
                            data.Rows[0]["PNDRSN_ID"].ToString().ToInt(),
                            data.Rows[0]["DOCTYPE_ID"].ToString().ToInt(),
                            data.Rows[0]["APP_ID"].ToString().ToInt(),
                            data.Rows[0]["IND_DELETED"].ToString().ToBoolean(),
                            data.Rows[0]["IND_USINGDOC"].ToString().ToBoolean(),
                            data.Rows[0]["IND_MACHINE"].ToString(),
                            data.Rows[0]["IND_BARCODE"].ToString(),
                            data.Rows[0]["IND_PAGECOUNT"].ToString().ToInt(),
                            data.Rows[0]["IND_IDENTIFIER"].ToString(),
                            data.Rows[0]["IND_INSERTDATE"].ToString().ToDateTime(),
                            data.Rows[0]["IND_UPDATEDATE"].ToString().ToDateTime());
        }

        /// <summary>
        /// The bind data entity.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The Index.Entities.IndexDataEntity.
        /// </returns>
        private IndexDataEntity BindDataEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
            {
                return new IndexDataEntity();
            }

            return new IndexDataEntity(
                            data.Rows[0]["IND_ID"].ToString().ToInt(),
                            data.Rows[0]["INDTYPE_ID"].ToString().ToInt(),
                            data.Rows[0]["IDXQUEUE_ID"].ToString().ToInt(),
                            data.Rows[0]["IDXSITDOC_ID"].ToString().ToInt(),
                            data.Rows[0]["PNDRSN_ID"].ToString().ToInt(),
                            data.Rows[0]["DOCTYPE_ID"].ToString().ToInt(),
                            data.Rows[0]["APP_ID"].ToString().ToInt(),
                            data.Rows[0]["IND_DELETED"].ToString().ToBoolean(),
                            data.Rows[0]["IND_USINGDOC"].ToString().ToBoolean());
        }

        /// <summary>
        /// The bind collection.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="indexType">
        /// The index type.
        /// </param>
        /// <returns>
        /// The IndexCollection.
        /// </returns>
        private IndexCollection BindCollection(DataTable data, ResultIndexType indexType)
        {
            var indexCollection = new IndexCollection();

            if (data.Rows.Count == 0)
            {
                return indexCollection;
            }

            // The System shape adds machine, barcode, page count, identifier and the two dates.
            // The other shape carries only the nine shared fields, so the table must contain the
            // columns of the shape requested.
            if (indexType == ResultIndexType.System)
            {
                foreach (DataRow row in data.Rows)
                {
                    indexCollection.Add(
                        row["IND_ID"].ToString().ToInt(),
                        row["INDTYPE_ID"].ToString().ToInt(),
                        row["IDXQUEUE_ID"].ToString().ToInt(),
                        row["IDXSITDOC_ID"].ToString().ToInt(),
                        row["PNDRSN_ID"].ToString().ToInt(),
                        row["DOCTYPE_ID"].ToString().ToInt(),
                        row["APP_ID"].ToString().ToInt(),
                        row["IND_DELETED"].ToString().ToBoolean(),
                        row["IND_USINGDOC"].ToString().ToBoolean(),
                        row["IND_MACHINE"].ToString(),
                        row["IND_BARCODE"].ToString(),
                        row["IND_PAGECOUNT"].ToString().ToInt(),
                        row["IND_IDENTIFIER"].ToString(),
                        row["IND_INSERTDATE"].ToString().ToDateTime(),
                        row["IND_UPDATEDATE"].ToString().ToDateTime());
                }
            }
            else
            {
                foreach (DataRow row in data.Rows)
                {
                    indexCollection.Add(
                        row["IND_ID"].ToString().ToInt(),
                        row["INDTYPE_ID"].ToString().ToInt(),
                        row["IDXQUEUE_ID"].ToString().ToInt(),
                        row["IDXSITDOC_ID"].ToString().ToInt(),
                        row["PNDRSN_ID"].ToString().ToInt(),
                        row["DOCTYPE_ID"].ToString().ToInt(),
                        row["APP_ID"].ToString().ToInt(),
                        row["IND_DELETED"].ToString().ToBoolean(),
                        row["IND_USINGDOC"].ToString().ToBoolean());
                }
            }

            return indexCollection;
        }

        /// <summary>
        /// The bind field data.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The IndexDataCollection.
        /// </returns>
        private IndexDataCollection BindFieldData(DataTable data)
        {
            var indexCollection = new IndexDataCollection();

            if (data.Rows.Count == 0)
            {
                return indexCollection;
            }

            // Each row becomes one field collection keyed by column name, with every value as
            // text. For example, 2 rows of 3 columns give 2 collections of 3 entries each.
            foreach (DataRow row in data.Rows)
            {
                var fieldData = new IndexFieldDataCollection();

                foreach (DataColumn column in data.Columns)
                {
                    fieldData.Add(column.ColumnName, row[column].ToString());
                }

                indexCollection.Add(fieldData);
            }

            return indexCollection;
        }

        /// <summary>The bind index field data.</summary>
        /// <param name="data">The data</param>
        /// <returns>The IndexFieldDataCollection.</returns>
        private IndexFieldDataCollection BindIndexFieldData(DataTable data)
        {
            var indexCollection = new IndexFieldDataCollection();

            if (data.Rows.Count == 0)
            {
                return indexCollection;
            }

            // Only the first row is bound; any further rows are ignored.
            DataRow row = data.Rows[0];

            foreach (DataColumn column in data.Columns)
            {
                indexCollection.Add(column.ColumnName, row[column].ToString());
            }

            return indexCollection;
        }
        #endregion
    }
}
