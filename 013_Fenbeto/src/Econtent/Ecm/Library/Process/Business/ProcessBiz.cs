/*
 * Wraps a process data-access object: reads turn DataTable results into process entities or
 * collections, and writes and snapshot calls are passed through. The public Get and
 * GetByApplication overloads fill in defaults and hand off to the private Get or GetPaged. Those
 * two switch on the simple name of the requested result type, call IProcessDataAccess.Get, and map
 * rows with BindEntity, BindDetailsEntity or BindCollection. Many methods catch an exception and
 * rethrow it as FenbetoCustomException with code "NotSpecified", keeping only the original
 * message. The injected data-access object is the only state, so no call order is required.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    /// <summary>
    /// Every mapping reads columns by name (PROC_ID, PROC_NAME, and so on), so the tables returned
    /// by the data access must carry those columns.
    /// </summary>
    public class ProcessBiz : IProcessBiz
    {
        /// <summary>
        /// Every read and write goes through this dependency; the constructor does not check it for
        /// null, so a null one fails on the first call.
        /// </summary>
        private readonly IProcessDataAccess _dataAccess;

        public ProcessBiz(IProcessDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #region Public

        /// <summary>
        /// Asks for a ProcessEntity or ProcessDetailsEntity by id, with no application and no
        /// filter; the private Get supplies a new Filter(false) in place of the null filter.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id)
        {
            return Get(result, id, null, null, null);
        }

        /// <summary>
        /// The type argument is read only when TResult is ProcessCollection, where it decides
        /// whether rows become simple or detailed entities.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, ResultType type)
        {
            return Get(result, null, null, filter, type);
        }

        /// <summary>
        /// Same as the overload above, but the data-access query is also given the application id.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, int applicationId, ResultType type)
        {
            return Get(result, null, applicationId, filter, type);
        }

        /// <summary>
        /// Uses the same default filter, new Filter(false), that the private Get uses when none is
        /// given.
        /// </summary>
        public TResult GetByApplication<TResult>(TResult result, int applicationId, string orderBy, string sortDir,
            ResultType resultType)
        {
            return GetByApplication(result, applicationId, new Filter(false), orderBy, sortDir, resultType);
        }

        /// <summary>
        /// Handles only ProcessCollection, which is bound according to resultType, and DataTable,
        /// which is returned unmapped; orderBy and sortDir pass straight to the data access.
        /// </summary>
        public TResult GetByApplication<TResult>(TResult result, int applicationId, Filter filter,
            string orderBy, string sortDir, ResultType resultType)
        {
            object data;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ProcessCollection":
                        {
                            // The id is passed as null, so the query is keyed by the application
                            // and the filter.
                            data = BindCollection(_dataAccess.Get(null, applicationId, filter, orderBy, sortDir, resultType), resultType);
                            break;
                        }
                    case "DataTable":
                        {
                            data = _dataAccess.Get(null, applicationId, filter, orderBy, sortDir, resultType);
                            break;
                        }
                    default:
                        // This exception is caught right below and rethrown with code
                        // "NotSpecified", so callers see only that code and the message "Return
                        // type '...' is not supported."; exceptions of other types from the data
                        // access are not wrapped.
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            // The incoming value of result is never read; it only lets the compiler infer TResult,
            // as in Get(new ProcessEntity(), 5).
            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// count ends up as whatever IProcessDataAccess.Get reports through its out parameter, via
        /// GetPaged.
        /// </summary>
        public TResult GetByApplication<TResult>(TResult result, int applicationId, Filter filter, out int? count)
        {
            count = 0;

            return GetPaged(result, applicationId, filter, out count);
        }

        /// <summary>
        /// Paged read over all applications: GetPaged is given a null application id.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, out int? count)
        {
            count = 0;

            return GetPaged(result, null, filter, out count);
        }

        /// <summary>
        /// No exception wrapping here: data-access errors reach the caller with their original
        /// type.
        /// </summary>
        public DataRowCollection GetGlobalScriptFile(int applicationId, int userId)
        {
            return _dataAccess.GetGlobalScriptFile(applicationId, userId);
        }

        /// <summary>
        /// Lookup by id alone; every other criterion goes down as null.
        /// </summary>
        public DataRow GetPublisheFile(int? id, int? userId)
        {
            return GetPublisheFile(id, null, null, null, null, null, null, null, null, userId);
        }

        /// <summary>
        /// Lookup by name alone; every other criterion goes down as null.
        /// </summary>
        public DataRow GetPublisheFile(string name, int? userId)
        {
            return GetPublisheFile(null, name, null, null, null, null, null, 
                null, null, userId);
        }

        /// <summary>
        /// Lookup by event and context ids, with no id or name; applicationId is required here and
        /// converted to int? for the shared private overload.
        /// </summary>
        public DataRow GetPublisheFile(string eventName, int applicationId, int? queueId, int? situationId, int? pendencyId, int? documentTypeId, int? groupDocumentId, int? userId)
        {
            return GetPublisheFile(null, null, eventName, applicationId, queueId, situationId, pendencyId,
                documentTypeId, groupDocumentId, userId);
        }

        /// <summary>
        /// Reads the first cell of the first row with DateTime.TryParse, which uses the current
        /// culture. If the cell does not parse (a DBNull cell gives an empty string), the result is
        /// DateTime.MinValue. A table with no rows makes Rows[0] throw, and that exception is not
        /// wrapped.
        /// </summary>
        public DateTime GetLastExecutionDate(int processId)
        {
            var result = _dataAccess.GetLastExecutionDate(processId);
            DateTime resultDate;
            DateTime.TryParse(result.Rows[0][0].ToString(), out resultDate);
            return resultDate;
        }
        #endregion Public

        #region Private

        /// <summary>
        /// ProcessEntity and ProcessDetailsEntity query by id and application with
        /// ResultType.Simple or Detailed, then bind only the first row. ProcessCollection ignores
        /// the id and needs type to be non-null, because it reads type.Value.
        /// </summary>
        private TResult Get<TResult>(TResult result, int? id, int? applicationId, Filter filter, ResultType? type)
        {
            object data = null;

            // Only this path swaps a null filter for a default; GetPaged passes a null filter
            // through unchanged.
            if (filter == null)
                filter = new Filter(false);

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ProcessEntity":
                        {
                            // An empty table gives a default ProcessEntity, not null.
                            data = BindEntity(_dataAccess.Get(id, applicationId, filter, null, null, ResultType.Simple));
                            break;
                        }
                    case "ProcessDetailsEntity":
                        {
                            data = BindDetailsEntity(_dataAccess.Get(id, applicationId, filter, null, null, ResultType.Detailed));
                            break;
                        }
                    case "ProcessCollection":
                        {
                            // The id is dropped, so the collection covers every row matching the
                            // application and filter.
                            data = BindCollection(_dataAccess.Get(null, applicationId, filter, null, null, type.Value), type.Value);
                            break;
                        }
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Uses the data-access overload that reports a count. ProcessCollection rows here are
        /// always bound as ResultType.Simple, so only PROC_ID, PROC_NAME and PROC_ALIAS are read
        /// from them.
        /// </summary>
        private TResult GetPaged<TResult>(TResult result, int? applicationId, Filter filter, out int? count)
        {
            object data = null;
            count = 0;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ProcessCollection":
                        {
                            data = BindCollection(_dataAccess.Get(applicationId, filter, out count), ResultType.Simple);
                            break;
                        }
                    case "DataTable":
                        {
                            data = _dataAccess.Get(applicationId, filter, out count);
                            break;
                        }
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Unlike the Get methods, this catches every exception type and keeps only its message
        /// under code "NotSpecified"; the original type and stack trace are not carried over.
        /// </summary>
        private DataRow GetPublisheFile(int? id, string name, string eventName, int? applicationId, int? queueId, int? situationId, int? pendencyId, 
            int? documentTypeId, int? groupDocumentId, int? userId)
        {
            DataRow result = null;

            try
            {
                result = _dataAccess.GetPublisheFile(id, name, eventName, applicationId, queueId, situationId, pendencyId,
                    documentTypeId, groupDocumentId, userId);                
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            return result;
        }

        /// <summary>
        /// Public although it sits in the Private region; it wraps failures in the same way as the
        /// methods around it.
        /// </summary>
        public DataRow GetSetting(int processId, int? profileId)
        {
            DataRow result = null;

            try
            {
                result = _dataAccess.GetSetting(processId, profileId);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            return result;
        }

        /// <summary>
        /// Binds only row 0. Each value goes through its string form, so a DBNull cell reaches
        /// ExtendsHelper as an empty string.
        /// </summary>
        private ProcessEntity BindEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
                return new ProcessEntity();

            return new ProcessEntity(
                        ExtendsHelper.ToInt(data.Rows[0]["PROC_ID"].ToString()),
                        data.Rows[0]["PROC_NAME"].ToString(),
                        data.Rows[0]["PROC_ALIAS"].ToString()
                    );
        }

        /// <summary>
        /// Arguments are positional and must stay in the order the ProcessDetailsEntity constructor
        /// expects. Any column named here that is missing from the table makes the DataRow indexer
        /// throw ArgumentException.
        /// </summary>
        private ProcessDetailsEntity BindDetailsEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
                return new ProcessDetailsEntity();

            return new ProcessDetailsEntity(
                        ExtendsHelper.ToInt(data.Rows[0]["PROC_ID"].ToString()),
                        data.Rows[0]["PROC_NAME"].ToString(),
                        data.Rows[0]["PROC_ALIAS"].ToString(),
                        data.Rows[0]["PROC_DESCRIPTION"].ToString(),
                        ExtendsHelper.ToShort(data.Rows[0]["PROC_ORDER"].ToString()),
                        ExtendsHelper.ToBoolean(data.Rows[0]["PROC_ACTIVE"].ToString(), false),
                        ExtendsHelper.ToInt(data.Rows[0]["IDXQUEUE_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["IDXSITDOC_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["PNDRSN_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["OKIDXQUEUE_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["OKIDXSITDOC_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["OKPNDRSN_ID"].ToString()),
                        ExtendsHelper.ToShort(data.Rows[0]["PROC_PRIORITY"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["ERRIDXQUEUE_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["ERRIDXSITDOC_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["ERRPNDRSN_ID"].ToString()),
                        data.Rows[0]["PROC_SETTING"].ToString(),
                        ExtendsHelper.ToInt(data.Rows[0]["APP_ID"].ToString()),
                        data.Rows[0]["APP_CODE"].ToString(),
                        ExtendsHelper.ToInt(data.Rows[0]["EVENT_ID"].ToString()),
                        data.Rows[0]["EVENT_NAME"].ToString(),
                        data.Rows[0]["EVENT_ALIAS"].ToString(),
                        ExtendsHelper.ToInt(data.Rows[0]["DOCTYPE_ID"].ToString()),
                        data.Rows[0]["USER_LOGIN"].ToString(),
                        ExtendsHelper.ToDateTime(data.Rows[0]["PROC_INSERTDATE"].ToString()),
                        ExtendsHelper.ToDateTime(data.Rows[0]["PROC_UPDATEDATE"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["SRVWS_ID"].ToString()),
                        ExtendsHelper.ToInt(data.Rows[0]["GROUPDOC_ID"].ToString()),
                        data.Rows[0]["PROC_PUBLISHEDFILE"].ToString(),
                        ExtendsHelper.ToInt(data.Rows[0]["PROC_HASHCODE"].ToString()),
                        data.Rows[0]["WINSRV_NAME"].ToString()
                    );
        }

        /// <summary>
        /// An empty table yields an empty collection, never null. Each row becomes one entity, so
        /// five rows give five items.
        /// </summary>
        private ProcessCollection BindCollection(DataTable data, ResultType type)
        {
            ProcessCollection collection = new ProcessCollection();

            if (data.Rows.Count > 0)
            {
                // The else branch covers every ResultType other than Simple and reads the full
                // detailed column set.
                if (type == ResultType.Simple)
                {
                    foreach (DataRow row in data.Rows)
                        collection.Add(new ProcessEntity(
                            ExtendsHelper.ToInt(row["PROC_ID"].ToString()),
                            row["PROC_NAME"].ToString(),
                            row["PROC_ALIAS"].ToString()
                            ));
                }
                else
                {
                    foreach (DataRow row in data.Rows)
                    {
                        collection.Add(
                            new ProcessDetailsEntity(
                                    ExtendsHelper.ToInt(row["PROC_ID"].ToString()),
                                    row["PROC_NAME"].ToString(),
                                    row["PROC_ALIAS"].ToString(),
                                    row["PROC_DESCRIPTION"].ToString(),
                                    ExtendsHelper.ToShort(row["PROC_ORDER"].ToString()),
                                    ExtendsHelper.ToBoolean(row["PROC_ACTIVE"].ToString(), false),
                                    ExtendsHelper.ToInt(row["IDXQUEUE_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["IDXSITDOC_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["PNDRSN_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["OKIDXQUEUE_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["OKIDXSITDOC_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["OKPNDRSN_ID"].ToString()),
                                    ExtendsHelper.ToShort(row["PROC_PRIORITY"].ToString()),
                                    ExtendsHelper.ToInt(row["ERRIDXQUEUE_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["ERRIDXSITDOC_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["ERRPNDRSN_ID"].ToString()),
                                    row["PROC_SETTING"].ToString(),
                                    ExtendsHelper.ToInt(row["APP_ID"].ToString()),
                                    row["APP_CODE"].ToString(),
                                    ExtendsHelper.ToInt(row["EVENT_ID"].ToString()),
                                    row["EVENT_NAME"].ToString(),
                                    row["EVENT_ALIAS"].ToString(),
                                    ExtendsHelper.ToInt(row["DOCTYPE_ID"].ToString()),
                                    row["USER_LOGIN"].ToString(),
                                    ExtendsHelper.ToDateTime(row["PROC_INSERTDATE"].ToString()),
                                    ExtendsHelper.ToDateTime(row["PROC_UPDATEDATE"].ToString()),
                                    ExtendsHelper.ToInt(row["SRVWS_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["GROUPDOC_ID"].ToString()),
                                    row["PROC_PUBLISHEDFILE"].ToString(),
                                    ExtendsHelper.ToInt(row["PROC_HASHCODE"].ToString()),
                                    row["WINSRV_NAME"].ToString()
                                )
                            );
                    }
                }
            }

            return collection;
        }
        #endregion Private

        #region Persistence

        /// <summary>
        /// Sets the active flag for one process and records the user id; errors are wrapped as
        /// "NotSpecified".
        /// </summary>
        public void Save(int id, bool active, long userId)
        {
            try
            {
                _dataAccess.Save(id, active, userId);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }
        }

        /// <summary>
        /// Maps option to a stage code: "process" is 1 and sends the group and type ids, "sucess"
        /// is 2 and "exception" is 3, and both of those force the group and type ids to null.
        /// Matching is exact and case-sensitive on these literals. Any other value throws
        /// NotSupportedException, which the catch turns into "NotSpecified" with that exception's
        /// message.
        /// </summary>
        public void Save(int id, string option, int? documentGroupId, int? documentTypeId, int? queueId, int? situationDocId, int? pendencyId)
        {
            try
            {
                switch (option)
                {
                    case "process": { _dataAccess.Save(id, 1, documentGroupId, documentTypeId, queueId, situationDocId, pendencyId); } break;
                    case "sucess": { _dataAccess.Save(id, 2, null, null, queueId, situationDocId, pendencyId); } break;
                    case "exception": { _dataAccess.Save(id, 3, null, null, queueId, situationDocId, pendencyId); } break;
                    default:
                        throw new NotSupportedException();
                }                
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }
        }

        /// <summary>
        /// Calls the same data-access Save as the method below, but passes null for active and
        /// userId and discards the returned integer.
        /// </summary>
        public void Update(int id, string name, string alias, string description, int order, int priority, int appId,
            int eventId, string userLogin, int? serverWinserviceId, string publishedFile)
        {
            try
            {
                _dataAccess.Save(id, name, alias, description, order, null, priority, appId,
                    eventId, userLogin, serverWinserviceId, publishedFile, null);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }
        }

        /// <summary>
        /// Returns the integer from the data-access Save. The initial 0 is never returned, because
        /// either the call assigns result or the catch throws.
        /// </summary>
        public int Save(int? id, string name, string alias, string description, int order, bool active, int priority, int appId,
            int eventId, string userLogin, int? serverWinserviceId, string publishedFile, long userId)
        {
            int result = 0;

            try
            {
                result = _dataAccess.Save(id, name, alias, description, order, active, priority, appId,
                    eventId, userLogin, serverWinserviceId, publishedFile, userId);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            return result;
        }

        /// <summary>
        /// Stores settings XML, the published file and the given hash code together in one call.
        /// </summary>
        public void Save(int id, string xmlSettings, string publishedFile, int xmlHashCode, long userId)
        {
            try
            {
                _dataAccess.Save(id, xmlSettings, publishedFile, xmlHashCode, userId);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }
        }

        public void Delete(int id)
        {
            try
            {
                _dataAccess.Delete(id);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }
        }
        #endregion Persistence

        #region Snapshot 

        /// <summary>
        /// With isNew set, this inserts and returns what the data access returns. Otherwise a
        /// non-empty xml updates the snapshot, and the method returns id when it is above 0, else
        /// 0. For example, isNew false, id 0 and a lookup that finds SNPS_ID 42 updates 42 and
        /// returns 42. With isNew false, id 7 and empty xml, nothing is written and 7 is returned.
        /// </summary>
        public int SaveSnapShot(int? id, int processId, int? profileId, int scannerId, bool isNew, string xml)
        {
            int result = 0;

            try
            {
                if (isNew)
                    result = _dataAccess.SaveSnapShot(id, processId, profileId, scannerId, xml);
                else if (!string.IsNullOrEmpty(xml))
                {
                    // An id of 0 is set to null before the lookup, so the search is keyed by
                    // process, profile and scanner instead of id 0.
                    if(id == 0)
                    {
                        id = null;
                        // scannerId is passed as the idxSrcId argument of GetSnapShotInfo.
                        DataTable dtTempShot = GetSnapShotInfo(id, processId, profileId, scannerId);

                        // If no row matches, id stays null and the update below is called with a
                        // null id.
                        if (dtTempShot != null && dtTempShot.Rows.Count > 0)                        
                            id = ExtendsHelper.ToInt(dtTempShot.Rows[0]["SNPS_ID"].ToString());
                    }

                    _dataAccess.UpdSnapShot(id, xml);
                }

                // A null id makes id > 0 false, so a failed lookup returns 0.
                if (!isNew && id > 0)
                    result = id.Value;
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            return result;
        }

        public void DeleteSnapShot(int id)
        {
            try
            {
                _dataAccess.DeleteSnapShot(id);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }
        }

        /// <summary>
        /// Returns the configuration string from the data access; the empty-string default is never
        /// returned, because the catch rethrows.
        /// </summary>
        public string LoadSnapShot(int id, int? procId, int? prfId, int? idxSrcId)
        {
            string result = string.Empty;

            try
            {
                result = _dataAccess.LoadSnapShotConfiguration(id, procId, prfId, idxSrcId);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            return result;
        }

        /// <summary>
        /// Returns the data-access table as it is, with no mapping; SaveSnapShot reads SNPS_ID from
        /// its first row.
        /// </summary>
        public DataTable GetSnapShotInfo(int? id, int? procId, int? prfId, int? idxSrcId)
        {
            DataTable result = null;

            try
            {
                result = _dataAccess.GetSnapShotInfo(id, procId, prfId, idxSrcId);
            }
            catch (Exception e) { throw new FenbetoCustomException("NotSpecified", e.Message); }

            return result;
        }
        #endregion Snapshot
    }

}
