/*
 * Records and removes the link between an index entry and a flow execution, with an optional task
 * of that execution, and hands the storage work to the flow data-access object. Save checks the
 * caller and the identifiers before it inserts. Delete does nothing, and raises no error, when
 * there is no logged user. UpdateCodFlowExecuteByUid passes its values straight through. A second
 * data-access object serves the private Get, which picks a query mode and a DataTable-to-entity
 * binder from the requested result type, and the Bind helpers read fixed column names from the
 * rows it returns.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    public class FlowBiz : IFlowBiz
    {
        #region [ Fields, Properties and Indexers ]

        private readonly IFlowDataAccess _dataAccess;
        /// <summary>
        /// Only the private Get reads through this object; every public method uses _dataAccess.
        /// </summary>
        private readonly IIndexDataAccess _indexDataAccess;

        #endregion

        #region [ Constructors ]
        
        public FlowBiz(IFlowDataAccess dataAccess, IIndexDataAccess indexDataAccess)
        {
            _dataAccess = dataAccess;
            _indexDataAccess = indexDataAccess;

        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// Without a logged user the call returns without touching storage and without raising an
        /// error, unlike Save, which throws. The optional execution and task identifiers are
        /// forwarded unchanged.
        /// </summary>
        public void Delete(long indId, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation, Guid? codFlowExecuteUid = null, int? codFlowExecute = null, Guid? codFlowExecuteTaskUid = null, int? codFlowExecuteTask = null)
        {
            if (currentUser == null) return;

            try
            {
                _dataAccess.Delete(indId, logType, commonLogInformation, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask);
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.Message);
            }
        }

        /// <summary>
        /// The checks run in a fixed order, so a call missing both the user and the application
        /// code reports CurrentUserIsNull. Only the execution Uid is required; the numeric
        /// execution code and both task identifiers may be null. The boolean comes directly from
        /// the insert.
        /// </summary>
        public bool Save(long indId, Guid? codFlowExecuteUid, int? codFlowExecute, Guid? codFlowExecuteTaskUid, int? codFlowExecuteTask, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null) throw new FenbetoCustomException("CurrentUserIsNull", "Current User is null.");

            if (string.IsNullOrEmpty(applicationCode)) throw new FenbetoCustomException("ApplicationCodeIsNullOrEmpty", "ApplicationCode is null or empty.");

            if (!codFlowExecuteUid.HasValue) throw new FenbetoCustomException("CodFlowExecuteUidIsNull", "The CodFlowExecuteUid is null.");

            // The data-access Insert takes the application code first, ahead of indId, which
            // differs from this method's own parameter order.
            return _dataAccess.Insert(applicationCode, indId, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask);
        }

        /// <summary>
        /// No user or argument checks are made here. The new execution code is passed as a string,
        /// and the result of the update is returned as is.
        /// </summary>
        public bool UpdateCodFlowExecuteByUid(Guid codFlowExecuteUid, string codFlowExecute, string applicationCode)
        {
            return _dataAccess.UpdateCodFlowExecute(codFlowExecuteUid, codFlowExecute, applicationCode);
        }

        #endregion

        #region [ Private Methods ]

        /// <summary>
        /// TResult selects both the query mode and the binder. The result argument only fixes that
        /// type, and it is what comes back, unchanged, when there is no logged user. The count
        /// reported by the data-access Get is discarded.
        /// </summary>
        private TResult Get<TResult>(TResult result, Filter filter, string applicationCode, UserLoggedEntity currentUser, ResultIndexType? indexType)
        {
            if (currentUser == null) return result;

            object indexResult;

            try
            {
                // Matching is on the simple type name. For example, asking for IndexSystemEntity
                // issues a System query and binds its first row.
                switch (typeof(TResult).Name)
                {
                    case "IndexSystemEntity":
                        indexResult = BindSystemEntity(_indexDataAccess.Get(filter, applicationCode, ResultIndexType.System, out _));
                        break;

                    case "IndexDataEntity":
                        indexResult = BindDataEntity(_indexDataAccess.Get(filter, applicationCode, ResultIndexType.Data, out _));
                        break;

                    case "IndexCollection":
                        // Collection and DataTable results take their query mode from indexType,
                        // so it must have a value in these two cases; the two entity cases ignore
                        // it.
                        indexResult = BindCollection(_indexDataAccess.Get(filter, applicationCode, indexType.Value, out _), indexType.Value);
                        break;

                    case "DataTable":
                        indexResult = _indexDataAccess.Get(filter, applicationCode, indexType.Value, out _);
                        break;

                    // This throw sits inside the try, so the caller receives it rewrapped with the
                    // code NotSpecified and this same message.
                    default : throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.Message);
            }

            // indexResult is always assigned by the time this line is reached, because every
            // switch branch either sets it or throws.
            result = (TResult) indexResult;

            return result;
        }

        /// <summary>
        /// Only the first row is read, and an empty table yields a default-constructed entity
        /// rather than null. Each value is converted through its string form, and a missing column
        /// name makes the DataRow indexer throw.
        /// </summary>
        private IndexSystemEntity BindSystemEntity(DataTable data)
        {
            if (data.Rows.Count == 0) return new IndexSystemEntity();

            return new IndexSystemEntity(
                                         data.Rows[0]["IND_ID"].ToString().ToInt(),
                                         data.Rows[0]["INDTYPE_ID"].ToString().ToInt(),
                                         data.Rows[0]["IDXQUEUE_ID"].ToString().ToInt(),
                                         data.Rows[0]["IDXSITDOC_ID"].ToString().ToInt(),
                                         data.Rows[0]["PNDRSN_ID"].ToString().ToInt(),
                                         data.Rows[0]["DOCTYPE_ID"].ToString().ToInt(),
                                         data.Rows[0]["APP_ID"].ToString().ToInt(),
                                         data.Rows[0]["IND_DELETED"].ToString().ToBoolean(false),
                                         data.Rows[0]["IND_USINGDOC"].ToString().ToBoolean(false),
                                         data.Rows[0]["IND_MACHINE"].ToString(),
                                         data.Rows[0]["IND_BARCODE"].ToString(),
                                         data.Rows[0]["IND_PAGECOUNT"].ToString().ToInt(),
                                         data.Rows[0]["IND_IDENTIFIER"].ToString(),
                                         data.Rows[0]["IND_INSERTDATE"].ToString().ToDateTime(),
                                         data.Rows[0]["IND_UPDATEDATE"].ToString().ToDateTime()
                                        );
        }

        /// <summary>
        /// Follows the same first-row rule as BindSystemEntity but reads only the nine data
        /// columns. It leaves out machine, barcode, page count, identifier and the two dates.
        /// </summary>
        private IndexDataEntity BindDataEntity(DataTable data)
        {
            if (data.Rows.Count == 0) return new IndexDataEntity();

            return new IndexDataEntity(data.Rows[0]["IND_ID"].ToString().ToInt(),
                                       data.Rows[0]["INDTYPE_ID"].ToString().ToInt(),
                                       data.Rows[0]["IDXQUEUE_ID"].ToString().ToInt(),
                                       data.Rows[0]["IDXSITDOC_ID"].ToString().ToInt(),
                                       data.Rows[0]["PNDRSN_ID"].ToString().ToInt(),
                                       data.Rows[0]["DOCTYPE_ID"].ToString().ToInt(),
                                       data.Rows[0]["APP_ID"].ToString().ToInt(),
                                       data.Rows[0]["IND_DELETED"].ToString().ToBoolean(false),
                                       data.Rows[0]["IND_USINGDOC"].ToString().ToBoolean(false)
                                      );
        }

        /// <summary>
        /// Rows are added in table order. The System mode adds all fifteen columns per row, and
        /// every other mode takes the nine-column form, so a Data query binds the shorter shape.
        /// </summary>
        private IndexCollection BindCollection(DataTable data, ResultIndexType indexType)
        {
            var result = new IndexCollection();
            if (data.Rows.Count == 0) return result;

            switch (indexType)
            {
                case ResultIndexType.System :
                    {
                        foreach (DataRow row in data.Rows)
                        {
                            result.Add(row["IND_ID"].ToString().ToInt(),
                                       row["INDTYPE_ID"].ToString().ToInt(),
                                       row["IDXQUEUE_ID"].ToString().ToInt(),
                                       row["IDXSITDOC_ID"].ToString().ToInt(),
                                       row["PNDRSN_ID"].ToString().ToInt(),
                                       row["DOCTYPE_ID"].ToString().ToInt(),
                                       row["APP_ID"].ToString().ToInt(),
                                       row["IND_DELETED"].ToString().ToBoolean(false),
                                       row["IND_USINGDOC"].ToString().ToBoolean(false),
                                       row["IND_MACHINE"].ToString(),
                                       row["IND_BARCODE"].ToString(),
                                       row["IND_PAGECOUNT"].ToString().ToInt(),
                                       row["IND_IDENTIFIER"].ToString(),
                                       row["IND_INSERTDATE"].ToString().ToDateTime(),
                                       row["IND_UPDATEDATE"].ToString().ToDateTime()
                                      );
                        }
                    }
                    break;

                default :
                    {
                        foreach (DataRow row in data.Rows)
                        {
                            result.Add(row["IND_ID"].ToString().ToInt(),
                                       row["INDTYPE_ID"].ToString().ToInt(),
                                       row["IDXQUEUE_ID"].ToString().ToInt(),
                                       row["IDXSITDOC_ID"].ToString().ToInt(),
                                       row["PNDRSN_ID"].ToString().ToInt(),
                                       row["DOCTYPE_ID"].ToString().ToInt(),
                                       row["APP_ID"].ToString().ToInt(),
                                       row["IND_DELETED"].ToString().ToBoolean(false),
                                       row["IND_USINGDOC"].ToString().ToBoolean(false)
                                      );
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds one name/value collection per row covering every column in the table, so the
        /// shape follows whatever the query returned. DBNull values become empty strings through
        /// ToString.
        /// </summary>
        private IndexDataCollection BindFieldData(DataTable data)
        {
            var result = new IndexDataCollection();
            if (data.Rows.Count == 0) return result;

            foreach (DataRow row in data.Rows)
            {
                var fields = new IndexFieldDataCollection();
                foreach (DataColumn column in data.Columns)
                    fields.Add(column.ColumnName, row[column].ToString());
                result.Add(fields);
            }

            return result;
        }

        /// <summary>
        /// Single-row form of BindFieldData: only the first row is read, and an empty table gives
        /// an empty collection.
        /// </summary>
        private IndexFieldDataCollection BindIndexFieldData(DataTable data)
        {
            var result = new IndexFieldDataCollection();
            if (data.Rows.Count == 0) return result;

            var row = data.Rows[0];
            foreach (DataColumn column in data.Columns)
                result.Add(column.ColumnName, row[column].ToString());

            return result;
        }
        #endregion
    }
}
