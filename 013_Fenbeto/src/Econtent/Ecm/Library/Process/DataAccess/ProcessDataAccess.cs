/*
 * Data access for processes and their snapshots, built on p_Process stored procedures run through
 * the connection supplied by the connection helper. Each method fills a ParameterCollection, opens
 * the connection, executes one procedure and closes it, reading ids or row counts back from output
 * parameters where needed. Three Save overloads wrap their update and a configuration log insert
 * in one ReadCommitted transaction: the ones that change activation, the process record and its
 * XML settings. They hand the open connection to the configuration log business object so it can
 * write on that same connection. The single-row and row-collection readers return null when the
 * result is empty.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.IO;
using Fenbeto.Econtent.Ecm.Library.Process.Business;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Security;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess
{
    public class ProcessDataAccess : BaseDataAccess, IProcessDataAccess
    {
        /// <summary>
        /// Used only inside the transactional saves, where it receives the already open connection
        /// for the configuration log insert.
        /// </summary>
        private readonly IProcessConfigurationLogBiz _processConfigurationLogBiz;

        public ProcessDataAccess(IConnectionHelper connectionHelper, 
            IProcessConfigurationLogBiz processConfigurationLogBiz) : base(connectionHelper) 
        {
            _processConfigurationLogBiz = processConfigurationLogBiz;
        }

        public DataTable Get(int? id, int? applicationId, Filter filter, string orderBy, string sortDir, ResultType resultType)
        {
            DataTable result = null;
            // The filter is translated with ProcessDetailsEntity as the reference type, and the
            // fixed parameters below are appended to the collection that call returns.
            ParameterCollection parameters = FiltersHelper.Translate(typeof(Entities.ProcessDetailsEntity), filter);

            parameters.Add("processId", ParameterDirection.Input, id, DbType.Int32);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                // ResultType.Noraml selects spGetProcess and any other value selects
                // spGetProcessDetails; both return rows through cCursor.
                result = (resultType == ResultType.Noraml) ? fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcess", parameters) : fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcessDetails", parameters);
                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Paged variant: the filter supplies startRow and endRow, or null for both when the filter
        /// itself is null. count receives totalRecords and stays 0 when no output parameters come
        /// back or the value text is empty.
        /// </summary>
        public DataTable Get(int? applicationId, Filter filter, out int? count)
        {
            count = 0;
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32);
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            parameters.Add("totalRecords", ParameterDirection.Output, count, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object);
            
            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcessPaged", parameters);

                if (fenbetoConnection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(fenbetoConnection.OutputParameters["totalRecords"].Value.ToString()))
                    count = fenbetoConnection.OutputParameters["totalRecords"].Value.ToString().ToInt();

                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Sends every lookup key to spGetProcessPublishedFile and returns at most one row.
        /// </summary>
        public DataRow GetPublisheFile(int? id, string name, string eventName, int? applicationId, int? queueId, int? situationId, int? pendencyId, int? documentTypeId, int? groupDocumentId, int? userId)
        {
            DataTable result = null;

            DataRow resultRow = null;

            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String);
            parameters.Add("eventName", ParameterDirection.Input, eventName, DbType.String);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);
            parameters.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32, true);
            parameters.Add("situationId", ParameterDirection.Input, situationId, DbType.Int32, true);
            parameters.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32, true);
            parameters.Add("groupDocumentId", ParameterDirection.Input, groupDocumentId, DbType.Int32, true);
            parameters.Add("documentTypeId", ParameterDirection.Input, documentTypeId, DbType.Int32, true);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcessPublishedFile", parameters);
            fenbetoConnection.Close();

            // Only the first row is kept. For example, a result with three rows yields Rows[0] and
            // drops the other two, and an empty result yields null.
            if (result.Rows.Count > 0)
                resultRow = result.Rows[0];

            return resultRow;
        }

        /// <summary>
        /// Returns the first row from spGetProcessSetting for the process and optional profile, or
        /// null when the procedure returns no rows.
        /// </summary>
        public DataRow GetSetting(int processId, int? profileId)
        {
            DataTable result = null;

            DataRow resultRow = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32);
            parameters.Add("profileId", ParameterDirection.Input, profileId, DbType.Int32, true);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcessSetting", parameters);
            fenbetoConnection.Close();

            if (result.Rows.Count > 0)
                resultRow = result.Rows[0];

            return resultRow;
        }

        /// <summary>
        /// Sets a process's active flag and logs the change in one transaction. spUpdProcessActive
        /// and the configuration log call run on the same open connection before the commit.
        /// </summary>
        public void Save(int id, bool active, long userId)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32);
            parameters.Add("active", ParameterDirection.Input, active, DbType.Boolean, true);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;

            try
            {
                fenbetoConnection.Open();
                // The transaction begins after Open, and both writes must run before
                // CommitTransaction. Moving the log call after the commit would let the update
                // persist without its log entry.
                fenbetoConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                fenbetoConnection.Execute<int>(result, "p_Process", "spUpdProcessActive", parameters);

                // The profile is null, and the int process id is widened to long for the log call.
                _processConfigurationLogBiz.SaveProcessConfigLog(id, null, userId, fenbetoConnection);

                fenbetoConnection.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                fenbetoConnection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                fenbetoConnection.Close();
            }
        }

        /// <summary>
        /// Updates the process settings through spUpdProcessSettings, passing option and the five
        /// nullable ids as given. This call uses no transaction and writes no configuration log
        /// entry.
        /// </summary>
        public void Save(int id, int option, int? documentGroupId, int? documentTypeId, int? queueId, int? situationDocId, int? pendencyId)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32);
            parameters.Add("option", ParameterDirection.Input, option, DbType.Int32);
            parameters.Add("documentGroupId", ParameterDirection.Input, documentGroupId, DbType.Int32);
            parameters.Add("documentTypeId", ParameterDirection.Input, documentTypeId, DbType.Int32);
            parameters.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32);
            parameters.Add("situationDocId", ParameterDirection.Input, situationDocId, DbType.Int32);
            parameters.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                fenbetoConnection.Execute<int>(result, "p_Process", "spUpdProcessSettings", parameters);
                fenbetoConnection.Close();
            }
        }

        /// <summary>
        /// Creates or updates a process. id is InputOutput, so result takes whatever id the
        /// procedure hands back. The configuration log entry is written only when no id was passed
        /// and userId has a value, and it uses the returned id. For example, passing a null id with
        /// userId 7, where the procedure returns 42, returns 42 and logs process 42 for user 7.
        /// Passing id 5 returns the id that comes back and logs nothing.
        /// </summary>
        public int Save(int? id, string name, string alias, string description, int order, bool? active, int priority, int appId, int eventId, string userLogin, int? serverWinserviceId, string publishedFile, long? userId)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String);
            parameters.Add("description", ParameterDirection.Input, description, DbType.String);
            parameters.Add("order", ParameterDirection.Input, order, DbType.Int32);
            parameters.Add("priority", ParameterDirection.Input, priority, DbType.Int32);
            parameters.Add("appId", ParameterDirection.Input, appId, DbType.Int32);
            parameters.Add("eventId", ParameterDirection.Input, eventId, DbType.Int32);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String);
            parameters.Add("serverWinserviceId", ParameterDirection.Input, serverWinserviceId, DbType.Int32, true);
            parameters.Add("publishedFile", ParameterDirection.Input, publishedFile, DbType.String);

            // active is added only when it has a value, so a null active leaves the parameter out
            // of the call instead of sending null.
            if (active.HasValue)
                parameters.Add("active", ParameterDirection.Input, active.Value, DbType.Boolean);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;

            try
            {
                fenbetoConnection.Open();
                fenbetoConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                fenbetoConnection.Execute<int>(result, "p_Process", "spSaveProcess", parameters);

                // result stays 0 if no output parameters come back or the id text is empty.
                if (fenbetoConnection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(fenbetoConnection.OutputParameters["id"].Value.ToString()))
                    result = fenbetoConnection.OutputParameters["id"].Value.ToString().ToInt();

                if (!id.HasValue && userId.HasValue)
                    _processConfigurationLogBiz.SaveProcessConfigLog(result, null, userId.Value, fenbetoConnection);

                fenbetoConnection.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                fenbetoConnection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Stores the XML settings, the published file and the supplied xmlHashCode for a process,
        /// then logs the change, all in one transaction like the activation save. The hash is
        /// passed as given rather than computed here, and userId feeds only the log call.
        /// </summary>
        public void Save(int id, string xmlSettings, string publishedFile, int xmlHashCode, long userId)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();
            
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32);
            parameters.Add("xmlSettings", ParameterDirection.Input, xmlSettings, DbType.String);
            parameters.Add("publishedFile", ParameterDirection.Input, publishedFile, DbType.String);
            parameters.Add("xmlHashCode", ParameterDirection.Input, xmlHashCode, DbType.Int32);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;

            try
            {
                fenbetoConnection.Open();
                fenbetoConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                fenbetoConnection.Execute<int>(result, "p_Process", "spUpdProcessXmlSettings", parameters);

                _processConfigurationLogBiz.SaveProcessConfigLog(id, null, userId, fenbetoConnection);

                fenbetoConnection.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                fenbetoConnection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
            fenbetoConnection.Close();
            }
        }

        /// <summary>
        /// Deletes through spDelProcess; nothing is returned to the caller.
        /// </summary>
        public void Delete(int id)
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spDelProcess", parameters);
                fenbetoConnection.Close();
            }
        }

        /// <summary>
        /// Returns the whole row collection of global script files for the application and user.
        /// When no rows come back it returns null rather than an empty collection, so callers must
        /// check for null before iterating.
        /// </summary>
        public DataRowCollection GetGlobalScriptFile(int applicationId, int userId)
        {
            DataTable result = null;
            DataRowCollection resultRow = null;

            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcessGlobalScritpPublishedFile", parameters);
                fenbetoConnection.Close();
            }

            if (result.Rows.Count > 0)
                resultRow = result.Rows;

            return resultRow;
        }

        /// <summary>
        /// Returns the table from spGetLastExecutionDate for the process as is, with no first-row
        /// extraction.
        /// </summary>
        public DataTable GetLastExecutionDate(int processId)
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetLastExecutionDate", parameters);
                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Saves a snapshot's XML configuration for a process, an optional profile and a scanner
        /// id, which is sent as idxSrcId. As in the process save, id is InputOutput and result
        /// takes the returned id. This call runs without a transaction.
        /// </summary>
        public int SaveSnapShot(int? id, int processId, int? profileId, int scannerId, string xml)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32);
            parameters.Add("procId", ParameterDirection.Input, processId, DbType.Int32);
            parameters.Add("prfId", ParameterDirection.Input, profileId, DbType.Int32, true);
            parameters.Add("idxSrcId", ParameterDirection.Input, scannerId, DbType.Int32);
            parameters.Add("snpsConfig", ParameterDirection.Input, xml, DbType.String);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                fenbetoConnection.Execute<int>(result, "p_Process", "spSaveSnapShot", parameters);

                // Same output-id read as the process save. For example, passing a null id and
                // getting 15 back returns 15, and an empty or missing output leaves 0.
                if (fenbetoConnection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(fenbetoConnection.OutputParameters["id"].Value.ToString()))
                    result = fenbetoConnection.OutputParameters["id"].Value.ToString().ToInt();

                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Overwrites the stored XML of snapshot id through spUpdSnapShot; nothing is returned.
        /// </summary>
        public void UpdSnapShot(int? id, string xml)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("snpsId", ParameterDirection.Input, id, DbType.Int32);
            parameters.Add("snpsConfig", ParameterDirection.Input, xml, DbType.String);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                fenbetoConnection.Execute<int>(result, "p_Process", "spUpdSnapShot", parameters);
                fenbetoConnection.Close();
            }
        }

        /// <summary>
        /// Deletes snapshot id through spDelSnapShot; nothing is returned.
        /// </summary>
        public void DeleteSnapShot(int id)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("snpsId", ParameterDirection.Input, id, DbType.Int32);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                fenbetoConnection.Execute<int>(result, "p_Process", "spDelSnapShot", parameters);
                fenbetoConnection.Close();
            }
        }

        /// <summary>
        /// Runs spGetSnapShot with Execute&lt;string&gt; and returns what it yields as the snapshot
        /// configuration text. id is required, while the process, profile and index source ids are
        /// nullable.
        /// </summary>
        public string LoadSnapShotConfiguration(int id, int? procId, int? prfId, int? idxSrcId)
        {
            string result = string.Empty;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("snpsId", ParameterDirection.Input, id, DbType.Int32);
            parameters.Add("procId", ParameterDirection.Input, procId, DbType.Int32, true);
            parameters.Add("prfId", ParameterDirection.Input, prfId, DbType.Int32, true);
            parameters.Add("idxSrcId", ParameterDirection.Input, idxSrcId, DbType.Int32, true);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<string>(result, "p_Process", "spGetSnapShot", parameters);
                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// All four keys are nullable and passed as given to spGetSnapShotInfo, whose table is
        /// returned unchanged.
        /// </summary>
        public DataTable GetSnapShotInfo(int? id, int? processId, int? profile, int? idxSourceId)
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("snpsId", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("procId", ParameterDirection.Input, processId, DbType.Int32, true);
            parameters.Add("prfId", ParameterDirection.Input, profile, DbType.Int32, true);
            parameters.Add("idxSrcId", ParameterDirection.Input, idxSourceId, DbType.Int32, true);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetSnapShotInfo", parameters);
                fenbetoConnection.Close();
            }

            return result;
        }
    }
}
