/*
 * Gives the document index its database layer. Each public method fills a ParameterCollection,
 * runs a stored procedure of the p_Index package through an IFenbetoConnection, and returns a
 * DataTable, a DataSet, a flag or nothing. Most procedure names carry the application code in a
 * {0} slot, so one class serves each application's own tables. SaveIndexSystem,
 * UpdateIndexDataFlow and the status UpdateIndex first read the document's current field data,
 * then change the record, then hand old and new state to the index log, keeping these steps on one
 * connection. Methods that accept an IFenbetoConnection leave opening, committing and closing to
 * the caller when one is given, and own the whole lifetime when it is null.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Globalization;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using FieldCollection = Fenbeto.Econtent.Ecm.Library.Application.Entities.FieldCollection;


namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    /// <summary>
    /// Derives from BaseDataAccess, which supplies ConnectionHelper. A method that is not handed a
    /// connection takes ConnectionHelper.FenbetoConnection and opens and closes it itself.
    /// </summary>
    public class IndexDataAccess : BaseDataAccess, IIndexDataAccess
    {

        #region Fields

        /// <summary>
        /// Supplies the per-application field definitions. They decide which p-prefixed parameters
        /// the field-data procedures receive and how each value is typed.
        /// </summary>
        private readonly IFieldBiz _fieldBiz;
        /// <summary>
        /// Log writer used by Delete and Restore. The save and update methods write through
        /// _indexLogDataAccess instead, though both arrive through the same interface type.
        /// </summary>
        private readonly IIndexLogDataAccess _logDataAccess;
        /// <summary>
        /// _queueBiz, _situationDocumentBiz and _pendencyBiz are read only to turn queue, situation
        /// and pendency ids into aliases for the log, with "N/A" when a lookup returns null.
        /// </summary>
        private readonly IQueueBiz _queueBiz;
        private readonly ISituationDocumentBiz _situationDocumentBiz;
        private readonly IPendencyBiz _pendencyBiz;
        /// <summary>
        /// Attaches source files to a saved index, and lists an index's files when a conversion is
        /// logged.
        /// </summary>
        private readonly IIndexFileBiz _indexFileBiz;
        private readonly IIndexLogDataAccess _indexLogDataAccess;
        /// <summary>
        /// Builds the log XML in the status UpdateIndex from the new index entity and the field
        /// data read before the change.
        /// </summary>
        private readonly IIndexLogXmlHelper _indexLogXmlHelper;
        /// <summary>
        /// Builds the XML that Restore logs, reading on the restore transaction's connection after
        /// the procedure has run.
        /// </summary>
        private readonly IIndexRestoreXmlHelper _indexRestoreXmlHelper;
        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the injected collaborators and passes the connection helper to the base
        /// class; nothing is queried until a method runs.
        /// </summary>
        public IndexDataAccess(IConnectionHelper connectionHelper, IFieldBiz fieldBiz, IIndexLogDataAccess logDataAccess,
                                IQueueBiz queueBiz, ISituationDocumentBiz situationDocumentBiz, IPendencyBiz pendencyBiz, IIndexFileBiz indexFileBiz, IIndexLogDataAccess indexLogDataAccess, IIndexLogXmlHelper indexLogXmlHelper, IIndexRestoreXmlHelper indexRestoreXmlHelper)
                                                                           : base(connectionHelper)
        {
            _fieldBiz = fieldBiz;
            _logDataAccess = logDataAccess;
            _queueBiz = queueBiz;
            _situationDocumentBiz = situationDocumentBiz;
            _pendencyBiz = pendencyBiz;
            _indexFileBiz = indexFileBiz;
            _indexLogDataAccess = indexLogDataAccess;
            _indexLogXmlHelper = indexLogXmlHelper;
            _indexRestoreXmlHelper = indexRestoreXmlHelper;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Reads rows by any mix of index, document type, queue, situation and pendency ids plus
        /// rowcount, through spGet_{code}_Idx; for application code ABC that is spGet_ABC_Idx. Null
        /// ids are passed as they are, so the procedure decides what a missing filter means. The
        /// result set arrives through the cCursor output.
        /// </summary>
        public DataTable Get(long? id, long? doctypeId, long? queueId, long? situationId, long? pendencyId, long? rowcount, string applicationCode)
        {   // Set DataBase Stored Procedure Name
            var stordProcedure = "spGet_{0}_Idx";
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int32, false);
            parameter.Add("docTypeId", ParameterDirection.Input, doctypeId, DbType.Int32, false);
            parameter.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32, false);
            parameter.Add("situationId", ParameterDirection.Input, situationId, DbType.Int32, false);
            parameter.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32, false);
            parameter.Add("rowcount", ParameterDirection.Input, rowcount, DbType.Int32, false);
            parameter.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            // This connection exists only for this call and is closed after the read.
            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode, CultureInfo.CurrentCulture), parameter);
            connection.Close();

            return dt;
        }

        /// <summary>
        /// Runs a paged search whose filter parameters come from FiltersHelper.Translate against
        /// AIndexEntity, then adds the paging bounds and the cursor. The type argument picks the
        /// System or Data variant of the procedure, and the total comes back in a TOTALRECORDS
        /// column on the returned rows.
        /// </summary>
        public DataTable Get(Filter filter, string applicationCode, ResultIndexType type, out int? count)
        {   // Set DataBase Stored Procedure Name
            var stordProcedure = "spGet_{0}_Index{1}";
            DataTable dt = null;
            ParameterCollection parameter = FiltersHelper.Translate(typeof(AIndexEntity), filter);
            // filter?. lets a null filter reach this point, in which case both paging bounds are
            // sent as null.
            parameter.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameter.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            parameter.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            // ResultIndexType.IndexSystem picks the System variant and every other value picks
            // Data. For code ABC these are spGet_ABC_IndexSystem and spGet_ABC_IndexData.
            dt = type == ResultIndexType.IndexSystem
                     ? connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode, "System"), parameter)
                     : connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode, "Data"), parameter);
            connection.Close();

            // The count is read from the first row's TOTALRECORDS, so the procedure must put that
            // column on each page. A null table or an empty page gives 0. Although count is
            // declared int?, it is never null on return.
            count = dt != null && dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["TOTALRECORDS"]) : 0;

            return dt;
        }

        /// <summary>
        /// Searches document text with one of four procedures chosen by freetext and isMydocument.
        /// For example, freetext true and isMydocument false gives spGet_{code}_DocumentFreetext,
        /// and both false gives spGet_{code}_DocumentFulltext. topRank and the user id pass through
        /// unchanged.
        /// </summary>
        public DataTable GetDocumentFullTextSearch(string key, string applicationCode, int userId, int applicationId, int topRank, bool isMydocument, bool freetext)
        {
            var sQuery = string.Empty;
            if (freetext)
            {
                sQuery = isMydocument ? "spGet_{0}_MyDocumentFreetext" : "spGet_{0}_DocumentFreetext";
            }
            else
            {
                sQuery = isMydocument ? "spGet_{0}_MyDocumentFulltext" : "spGet_{0}_DocumentFulltext";
            }

            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("key", ParameterDirection.Input, key, DbType.String, false);
            parameter.Add("topRank", ParameterDirection.Input, topRank, DbType.Int32, false);
            parameter.Add("currentUserId", ParameterDirection.Input, userId, DbType.Int32, false);
            // Only the non-personal searches take appId. The MyDocument procedures receive just
            // the key, topRank, the user and the cursor, so their parameter lists must stay in
            // step with this branch.
            if (!isMydocument)
            {
                parameter.Add("appId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            }
            parameter.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            dt = fenbetoConnection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, sQuery, applicationCode, CultureInfo.CurrentCulture),
                                     parameter);
            fenbetoConnection.Close();

            return dt;
        }


        /// <summary>
        /// Overload without field definitions or a connection. It forwards with a null connection
        /// to the overload that loads the fields itself, and that path opens and closes its own
        /// connection for the query.
        /// </summary>
        public DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, long? indexId, int applicationId,
                                        string applicationCode, int? userId, string listIds, bool showDeleted,
                                        string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
                                        string codFlowExecuteTask, out int count)
        {
            return GetFieldData(fieldDataCollection, indexId, applicationId, applicationCode, userId, listIds,
                                showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count, null);
        }

        /// <summary>
        /// Takes field definitions the caller already holds and forwards with a null connection.
        /// The query therefore runs on a connection opened just for it.
        /// </summary>
        public DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId,
                                        string applicationCode, int? userId, string listIds, bool showDeleted,
                                        string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
                                        string codFlowExecuteTask, out int count)
        {
            return GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, userId, listIds,
                                showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count, null);
        }

        /// <summary>
        /// Supplies allQueue and allDoc as false and reaches the full implementation, which is
        /// where a caller's connection, if given, is used.
        /// </summary>
        public DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId,
                                        string applicationCode, int? userId, string listIds, bool showDeleted,
                                        string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
                                        string codFlowExecuteTask, out int count, IFenbetoConnection currentConnection)
        {
            return GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, userId, listIds,
                                showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count, false, false, currentConnection);
        }


        /// <summary>
        /// Builds the parameters for spGet_{code}_IndexFieldData: one p-prefixed parameter per
        /// configured field, a fixed block of system columns, flow execution ids, the id list,
        /// paging and sorting. Values are matched by name against fieldDataCollection, and those
        /// absent become DBNull or null. The first result row carries TOTALRECORDS for count.
        /// fieldCollection must not be null, since it is enumerated directly.
        /// </summary>
        public DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId,
                                        string applicationCode, int? userId, string listIds, bool showDeleted,
                                        string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
                                        string codFlowExecuteTask, out int count, bool allQueue, bool allDoc, IFenbetoConnection currentConnection)
        {
            count = 0;
            var stordProcedure = "spGet_{0}_IndexFieldData";
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);

            // Parameter names follow field names, so a field CLIENT_NAME becomes pCLIENT_NAME. The
            // procedure's parameter names must match the application's field definitions exactly.
            foreach (FieldEntity field in fieldCollection)
            {
                // Matches the field name while ignoring case under the current culture. With a
                // null collection or no match, a new IndexFieldDataEntity is used, and the checks
                // below decide what it contributes.
                var value = fieldDataCollection?.Where(x => x.Name.Equals(field.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault() ??
                            new IndexFieldDataEntity();
                // An entry with no name, an empty value or the literal text "null" sends DBNull
                // typed as the field's own type. For example, Value "null" on a date field gives a
                // DateTime DBNull parameter.
                if (value == null || value.Name == null || string.IsNullOrEmpty(value.Value) || value.Value.Equals("null"))
                {
                    parameter.Add("p" + field.Name, ParameterDirection.Input, DBNull.Value, GetDbType(field.DataType),
                                  false);
                }
                else
                {
                    // A multi-select value is always passed as a string, whatever the field type.
                    // Otherwise GetDbType decides the type, and an unsupported DataType throws
                    // before the procedure runs.
                    parameter.Add("p" + field.Name, ParameterDirection.Input, value.Value,
                                    value.MultiSelect ? DbType.String : GetDbType(field.DataType), false);
                }
                // Fields whose Operator is 8 also get two parameters with _A and _B suffixes, read
                // by exact name. A field AMOUNT gets pAMOUNT_A from entry AMOUNT_A and pAMOUNT_B
                // from AMOUNT_B; a missing entry sends null.
                if (field.Operator == 8)
                {
                    parameter.Add("p" + field.Name + "_A", ParameterDirection.Input,
                                    findValue(fieldDataCollection, field.Name + "_A"),
                                    GetDbType(field.DataType), false);
                    parameter.Add("p" + field.Name + "_B", ParameterDirection.Input,
                                    findValue(fieldDataCollection, field.Name + "_B"),
                                    GetDbType(field.DataType), false);
                }
            }
            // The system columns below are always sent, each read through findValue by exact,
            // case-sensitive name. Here the id columns are typed String, whereas GetFieldDataId
            // types the same ids as Int32. The BLOCKED_WITH entry feeds pIdsBlockList.
            parameter.Add("pGROUPDOC_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "GROUPDOC_ID"), DbType.String, false);
            parameter.Add("pDOCTYPE_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "DOCTYPE_ID"), DbType.String, false);
            parameter.Add("pIDXQUEUE_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IDXQUEUE_ID"), DbType.String, false);
            parameter.Add("pIDXSITDOC_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IDXSITDOC_ID"), DbType.String, false);
            parameter.Add("pPNDRSN_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "PNDRSN_ID"), DbType.String, false);
            parameter.Add("pIdsBlockList", ParameterDirection.Input,
                            findValue(fieldDataCollection, "BLOCKED_WITH"), DbType.String, false);
            parameter.Add("pIND_MACHINE", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_MACHINE"), DbType.String, false);
            parameter.Add("pIND_BARCODE", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_BARCODE"), DbType.String, false);
            parameter.Add("pIND_IDENTIFIER", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_IDENTIFIER"), DbType.String, false);
            parameter.Add("pIND_PAGECOUNT", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_PAGECOUNT"), DbType.Int32, false);
            // Insert and update dates are sent as _A and _B pairs, whereas GetFieldDataId sends
            // one value for each date.
            parameter.Add("pIND_INSERTDATE_A", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_INSERTDATE_A"), DbType.DateTime, false);
            parameter.Add("pIND_INSERTDATE_B", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_INSERTDATE_B"), DbType.DateTime, false);
            parameter.Add("pIND_UPDATEDATE_A", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_UPDATEDATE_A"), DbType.DateTime, false);
            parameter.Add("pIND_UPDATEDATE_B", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_UPDATEDATE_B"), DbType.DateTime, false);
            parameter.Add("pIND_USINGDOC", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_USINGDOC"), DbType.Boolean, false);
            // The application id and showDeleted are always present; userId may be null, which the
            // true flag on its parameter allows.
            parameter.Add("pAPP_ID", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameter.Add("pCurrentUserId", ParameterDirection.Input, userId, DbType.Int32, true);
            parameter.Add("pIND_DELETED", ParameterDirection.Input, showDeleted, DbType.Boolean, false);
            parameter.Add("pIDXIMG_ALIASFILE", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IDXIMG_ALIASFILE"), DbType.String, false);
            parameter.Add("pIDXIMG_SIGNED", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IDXIMG_SIGNED"), DbType.String, true);
            // allQueue and allDoc are false on every path in this class except a direct call to
            // this overload.
            parameter.Add("AllQueue", ParameterDirection.Input, allQueue, DbType.Boolean, false);
            parameter.Add("AllDoc", ParameterDirection.Input, allDoc, DbType.Boolean, false);
            // These four parameter names carry an @ prefix, unlike the rest. An empty flow
            // execution or task id is turned into null, so an empty string never goes out as an
            // Int32 value.
            parameter.Add("@pCodFlowExecuteUid", ParameterDirection.Input, codFlowExecuteUid, DbType.String, true);
            parameter.Add("@pCodFlowExecuteId", ParameterDirection.Input,
                    string.IsNullOrEmpty(codFlowExecute) ? null : codFlowExecute, DbType.Int32, true);
            parameter.Add("@pCodFlowExecuteTaskUid", ParameterDirection.Input, codFlowExecuteTaskUid, DbType.String, true);
            parameter.Add("@pCodFlowExecuteTaskId", ParameterDirection.Input,
                    string.IsNullOrEmpty(codFlowExecuteTask) ? null : codFlowExecuteTask, DbType.Int32, true);


            // An empty or null listIds sends DBNull rather than an empty id list.
            if (string.IsNullOrEmpty(listIds))
            {
                parameter.Add("listIndexIds", ParameterDirection.Input, DBNull.Value, DbType.String, true);
            }
            else
            {
                parameter.Add("listIndexIds", ParameterDirection.Input, listIds, DbType.String, true);
            }
            parameter.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
             parameter.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
           

            // sort and sortDir pass through unchanged for the procedure to apply.
            parameter.Add("sortExpr", ParameterDirection.Input, sort, DbType.String, true);
            parameter.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            parameter.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            DataTable dt = null;

            // A supplied connection is used as is, already open and possibly inside the caller's
            // transaction. Only a connection taken here is opened, and later closed.
            IFenbetoConnection connection = currentConnection ?? ConnectionHelper.FenbetoConnection;
            if(currentConnection == null)
            {
                connection.Open();
            }
            dt = connection.Execute<DataTable>(dt, "p_Index",
                                               string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode,
                                                             CultureInfo.CurrentCulture), parameter);

            // The count is read before the owned connection is closed. A page of 20 rows whose
            // first TOTALRECORDS is 134 gives count 134, and a null or empty result gives 0.
            count = dt != null && dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["TOTALRECORDS"]) : 0;

            if (currentConnection == null)
            {
                connection.Close();
            }
            return dt;
        }

        /// <param name="showDeleted">Mostrar e listar documentos deletados na listagem</param>
        public DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, long? indexId, int applicationId,
                                        string applicationCode, int? userId, string listIds, bool showDeleted,
                                        string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
                                        string codFlowExecuteTask, out int count, IFenbetoConnection currentConnection)
        {
            // Loads the application's field definitions on the same connection the query will use,
            // then forwards. The snapshots taken by UpdateIndexDataFlow,
            // UpdateIndexDataVersionJoin and the status UpdateIndex pass through here with their
            // transaction's connection.
            FieldCollection fieldCollection = null;
            fieldCollection = _fieldBiz.GetByApplication(fieldCollection, applicationId, currentConnection);

            return GetFieldData(fieldDataCollection, fieldCollection, indexId, applicationId, applicationCode, userId,
                                listIds, showDeleted, sort, sortDir, filter, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out count, currentConnection);
        }

        /// <summary>
        /// Reads one document's field data through spGet_{code}_IndexFieldDataById. embed is sent
        /// as the embedded flag and is false when omitted. The save methods call this on their
        /// transaction's connection to capture the state before saving.
        /// </summary>
        public DataTable GetFieldData(long? indexId, int applicationId, string applicationCode, int? userId, IFenbetoConnection currentConnection, bool? embed = false)
        {
            var stordProcedure = "spGet_{0}_IndexFieldDataById";
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameter.Add("pAPP_ID", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameter.Add("pCurrentUserId", ParameterDirection.Input, userId, DbType.Int32, false);
            parameter.Add("embedded", ParameterDirection.Input, embed, DbType.Boolean, false);
            parameter.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            DataTable dt = null;
            // The same ownership rule as the list query applies: a caller's connection is neither
            // opened nor closed here.
            IFenbetoConnection connection = currentConnection ?? ConnectionHelper.FenbetoConnection;
            if (currentConnection == null)
            {
                connection.Open();
            }
            dt = connection.Execute<DataTable>(dt, "p_Index",
                                               string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode,
                                                             CultureInfo.CurrentCulture), parameter);
            if (currentConnection == null)
            {
                connection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Has the same shape as the by-id read, but runs spGet_{code}_IndexFieldDataService,
        /// requires a non-null user id and sends no embedded flag.
        /// </summary>
        public DataTable GetFieldDataForService(long? indexId, int applicationId, string applicationCode, int userId, IFenbetoConnection currentConnection)
        {
            var stordProcedure = "spGet_{0}_IndexFieldDataService";
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameter.Add("pAPP_ID", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameter.Add("pCurrentUserId", ParameterDirection.Input, userId, DbType.Int32, false);
            parameter.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            DataTable dt = null;
            IFenbetoConnection connection = currentConnection ?? ConnectionHelper.FenbetoConnection;
            if (currentConnection == null)
            {
                connection.Open();
            }
            dt = connection.Execute<DataTable>(dt, "p_Index",
                                               string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode,
                                                             CultureInfo.CurrentCulture), parameter);
            if (currentConnection == null)
            {
                connection.Close();
            }
            return dt;
        }
        

        /// <summary>
        /// Looks up documents matching the given field values through
        /// spGet_{code}_IndexFieldDataId, passing topValue as the top parameter. IND_ID is taken
        /// from the collection, not from an argument.
        /// </summary>
        public DataTable GetFieldDataId(IndexFieldDataCollection fieldDataCollection, int applicationId,
                                        string applicationCode, int userId, int topValue)
        {
            FieldCollection fieldCollection = null;
            fieldCollection = _fieldBiz.GetByApplication(fieldCollection, applicationId);
            // With no field definitions, no search is made and the method returns null rather than
            // an empty table, so callers must check for null.
            if (fieldCollection.Count == 0) return null;

            var stordProcedure = "spGet_{0}_IndexFieldDataId";
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input,
                          findValue(fieldDataCollection, "IND_ID"), DbType.Int64, false);
            foreach (FieldEntity field in fieldCollection)
            {
                // Unlike GetFieldData, only an entry without a name sends DBNull here. An empty or
                // "null" value is sent as it stands.
                var value = fieldDataCollection?.Where(x => x.Name.Equals(field.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault() ??
                            new IndexFieldDataEntity();
                if (value == null || value.Name == null)
                {
                    parameter.Add("p" + field.Name, ParameterDirection.Input, DBNull.Value, GetDbType(field.DataType),
                                  false);
                }
                else
                {
                    parameter.Add("p" + field.Name, ParameterDirection.Input, value.Value,
                                  value.MultiSelect ? DbType.String : GetDbType(field.DataType), false);
                }
                if (field.Operator == 8)
                {
                    parameter.Add("p" + field.Name + "_A", ParameterDirection.Input,
                                    findValue(fieldDataCollection, field.Name + "_A"),
                                    GetDbType(field.DataType), false);
                    parameter.Add("p" + field.Name + "_B", ParameterDirection.Input,
                                    findValue(fieldDataCollection, field.Name + "_B"),
                                    GetDbType(field.DataType), false);
                }
            }

            // In this query the id columns are typed Int32 and each date is a single value. There
            // are no flow, paging, sort or cursor parameters, and listIndexIds is always DBNull.
            parameter.Add("pGROUPDOC_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "GROUPDOC_ID"), DbType.Int32, false);
            parameter.Add("pDOCTYPE_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "DOCTYPE_ID"), DbType.Int32, false);
            parameter.Add("pIDXQUEUE_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IDXQUEUE_ID"), DbType.Int32, false);
            parameter.Add("pIDXSITDOC_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IDXSITDOC_ID"), DbType.Int32, false);
            parameter.Add("pPNDRSN_ID", ParameterDirection.Input,
                            findValue(fieldDataCollection, "PNDRSN_ID"), DbType.Int32, false);
            parameter.Add("pIND_MACHINE", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_MACHINE"), DbType.String, false);
            parameter.Add("pIND_BARCODE", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_BARCODE"), DbType.String, false);
            parameter.Add("pIND_PAGECOUNT", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_PAGECOUNT"), DbType.Int32, false);
            parameter.Add("pIND_INSERTDATE", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_INSERTDATE"), DbType.DateTime, false);
            parameter.Add("pIND_UPDATEDATE", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_UPDATEDATE"), DbType.DateTime, false);
            parameter.Add("pIND_USINGDOC", ParameterDirection.Input,
                            findValue(fieldDataCollection, "IND_USINGDOC"), DbType.Boolean, false);
            parameter.Add("pAPP_ID", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameter.Add("pCurrentUserId", ParameterDirection.Input, userId, DbType.Int32, false);
            parameter.Add("listIndexIds", ParameterDirection.Input, DBNull.Value, DbType.String, true);
            parameter.Add("top", ParameterDirection.Input, topValue, DbType.Int32, true);

            DataTable dt = null;

            // The field definitions above were read without a connection argument, so only this
            // search uses the connection opened here.
            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode, CultureInfo.CurrentCulture), parameter);
            connection.Close();

            return dt;
        }

        /// <summary>
        /// Returns the Value of the entry whose Name equals name exactly, using an ordinal,
        /// case-sensitive comparison, unlike the case-insensitive match for configured fields. If
        /// the entry found, or the new entity used when there is none, has no Name, the result is
        /// null.
        /// </summary>
        private string findValue(IndexFieldDataCollection fieldDataCollection, string name)
        {
            var value = fieldDataCollection?.Where(x => x.Name.Equals(name)).FirstOrDefault() ??
                        new IndexFieldDataEntity();
            return value == null || value.Name == null ? null : value.Value;
        }

        /// <summary>
        /// Forwards with no connection, so the delete runs in a transaction of its own.
        /// </summary>
        public void Delete(long id, string applicationCode, bool permanent, UserLoggedEntity currentUser, LogTypes logType, string xmlLog, CommonLogInformation commonLogInformation)
        {
            Delete(id, applicationCode, permanent, currentUser, logType, xmlLog, null, commonLogInformation);
        }

        /// <summary>
        /// Deletes a document through spDel_Idx, keyed by id and application code. permanent is
        /// passed to the procedure, and only a non-permanent delete writes a log entry with xmlLog.
        /// With a caller connection, the caller must have it open and owns commit and rollback.
        /// With none, this method opens a connection, runs both steps in a ReadCommitted
        /// transaction and closes it.
        /// </summary>
        public void Delete(long id, string applicationCode, bool permanent, UserLoggedEntity currentUser, LogTypes logType, string xmlLog, IFenbetoConnection connection, CommonLogInformation commonLogInformation)
        {
            // Captured once, so the catch and finally blocks roll back and close only a connection
            // created here, never the caller's.
            bool autoTransaction = connection == null;
            int nrows = 0;

            var storedProcedure = "spDel_Idx";
            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int64, false);
            parameter.Add("permanent", ParameterDirection.Input, permanent, DbType.Boolean, false);
            parameter.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);
            if (autoTransaction)
            {
                connection = ConnectionHelper.FenbetoConnection;
            }
            try
            {
                if (autoTransaction)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                // The affected-row count is kept but not checked, so a missing document does not
                // raise an error here.
                nrows = connection.Execute<int>(nrows, "p_Index", storedProcedure, parameter);
                if (!permanent)
                {
                    // The log goes through the same connection, so when this method owns the
                    // transaction a failed log insert rolls the delete back too.
                    _logDataAccess.Insert(id, currentUser.Id, applicationCode, xmlLog, connection, logType, currentUser.AssumedUserId, commonLogInformation);
                }
                if (autoTransaction)
                {
                    connection.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                if (autoTransaction)
                {
                    connection.RollbackTransaction();
                }
                // Any failure becomes a FenbetoCustomException with code NotSpecified carrying
                // only the original message. A caller's transaction is left for the caller to roll
                // back.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                if (autoTransaction)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Undeletes a document with spRestore_Idx, builds the restore XML through
        /// _indexRestoreXmlHelper on the same connection, and logs it as RestoreDocument. All of
        /// this runs in one ReadCommitted transaction that this method always owns.
        /// </summary>
        public void Restore(long id, int applicationId, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            int nrows = 0;
            var storedProcedure = "spRestore_Idx";
            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int64, false);
            parameter.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);

            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                nrows = connection.Execute<int>(nrows, "p_Index", storedProcedure, parameter);

                // Generated after the procedure so the XML reads the restored record inside the
                // still-open transaction.
                var indexRestoreXml = _indexRestoreXmlHelper.GenerateIndexRestoreXml(id, applicationId, applicationCode, connection);

                _logDataAccess.Insert(id, currentUser.Id, applicationCode, indexRestoreXml, connection, LogTypes.RestoreDocument, currentUser.AssumedUserId, commonLogInformation);

                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                // Rolls back both the restore and any partial log before rethrowing with the
                // original message only.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Asks spGet_{code}_IndexByPermission whether the user holds permissionId on the document,
        /// and returns the isPermittedIndexId output. A null isSilent sends neither channel flag,
        /// true adds isIntegration and false adds isWeb.
        /// </summary>
        public bool GetDocumentByPermission(long? indexId, int applicationId, string applicationCode, int? userId, int permissionId, bool? isSilent)
        {
            var stordProcedure = "spGet_{0}_IndexByPermission";

            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameter.Add("pAPP_ID", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameter.Add("pCurrentUserId", ParameterDirection.Input, userId, DbType.Int32, false);
            parameter.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, false);
            parameter.Add("isPermittedIndexId", ParameterDirection.Output, DBNull.Value, DbType.Boolean, false);
            // The else belongs to the inner if, so it runs only when isSilent is false.
            if (isSilent != null)
                if (isSilent == true)
                    parameter.Add("isIntegration", ParameterDirection.Input, true, DbType.Boolean, false);
                else
                    parameter.Add("isWeb", ParameterDirection.Input, true, DbType.Boolean, false);
            
            DataTable dt = null;
            var connection = ConnectionHelper.FenbetoConnection;

            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index",
                                               string.Format(CultureInfo.CurrentCulture, stordProcedure, applicationCode,
                                                             CultureInfo.CurrentCulture), parameter);

            // The output must be read before Close. A DBNull output would make this cast throw
            // InvalidCastException.
            var returnValue = (bool)connection.OutputParameters["isPermittedIndexId"].Value;
            connection.Close();

            return returnValue;
        }

        /// <summary>
        /// Forwards with no connection, so the save opens, commits and closes its own transaction.
        /// </summary>
        public long SaveIndexSystem(IndexSystemInputEntity index, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            return SaveIndexSystem(index, applicationId, applicationCode, currentUser, logType, null, commonLogInformation);
        }

        /// <summary>
        /// Inserts or updates a document's system record, then its field values, its source files
        /// and a log entry, all on one connection. When connection is null the sequence runs in a
        /// ReadCommitted transaction owned here; otherwise the caller must supply it open and
        /// handle commit and rollback. Returns the document id. On insert that id comes back
        /// through the indexId InputOutput parameter and is also written into index.Id.
        /// </summary>
        public long SaveIndexSystem(IndexSystemInputEntity index, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation)
        {
            // Equals(null) on a nullable is true when Id has no value, so a null Id means insert
            // mode. An Id of 0 is not insert mode, though no old data is read for it.
            bool isInsertMode = index.Id.Equals(null);
            var storedProcedure = "spSave_{0}_IdxSystem";
            int nrows = 0;

            var parameter = new ParameterCollection();
            // InputOutput: the given id, possibly null, goes in, and the id the procedure sets
            // comes back out.
            parameter.Add("indexId", ParameterDirection.InputOutput, index.Id, DbType.Int64, false);
            parameter.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameter.Add("typeId", ParameterDirection.Input, index.TypeId, DbType.Int32, false);
            parameter.Add("documentTypeId", ParameterDirection.Input, index.DocumentTypeId, DbType.Int32, false);
            parameter.Add("queueId", ParameterDirection.Input, index.QueueId, DbType.Int32, false);
            parameter.Add("situationId", ParameterDirection.Input, index.SituationId, DbType.Int32, false);
            parameter.Add("pendencyId", ParameterDirection.Input, index.PendencyId, DbType.Int32, false);
            parameter.Add("indexSystemMachine", ParameterDirection.Input, index.Machine, DbType.String, false);
            parameter.Add("indexSystemBarCode", ParameterDirection.Input, index.BarCode, DbType.String, false);
            parameter.Add("indexSystemIdentify", ParameterDirection.Input, index.Identify, DbType.String, false);
            parameter.Add("usingDoc", ParameterDirection.Input, index.UsingDoc, DbType.Boolean, false);

            var autoTransaction = connection == null;
            if (autoTransaction)
            {
                connection = ConnectionHelper.FenbetoConnection;
            }
            try
            {

                if (autoTransaction)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                DataTable indexData = null;

                // The old field data is read before the save so the log can compare before and
                // after. A null or zero id skips this, and indexData stays null. The null and
                // HasValue tests check the same thing.
                if (index.Id != null && index.Id.HasValue)
                {
                    if (index.Id.Value != 0)
                    {
                        indexData = GetFieldData(index.Id.Value, applicationId, applicationCode, currentUser.Id, connection, false);
                    }
                }
                // The procedure name takes only the application code, so code ABC gives
                // spSave_ABC_IdxSystem.
                nrows = connection.Execute<int>(nrows, "p_Index", string.Format(CultureInfo.CurrentCulture, storedProcedure, applicationCode), parameter);
                // The output replaces index.Id only when it is present and non-empty. A DBNull
                // output turns into an empty string here and leaves index.Id unchanged.
                if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["indexId"].Value.ToString()))
                {
                    index.Id = Convert.ToInt64(connection.OutputParameters["indexId"].Value.ToString(), CultureInfo.CurrentCulture);
                }
                if (index.GetFieldDataCollection != null)
                {
                    // Field values are saved against the id just resolved. If index.Id is still
                    // null at this point, .Value throws and the owned transaction rolls back.
                    SaveFieldData(index.GetFieldDataCollection, index.Id.Value, applicationId, applicationCode, connection);
                }

                if (index.GetSourceFileCollection != null)
                {
                    if (index.GetSourceFileCollection.Count > 0)
                    {
                        // Files are added only when the collection has entries. RemoveSource
                        // defaults to true when unset.
                        _indexFileBiz.AddFiles(index.Id.Value, index.GetSourceFileCollection, applicationId, applicationCode,
                                                index.RemoveSource.HasValue ? index.RemoveSource.Value : true, currentUser, connection, logType, null, commonLogInformation);
                    }
                }

                // For a service import that updates an existing document, the field values are
                // cleared after being saved. The log built below then holds only the queue,
                // situation and pendency entries.
                if (logType == LogTypes.ServiceImport && !isInsertMode)
                {
                    index.GetFieldDataCollection?.Clear();
                }


                // Ensures there is a collection to receive the three status entries, whether or
                // not the caller sent fields.
                if (index.GetFieldDataCollection == null)
                {
                    index.SetFieldDataCollection(new IndexFieldDataCollection());
                }

                // These lookups use the same connection, so they see state inside this
                // transaction.
                var queue = _queueBiz.Get(new QueueEntity(), index.QueueId, currentUser.Id, connection);
                var situation = _situationDocumentBiz.Get(new SituationDocumentEntity(), index.SituationId, null, currentUser.Id, connection);
                var pendency = _pendencyBiz.Get(new PendencyEntity(), index.PendencyId, null, currentUser, connection);
                string na = "N/A";

                // These entries are added to the caller's own index object and stay there after
                // return. Each holds the id as text plus the alias, or "N/A" when the lookup
                // returned null; for example, queue 12 with alias Triage becomes IDXQUEUE_ID,
                // "12", Triage.
                index.GetFieldDataCollection.Add("IDXQUEUE_ID", index.QueueId.ToString(), queue == null ? na : queue.Alias);
                index.GetFieldDataCollection.Add("IDXSITDOC_ID", index.SituationId.ToString(), situation == null ? na : situation.Alias);
                index.GetFieldDataCollection.Add("PNDRSN_ID", index.PendencyId.ToString(), pendency == null ? na : pendency.Alias);

                // The log receives the new index entity, the snapshot read before the save, and
                // the assumed user from currentUser.
                _indexLogDataAccess.Insert(index.Id.Value, currentUser.Id, applicationCode, null, index, connection,
                                logType, indexData, currentUser.AssumedUserId, commonLogInformation);

                if (autoTransaction)
                {
                    connection.CommitTransaction();
                }

                return index.Id.Value;
            }
            catch (Exception ex)
            {
                if (autoTransaction)
                {
                    connection.RollbackTransaction();
                }
                // Unlike Delete, the wrapped message is ex.ToString(), which includes the
                // exception type, inner exceptions and stack trace.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                if (autoTransaction)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as the UserLoggedEntity overload, but takes the acting and
        /// assumed user ids directly. The file, queue, situation and pendency calls use their
        /// id-based overloads, and AddFiles receives null where the other overload passes logType.
        /// </summary>
        public long SaveIndexSystem(IndexSystemInputEntity index, int applicationId, string applicationCode, int userId, int? userAssumeId, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation)
        {
            bool isInsertMode = index.Id.Equals(null);
            var storedProcedure = "spSave_{0}_IdxSystem";
            int nrows = 0;

            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.InputOutput, index.Id, DbType.Int64, false);
            parameter.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameter.Add("typeId", ParameterDirection.Input, index.TypeId, DbType.Int32, false);
            parameter.Add("documentTypeId", ParameterDirection.Input, index.DocumentTypeId, DbType.Int32, false);
            parameter.Add("queueId", ParameterDirection.Input, index.QueueId, DbType.Int32, false);
            parameter.Add("situationId", ParameterDirection.Input, index.SituationId, DbType.Int32, false);
            parameter.Add("pendencyId", ParameterDirection.Input, index.PendencyId, DbType.Int32, false);
            parameter.Add("indexSystemMachine", ParameterDirection.Input, index.Machine, DbType.String, false);
            parameter.Add("indexSystemBarCode", ParameterDirection.Input, index.BarCode, DbType.String, false);
            parameter.Add("indexSystemIdentify", ParameterDirection.Input, index.Identify, DbType.String, false);
            parameter.Add("usingDoc", ParameterDirection.Input, index.UsingDoc, DbType.Boolean, false);

            var autoTransaction = connection == null;
            if (autoTransaction)
            {
                connection = ConnectionHelper.FenbetoConnection;
            }
            try
            {

                if (autoTransaction)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                DataTable indexData = null;

                // As in the other overload, a null or zero id skips the before-save read, and the
                // log then gets null old data.
                if (index.Id != null && index.Id.HasValue)
                {
                    if (index.Id.Value != 0)
                    {
                        indexData = GetFieldData(index.Id.Value, applicationId, applicationCode, userId, connection, false);
                    }
                }
                nrows = connection.Execute<int>(nrows, "p_Index", string.Format(CultureInfo.CurrentCulture, storedProcedure, applicationCode), parameter);
                if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["indexId"].Value.ToString()))
                {
                    index.Id = Convert.ToInt64(connection.OutputParameters["indexId"].Value.ToString(), CultureInfo.CurrentCulture);
                }
                if (index.GetFieldDataCollection != null)
                {
                    SaveFieldData(index.GetFieldDataCollection, index.Id.Value, applicationId, applicationCode, connection);
                }

                if (index.GetSourceFileCollection != null)
                {
                    if (index.GetSourceFileCollection.Count > 0)
                    {
                        _indexFileBiz.AddFiles(index.Id.Value, index.GetSourceFileCollection, applicationId, applicationCode,
                                                index.RemoveSource.HasValue ? index.RemoveSource.Value : true, userId, userAssumeId, connection, null, null, commonLogInformation);
                    }
                }

                // The same service-import rule applies: an update keeps only the three status
                // entries for the log.
                if (logType == LogTypes.ServiceImport && !isInsertMode)
                {
                    index.GetFieldDataCollection?.Clear();
                }


                if (index.GetFieldDataCollection == null)
                {
                    index.SetFieldDataCollection(new IndexFieldDataCollection());
                }

                var queue = _queueBiz.Get(new QueueEntity(), index.QueueId, userId, connection);
                var situation = _situationDocumentBiz.Get(new SituationDocumentEntity(), index.SituationId, null, userId, connection);
                var pendency = _pendencyBiz.Get(new PendencyEntity(), index.PendencyId, null, userId, connection);
                string na = "N/A";

                index.GetFieldDataCollection.Add("IDXQUEUE_ID", index.QueueId.ToString(), queue == null ? na : queue.Alias);
                index.GetFieldDataCollection.Add("IDXSITDOC_ID", index.SituationId.ToString(), situation == null ? na : situation.Alias);
                index.GetFieldDataCollection.Add("PNDRSN_ID", index.PendencyId.ToString(), pendency == null ? na : pendency.Alias);
                // Logged with userAssumeId as given; null means no assumed user is recorded by
                // this call.
                _indexLogDataAccess.Insert(index.Id.Value, userId, applicationCode, null, index, connection,
                                logType, indexData, userAssumeId, commonLogInformation);

                if (autoTransaction)
                {
                    connection.CommitTransaction();
                }

                return index.Id.Value;
            }
            catch (Exception ex)
            {
                if (autoTransaction)
                {
                    connection.RollbackTransaction();
                }
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                if (autoTransaction)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Writes one document's field values through spSave_{code}_IdxFieldData on the caller's
        /// connection, which must already be open; this method never opens, commits or closes it.
        /// Only entries whose name matches a configured field exactly become parameters, so unknown
        /// names are dropped without error. Any failure, including an unparsable date or an
        /// unsupported data type, is rethrown as a FenbetoCustomException with code NotSpecifield
        /// and the full exception text.
        /// </summary>
        private void SaveFieldData(IndexFieldDataCollection fieldDataCollection, long indexId, int applicationId, string applicationCode, IFenbetoConnection connection)
        {
            try
            {
                var storedProcedure = "spSave_{0}_IdxFieldData";
                FieldCollection fieldCollection = null;
                // Definitions are read on the same connection so they come from inside the
                // caller's transaction.
                fieldCollection = _fieldBiz.GetByApplication(fieldCollection, applicationId, connection);

                DataTable dt = null;
                ParameterCollection parameter = new ParameterCollection();
                parameter.Add("indexId", ParameterDirection.InputOutput, indexId, DbType.Int64, true);

                foreach (var item in fieldDataCollection)
                {
                    // Uses an exact, case-sensitive match, stricter than the case-insensitive
                    // lookup in GetFieldData.
                    var field = (from x in fieldCollection where x.Name.Equals(item.Name) select x).FirstOrDefault();
                    if (field != null)
                    {
                        var type = GetDbType(field.DataType);

                        // Date values arrive as text and are parsed here. GetDbType only yields
                        // DateTime, but the check also covers Date and DateTime2.
                        if (type == DbType.Date || type == DbType.DateTime || type == DbType.DateTime2)
                        {
                            // If the DateCulture app setting is present and non-empty, it fixes
                            // how dates are read; otherwise the current culture is used. The same
                            // text can therefore give a different day on a server configured with
                            // a day-first culture than on one with a month-first culture.
                            string culture = ConfigurationManager.AppSettings["DateCulture"] != null ? ConfigurationManager.AppSettings["DateCulture"] : CultureInfo.CurrentCulture.ToString();
                            if (string.IsNullOrEmpty(culture))
                            {
                                culture = CultureInfo.CurrentCulture.ToString();
                            }
                            
                            // A culture name in the setting that the runtime does not know throws
                            // CultureNotFoundException, which the catch wraps.
                            var cultureInfo = new CultureInfo(culture);
                            // Empty text sends a null DateTime?. Text that does not parse in the
                            // chosen culture throws FormatException and aborts the save.
                            parameter.Add("p" + item.Name, ParameterDirection.Input, (string.IsNullOrEmpty(item.Value) ? (DateTime?)null : Convert.ToDateTime(item.Value, cultureInfo)), GetDbType(field.DataType), false);
                        }
                        else if (type == DbType.Boolean && !string.IsNullOrEmpty(item.Value))
                        {
                            // The accepted true words, compared ignoring case, are sim, s, true,
                            // yes, y and 1. Any other non-empty text, such as "no", "false" or
                            // "2", sends false.
                            bool zReturn = item.Value.Equals("sim", StringComparison.CurrentCultureIgnoreCase) || item.Value.Equals("s", StringComparison.CurrentCultureIgnoreCase)
                            || item.Value.Equals("true", StringComparison.CurrentCultureIgnoreCase) || item.Value.Equals("yes", StringComparison.CurrentCultureIgnoreCase)
                            || item.Value.Equals("y", StringComparison.CurrentCultureIgnoreCase) || item.Value.Equals("1", StringComparison.CurrentCultureIgnoreCase);

                            parameter.Add("p" + item.Name, ParameterDirection.Input, zReturn,
                                GetDbType(field.DataType), false);
                        }
                        else
                        {
                            // Empty text becomes null, and that includes a Boolean field, since an
                            // empty value skips the branch above. Other values are sent as their
                            // text with the field's DbType.
                            parameter.Add("p" + item.Name, ParameterDirection.Input, (string.IsNullOrEmpty(item.Value) ? null : item.Value), GetDbType(field.DataType), false);
                        }
                    }
                }

                // Runs on the passed connection, so these writes join whatever transaction the
                // caller began.
                dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, storedProcedure, applicationCode), parameter);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecifield", ex.ToString());
            }
        }

        /// <summary>
        /// Moves a document to a new queue, situation and pendency with spUpd_{code}_IdxStatus,
        /// saves any field values sent with it, and logs the change against the field data read
        /// beforehand. All steps run in one ReadCommitted transaction owned here.
        /// </summary>
        public void UpdateIndexDataFlow(IndexDataFlowUpdateEntity index, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            var storedProcedure = "spUpd_{0}_IdxStatus";
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, index.Id, DbType.Int32, false);
            parameter.Add("queueId", ParameterDirection.Input, index.QueueId, DbType.Int32, false);
            parameter.Add("situationId", ParameterDirection.Input, index.SituationId, DbType.Int32, false);
            parameter.Add("pendencyId", ParameterDirection.Input, index.PendencyId, DbType.Int32, false);

            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                DataTable indexData = null;

                // An Id of 0 skips the snapshot, and the log then receives null old data.
                if (index.Id != 0)
                {
                    int count = 0;
                    // The snapshot includes deleted documents and sends no field filters, because
                    // the field collection argument is null. It goes through the overload that
                    // loads field definitions on this connection, so the read sits inside the
                    // transaction.
                    indexData = GetFieldData(null, index.Id, index.ApplicationId, applicationCode, currentUser.Id, null, true, null, null, null, null, null, null, null, out count, connection);
                }
                dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, storedProcedure, applicationCode), parameter);
                // Field values are saved only when at least one is given; an empty or null
                // collection leaves them untouched.
                if (index.GetFieldDataCollection != null && index.GetFieldDataCollection.Count > 0)
                {
                    SaveFieldData(index.GetFieldDataCollection, index.Id, index.ApplicationId, applicationCode, connection);
                }

                _indexLogDataAccess.Insert(index.Id, currentUser.Id, applicationCode, null, index, connection,
                                logType, indexData, currentUser.AssumedUserId, commonLogInformation);

                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Same as the overload above, with the acting and assumed user ids passed directly instead
        /// of a UserLoggedEntity.
        /// </summary>
        public void UpdateIndexDataFlow(IndexDataFlowUpdateEntity index, string applicationCode, int userId, int? userAssumeId, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            var storedProcedure = "spUpd_{0}_IdxStatus";
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, index.Id, DbType.Int32, false);
            parameter.Add("queueId", ParameterDirection.Input, index.QueueId, DbType.Int32, false);
            parameter.Add("situationId", ParameterDirection.Input, index.SituationId, DbType.Int32, false);
            parameter.Add("pendencyId", ParameterDirection.Input, index.PendencyId, DbType.Int32, false);

            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                DataTable indexData = null;

                if (index.Id != 0)
                {
                    int count = 0;
                    indexData = GetFieldData(null, index.Id, index.ApplicationId, applicationCode, userId, null, true, null, null, null, null, null, null, null, out count, connection);
                }
                dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, storedProcedure, applicationCode), parameter);
                if (index.GetFieldDataCollection != null && index.GetFieldDataCollection.Count > 0)
                {
                    SaveFieldData(index.GetFieldDataCollection, index.Id, index.ApplicationId, applicationCode, connection);
                }

                _indexLogDataAccess.Insert(index.Id, userId, applicationCode, null, index, connection,
                                logType, indexData, userAssumeId, commonLogInformation);

                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Runs the same status update, field save and log as UpdateIndexDataFlow, but entirely on
        /// the caller's connection. It does not open, begin, commit, roll back or close anything,
        /// so the caller must hold an open connection and undo its own work when this throws.
        /// </summary>
        public void UpdateIndexDataVersionJoin(IndexDataFlowUpdateEntity index, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation)
        {
            var storedProcedure = "spUpd_{0}_IdxStatus";
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, index.Id, DbType.Int32, false);
            parameter.Add("queueId", ParameterDirection.Input, index.QueueId, DbType.Int32, false);
            parameter.Add("situationId", ParameterDirection.Input, index.SituationId, DbType.Int32, false);
            parameter.Add("pendencyId", ParameterDirection.Input, index.PendencyId, DbType.Int32, false);

            try
            {
                DataTable indexData = null;

                if (index.Id != 0)
                {
                    int count = 0;
                    indexData = GetFieldData(null, index.Id, index.ApplicationId, applicationCode, currentUser.Id, null, true, null, null, null, null, null, null, null, out count, connection);
                }
                dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, storedProcedure, applicationCode), parameter);
                if (index.GetFieldDataCollection != null && index.GetFieldDataCollection.Count > 0)
                {
                    SaveFieldData(index.GetFieldDataCollection, index.Id, index.ApplicationId, applicationCode, connection);
                }

                _indexLogDataAccess.Insert(index.Id, currentUser.Id, applicationCode, null, index, connection,
                                logType, indexData, currentUser.AssumedUserId, commonLogInformation);
            }
            catch (Exception ex)
            {
                // Only the message survives the wrap, and rolling back is left to the caller.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Sets one column of one document through spUpdateIndexDataSingleField, naming the table
        /// and field directly, then logs the change with no XML. Each non-null typed value adds its
        /// own parameter. pfieldTypeName names the last one added, checked in the order string,
        /// DateTime, decimal, bool, double.
        /// </summary>
        public void UpdateIndex(long id, string applicationCode, string applicationTableName, string fieldName, string fieldString, DateTime? fieldDateTime, decimal? fieldDecimal, bool? fieldBoolean, double? fieldDouble,
                                UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            var storedProcedure = "spUpdateIndexDataSingleField";
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("pIndexId", ParameterDirection.Input, id, DbType.Int64, false);
            parameter.Add("pApplicationTableName", ParameterDirection.Input, applicationTableName, DbType.String, false);
            parameter.Add("pFieldName", ParameterDirection.Input, fieldName, DbType.String, false);

            // If every value is null or empty, pfieldTypeName is sent as an empty string and no
            // value parameter is added. With fieldString "A" and fieldDecimal 2.5, both parameters
            // go out and the type name is fieldDecimal.
            string fieldType = string.Empty;
            if (!string.IsNullOrEmpty(fieldString))
            {
                parameter.Add("pFieldString", ParameterDirection.Input, fieldString, DbType.String, true);
                fieldType = "fieldString";
            }

            if (fieldDateTime != null)
            {
                parameter.Add("pFieldDateTime", ParameterDirection.Input, fieldDateTime.Value, DbType.DateTime, true);
                fieldType = "fieldDateTime";
            }

            if (fieldDecimal != null)
            {
                parameter.Add("pFieldDecimal", ParameterDirection.Input, fieldDecimal, DbType.Decimal, true);
                fieldType = "fieldDecimal";
            }

            if (fieldBoolean != null)
            {
                parameter.Add("pFieldBoolean", ParameterDirection.Input, fieldBoolean, DbType.Boolean, true);
                fieldType = "fieldBoolean";
            }

            if (fieldDouble != null)
            {
                parameter.Add("pFieldDouble", ParameterDirection.Input, fieldDouble, DbType.Double, true);
                fieldType = "fieldDouble";
            }

            parameter.Add("pfieldTypeName", ParameterDirection.Input, fieldType, DbType.String, false);

            // No transaction is begun here, unlike the status overload of UpdateIndex; the update
            // and the log insert share only the connection.
            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", storedProcedure, parameter);
            _indexLogDataAccess.Insert(id, currentUser.Id, applicationCode, null, connection, logType, currentUser.AssumedUserId, commonLogInformation);
            connection.Close();
        }

        /// <summary>
        /// Moves a document to the given queue, situation and pendency and logs XML built by
        /// _indexLogXmlHelper from the new status and the field data read before the update, all in
        /// one transaction owned here. currentUser must be a UserLoggedEntity at runtime, since the
        /// casts below throw otherwise. Because those casts sit inside the try, such a failure
        /// rolls the update back.
        /// </summary>
        public void UpdateIndex(long id, int queueId, int situationId, int pendencyId,
                                int applicationId, string applicationCode, AUserEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation)
        {
            var storedProcedure = "spUpd_{0}_IdxStatus";
            string xmlLog = null;
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int64, false);
            parameter.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32, false);
            parameter.Add("situationId", ParameterDirection.Input, situationId, DbType.Int32, false);
            parameter.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32, false);

            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                int count = 0;
                // The snapshot is taken before the update, on the transaction's connection, so the
                // XML can show the old values.
                DataTable oldIndexData = GetFieldData(null, id, applicationId, applicationCode, currentUser.Id, null, true, null, null, null, null, null, null, null, out count, connection);
                dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, storedProcedure, applicationCode), parameter);

                // A minimal index entity holding only the id, the application and the three status
                // entries is built for the XML helper. No field values are saved by this method.
                IndexSystemInputEntity index = new IndexSystemInputEntity();
                IndexFieldDataCollection fieldDataCollection = new IndexFieldDataCollection();

                index.Id = id; //Recebe o documento que deverá ser atualizado.
                index.ApplicationCode = applicationCode;
                index.ApplicationId = applicationId;

                //Necessita de informações atualizadas para editar o xml de log.
                var queue = _queueBiz.Get(new QueueEntity(), queueId, currentUser.Id);
                // These lookups get no connection argument, unlike the ones in SaveIndexSystem.
                var situation = _situationDocumentBiz.Get(new SituationDocumentEntity(), situationId, null, currentUser.Id);
                var pendency = _pendencyBiz.Get(new PendencyEntity(), pendencyId, null, (UserLoggedEntity)currentUser);
                string na = "N/A";
                fieldDataCollection.Add("IDXQUEUE_ID", queueId.ToString(), queue == null ? na : queue.Alias);
                fieldDataCollection.Add("IDXSITDOC_ID", situationId.ToString(), situation == null ? na : situation.Alias);
                fieldDataCollection.Add("PNDRSN_ID", pendencyId.ToString(), pendency == null ? na : pendency.Alias);

                index.SetFieldDataCollection(fieldDataCollection);

                // For a ServiceConvert log, the document's current files are copied into the
                // entity too, each added with false as the last argument, so the XML covers them.
                if (logType == LogTypes.ServiceConvert)
                {
                    IndexSourceFileCollection fileCollection = new IndexSourceFileCollection();
                    foreach (IndexFileEntity file in _indexFileBiz.GetByIndex(new IndexFileCollection(), id, applicationId, applicationCode, ResultType.Individual))
                    {
                        fileCollection.Add(file.ChildPath, file.AliasFile, file.FileSize, file.UserName, file.SourceId, file.Version, false);
                    }
                    index.SetSourceFileCollection(fileCollection);
                }

                // Only the new entity and the old field data are given to the helper; the other
                // two arguments are null.
                xmlLog = _indexLogXmlHelper.GenerateXml(null, index, oldIndexData, null);

                _indexLogDataAccess.Insert(id, currentUser.Id, applicationCode, xmlLog, connection, logType, ((UserLoggedEntity)currentUser).AssumedUserId, commonLogInformation);

                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Opens a connection only for this update and delegates to the overload below.
        /// </summary>
        public void UpdateIndexDate(long indexId, string applicationCode)
        {
            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            UpdateIndexDate(indexId, applicationCode, connection);
            connection.Close();
        }

        /// <summary>
        /// Runs spUpdIdxUpdateDate, a fixed procedure name with the application code as a
        /// parameter, on a connection the caller has already opened.
        /// </summary>
        public void UpdateIndexDate(long indexId, string applicationCode, IFenbetoConnection connection)
        {
            var storedProcedure = "spUpdIdxUpdateDate";
            int nrows = 0;
            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, indexId, DbType.Int32, false);
            parameter.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);

            nrows = connection.Execute<int>(nrows, "p_Index", storedProcedure, parameter);
        }

        /// <summary>
        /// Marks a document as in use by user through spBlockUnBlock_{code}_System, sending
        /// usingDoc true typed as Int32. It then logs the action under currentUser, who may differ
        /// from the blocking user. No transaction is begun.
        /// </summary>
        public void BlockDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, LogTypes logType, string xmlLog, CommonLogInformation commonLogInformation)
        {
            int? valor = null;

            var connection = ConnectionHelper.FenbetoConnection;
            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int64, false);
            parameter.Add("usingDoc", ParameterDirection.Input, true, DbType.Int32, false);
            parameter.Add("userId", ParameterDirection.Input, user.Id, DbType.Int32, false);

            connection.Open();
            valor = connection.Execute<int?>(valor, "p_Index", string.Format(CultureInfo.CurrentCulture, "spBlockUnBlock_{0}_System", applicationCode), parameter);
            _indexLogDataAccess.Insert(id, currentUser.Id, applicationCode, xmlLog, connection, logType, currentUser.AssumedUserId, commonLogInformation);
            connection.Close();
        }

        /// <summary>
        /// Same block, with the log written using the acting and assumed user ids.
        /// </summary>
        public void BlockDocument(long id, string applicationCode, UserEntity user, int userId, int? userAssumeId, LogTypes logType, string xmlLog, CommonLogInformation commonLogInformation)
        {
            int? valor = null;

            var connection = ConnectionHelper.FenbetoConnection;
            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int64, false);
            parameter.Add("usingDoc", ParameterDirection.Input, true, DbType.Int32, false);
            parameter.Add("userId", ParameterDirection.Input, user.Id, DbType.Int32, false);

            connection.Open();
            valor = connection.Execute<int?>(valor, "p_Index", string.Format(CultureInfo.CurrentCulture, "spBlockUnBlock_{0}_System", applicationCode), parameter);
            _indexLogDataAccess.Insert(id, userId, applicationCode, xmlLog, connection, logType, userAssumeId, commonLogInformation);
            connection.Close();
        }

        /// <summary>
        /// Clears the in-use mark through the same procedure with usingDoc false. Here the
        /// unblocking user is also the one recorded in the log.
        /// </summary>
        public void UnBlockDocument(long id, string applicationCode, UserLoggedEntity user, LogTypes logType, string blockedWith, string xmlLog, CommonLogInformation commonLogInformation)
        {
            var connection = ConnectionHelper.FenbetoConnection;
            int? valor = null;

            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int64, false);
            parameter.Add("usingDoc", ParameterDirection.Input, false, DbType.Int32, false);
            parameter.Add("userId", ParameterDirection.Input, user.Id, DbType.Int32, false);

            connection.Open();
            valor = connection.Execute<int?>(valor, "p_Index", string.Format(CultureInfo.CurrentCulture, "spBlockUnBlock_{0}_System", applicationCode), parameter);
            _indexLogDataAccess.Insert(id, user.Id, applicationCode, xmlLog, connection, logType, user.AssumedUserId, commonLogInformation);
            connection.Close();
        }

        /// <summary>
        /// Reads the user's recently accessed documents through the fixed procedure
        /// GetLastDocumentsAccessed, passing the permission name and rowsAmount. isSilent true adds
        /// integration, false adds web, and null adds neither; the else pairs with the inner if.
        /// </summary>
        public DataTable GetLastDocumentsAccessed(int currentUserId, string permissionName, bool? isSilent,
                                                             int rowsAmount)
        {
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            parameter.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);
            parameter.Add("rowsAmount", ParameterDirection.Input, rowsAmount, DbType.Int32, true);
            if (isSilent != null)
                if (isSilent == true)
                    parameter.Add("integration", ParameterDirection.Input, true, DbType.Boolean, true);
                else
                    parameter.Add("web", ParameterDirection.Input, true, DbType.Boolean, true);
            parameter.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", "GetLastDocumentsAccessed", parameter);

            connection.Close();

            return dt;
        }


        /// <summary>
        /// Reads one named field of one document through GetFieldValueByName. Here the application
        /// code is a parameter, not part of the procedure name.
        /// </summary>
        public DataTable GetFieldValueByName(string appCode, int indId, string fieldName)
        {
            DataTable dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("appCode", ParameterDirection.Input, appCode, DbType.String, true);
            parameter.Add("indId", ParameterDirection.Input, indId, DbType.Int32, true);
            parameter.Add("fieldName", ParameterDirection.Input, fieldName, DbType.String, true);
            parameter.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", "GetFieldValueByName", parameter);
            connection.Close();

            return dt;
        }


        /// <summary>
        /// Runs a per-process procedure named from the application code and processId; code ABC
        /// with process 3 gives spGet_ABC_Documents3. A zero id becomes DBNull, so 0 and null reach
        /// the procedure alike.
        /// </summary>
        public DataTable GetWatcherDocument(int? cycle, int? docTypeId, int? queueId, int? situationId, int? pendencyId, IndexFieldDataCollection fields, string ignoreQueues, int applicationId, string applicationCode, int processId, UserLoggedEntity currentUser)
        {
            DataTable dt = null;
            string storeProcedure = string.Format("spGet_{0}_Documents{1}", applicationCode, processId);
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("docTypeId", ParameterDirection.Input, (docTypeId == 0) ? DBNull.Value : (object)docTypeId, DbType.Int32, true);
            parameter.Add("queueId", ParameterDirection.Input, (queueId == 0) ? DBNull.Value : (object)queueId, DbType.Int32, true);
            parameter.Add("situationDocId", ParameterDirection.Input, (situationId == 0) ? DBNull.Value : (object)situationId, DbType.Int32, true);
            parameter.Add("pendencyId", ParameterDirection.Input, (pendencyId == 0) ? DBNull.Value : (object)pendencyId, DbType.Int32, true);
            // fields must not be null. Each entry becomes a parameter named exactly as its Name,
            // with no p prefix, typed Int32.
            foreach (var item in fields)
            {
                parameter.Add(item.Name, ParameterDirection.Input, item.Value, DbType.Int32, false);
            }
            parameter.Add("ignoreQueues", ParameterDirection.Input, ignoreQueues, DbType.String, true);
            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", storeProcedure, parameter);
            connection.Close();
            return dt;
        }

        /// <summary>
        /// Records one full-text search through spInsertFullTextLog: the key, elapsed time, count
        /// retrieved, application, users, SSL flag and client and server details. The optional ones
        /// may be null.
        /// </summary>
        public void InsertFullextSearchLog(string searchKey, int elapsedTime, short retrieved,
                                    string inApp, int userId, int? assumeUserId, bool isSsl, string machineClient,
                                    string ipClient, string serverName, string serverIp)
        {
            int nrows = 0;
            var parameter = new ParameterCollection();
            parameter.Add("searchKey", ParameterDirection.Input, searchKey, DbType.String, false);
            parameter.Add("elapsedTime", ParameterDirection.Input, elapsedTime, DbType.Int32, false);
            parameter.Add("retrieved", ParameterDirection.Input, retrieved, DbType.Int16, false);
            parameter.Add("inApp", ParameterDirection.Input, inApp, DbType.String, false);
            parameter.Add("userId", ParameterDirection.Input, userId, DbType.Int32, false);
            parameter.Add("assumeUserId", ParameterDirection.Input, assumeUserId, DbType.Int32, true);
            parameter.Add("isSsl", ParameterDirection.Input, isSsl, DbType.Boolean, false);
            parameter.Add("machineClient", ParameterDirection.Input, machineClient, DbType.String, true);
            parameter.Add("ipClient", ParameterDirection.Input, ipClient, DbType.String, true);
            parameter.Add("serverName", ParameterDirection.Input, serverName, DbType.String, true);
            parameter.Add("serverIp", ParameterDirection.Input, serverIp, DbType.String, true);
            parameter.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(nrows, "p_Index", "spInsertFullTextLog", parameter);
            connection.Close();
        }

        /// <summary>
        /// Returns a DataSet from spGet_{code}_IndexesDeleted, passing afterDays, rowCount and the
        /// optional queue, situation and pendency ids. This string.Format call uses the current
        /// culture implicitly.
        /// </summary>
        public DataSet GetDeleted(int afterDays, int rowCount, int? queueId, int? situationId, int? pendencyId, string applicationCode)
        {
            DataSet dt = null;
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("afterDays", ParameterDirection.Input, afterDays, DbType.Int32, true);
            parameter.Add("rowCount", ParameterDirection.Input, rowCount, DbType.Int32, true);
            parameter.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32, true);
            parameter.Add("situationId", ParameterDirection.Input, situationId, DbType.Int32, true);
            parameter.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32, true);
            parameter.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataSet>(dt, "p_Index", string.Format("spGet_{0}_IndexesDeleted", applicationCode), parameter);
            connection.Close();

            return dt;
        }


        /// <summary>
        /// Returns the first column of the first row from spGet_{code}_BlockedUser as text, or an
        /// empty string when no row comes back.
        /// </summary>
        public string GetBlockedUser(long id, string applicationCode)
        {
            DataTable dt = new DataTable();
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, id, DbType.Int32, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", string.Format(CultureInfo.CurrentCulture, "spGet_{0}_BlockedUser", applicationCode), parameter);
            var retValue = dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : string.Empty;
            connection.Close();

            return retValue;
        }


        /// <summary>
        /// Sends the ids as one comma-separated string, and a null entry becomes an empty slot, so
        /// {5, null, 7} gives "5,,7". indIds must not be null.
        /// </summary>
        public DataTable GetIndexesStatus(UserLoggedEntity currentUser, int?[] indIds, string applicationCode)
        {
            DataTable dt = new DataTable();
            ParameterCollection parameter = new ParameterCollection();
            parameter.Add("userId", ParameterDirection.Input, currentUser.Id, DbType.Int32, false);
            parameter.Add("indIds", ParameterDirection.Input, string.Join(",", indIds.Select(x => x.ToString()).ToArray()), DbType.String, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_Index", string.Format("spGet_{0}_IndexesStatus", applicationCode), parameter);
            connection.Close();

            return dt;
        }

        /// <summary>
        /// Sets a document's index type through spSaveIndexType. The returned table is discarded.
        /// </summary>
        public void ChangeIndexType(long indexId, int indexTypeId, string appCode)
        {
            var storedProcedure = "spSaveIndexType";
            var parameter = new ParameterCollection();
            parameter.Add("indexId", ParameterDirection.Input, indexId, DbType.Int32, false);
            parameter.Add("indexTypeId", ParameterDirection.Input, indexTypeId, DbType.String, false);
            parameter.Add("appCode", ParameterDirection.Input, appCode, DbType.String, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            var dt = new DataTable();
            dt = connection.Execute<DataTable>(dt, "p_Index", storedProcedure, parameter);
            connection.Close();
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Maps a field definition's numeric DataType to the DbType used for its parameters: 2
        /// Int16, 3 Int32, 4 Decimal, 5 Double, 6 Boolean, 7 and 135 DateTime, 15 Single, 20 Int64,
        /// 200 String. Any other code throws a FenbetoCustomException with DataTypeNotSupported,
        /// which aborts the calling read or save before its procedure runs.
        /// </summary>
        public DbType GetDbType(int dataType)
        {
            switch (dataType)
            {
                case 2:
                    return DbType.Int16;
                case 3:
                    return DbType.Int32;
                case 4:
                    return DbType.Decimal;
                case 5:
                    return DbType.Double;
                case 6:
                    return DbType.Boolean;
                case 7:
                    return DbType.DateTime;
                case 15:
                    return DbType.Single;
                case 20:
                    return DbType.Int64;
                case 135:
                    return DbType.DateTime;
                case 200:
                    return DbType.String;
                default:
                    throw new FenbetoCustomException("DataTypeNotSupported", "DataType is not supported.");
            }
        }
        #endregion
    }
}
