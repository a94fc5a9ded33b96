/*
 * Runs per-application document store procedures in the p_MyDocuments group, building each
 * procedure name from the application code; code ABC gives spGet_ABC_IndexPool. Each entry of an
 * IndexFieldDataCollection becomes a string input named p plus the field name. Most methods accept
 * an optional IFenbetoConnection: when it is null they open the helper's connection and close it
 * afterwards, and when it is given the caller owns its opening, closing and any transaction, so
 * several calls can share one transaction. Save asks the field business layer for the
 * application's fields first and reads the new index id back from an output parameter.
 * UpdateDirectoryLevel runs a rename and its log entry in a transaction of its own.
 */
using System;
using System.Data;

using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using FieldCollection = Fenbeto.Econtent.Ecm.Library.Application.Entities.FieldCollection;

using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    public class MyDocumentsDataAccess : BaseDataAccess, IMyDocumentsDataAccess
    {
        /// <summary>
        /// Supplies the application's field definitions; Save stops and returns 0 when it gets
        /// none.
        /// </summary>
        readonly IFieldBiz _fieldBiz;

        /// <summary>
        /// Writes the rename log row inside the same transaction as the rename in
        /// UpdateDirectoryLevel.
        /// </summary>
        readonly IIndexLogDataAccess _logDataAccess;

        /// <summary>
        /// Builds the XML body of that rename log entry from the old and new alias.
        /// </summary>
        readonly IIndexLogXmlHelper _indexLogXmlHelper;

        /// <summary>
        /// Keeps the collaborators that Save and UpdateDirectoryLevel need; the helper passed to
        /// the base class supplies the ConnectionHelper every method uses.
        /// </summary>
        public MyDocumentsDataAccess(IConnectionHelper connectionHelper, IFieldBiz fieldBiz, IIndexLogDataAccess logDataAccess, IIndexLogXmlHelper indexLogXmlHelper)
            : base(connectionHelper)
        {
            _fieldBiz = fieldBiz;

            _logDataAccess = logDataAccess;

            _indexLogXmlHelper = indexLogXmlHelper;
        }

        /// <summary>
        /// Lists the owner's entries under the directory described by the field values.
        /// onlyFolders, deleted and received are passed straight to
        /// spGet_{appCode}_IndexByDirectory, and a null deleted or received is sent as null.
        /// </summary>
        public DataTable Get(IndexFieldDataCollection fieldDataCollection, string appCode, int ownerId, bool? deleted, bool? received, bool onlyFolders, IFenbetoConnection connection)
        {

            // Records whether this call created the connection, so it closes only a connection it
            // opened itself and leaves a caller's connection open for further work.
            bool innerConnection = connection == null;
            string storedProcedure = $"spGet_{appCode}_IndexByDirectory";
            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, true);
            pc.Add("onlyFolders", ParameterDirection.Input, onlyFolders, DbType.Boolean, true);
            pc.Add("deleted", ParameterDirection.Input, deleted, DbType.Boolean, true);
            pc.Add("received", ParameterDirection.Input, received, DbType.Boolean, true);

            // Fields are added in collection order. A field named Level1 with value Docs becomes
            // the input pLevel1 = "Docs", and every field value is typed as a string.
            foreach (var fieldData in fieldDataCollection)
            {
                pc.Add($"p{fieldData.Name}", ParameterDirection.Input, fieldData.Value, DbType.String, true);
            }

            if (innerConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }
            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);
            if (innerConnection) { connection.Close(); }

            return resultTable;
        }

        /// <summary>
        /// Searches the owner's index pool with a full-text term through spGet_{code}_IndexPool,
        /// always on a connection it opens and closes itself.
        /// </summary>
        public DataTable Get(string applicationCode, int ownerId, string fulltext)
        {
            string storedProcedure = $"spGet_{applicationCode}_IndexPool";
            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("OwnerId", ParameterDirection.Input, ownerId, DbType.Int32, true);
            pc.Add("fulltext", ParameterDirection.Input, fulltext, DbType.String, true);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);
            connection.Close();

            return resultTable;
        }

        /// <summary>
        /// Returns the owner's recent entries from spGet_{code}_Recents on a connection it opens
        /// and closes itself.
        /// </summary>
        public DataTable GetRecents(string applicationCode, int ownerId)
        {
            string storedProcedure = $"spGet_{applicationCode}_Recents";
            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("OwnerId", ParameterDirection.Input, ownerId, DbType.Int32, true);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);
            connection.Close();

            return resultTable;
        }

        /// <summary>
        /// Returns the info rows for one index of one owner from spGet_{code}_IndexPoolInfo. It
        /// joins the caller's connection when one is given and otherwise opens and closes its own.
        /// </summary>
        public DataTable GetIndexInfo(long indexId, int ownerId, string applicationCode, IFenbetoConnection connection)
        {
            string storedProcedure = $"spGet_{applicationCode}_IndexPoolInfo";

            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("indexId", ParameterDirection.Input, indexId, DbType.Int32, true);
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, true);

            var innerConnection = connection == null;

            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection)
            {
                connection.Close();
            }


            return resultTable;
        }

        /// <summary>
        /// Lists the owner's deleted entries through spGet_{code}_Deleted on a connection it opens
        /// and closes itself.
        /// </summary>
        public DataTable GetDeleted(int ownerId, string applicationCode)
        {
            DataTable resultTable = null;
            string storedProcedure = $"spGet_{applicationCode}_Deleted";
            ParameterCollection pc = new ParameterCollection();
            pc.Add("OwnerId", ParameterDirection.Input, ownerId, DbType.Int32, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);
            connection.Close();

            return resultTable;
        }

        /// <summary>
        /// Needs a connection from the caller, because nothing here opens or closes one and a null
        /// connection fails at Execute.
        /// </summary>
        public int GetTotalFiles(string path, int ownerId, string applicationCode, IFenbetoConnection connection)
        {
            int totalFiles = 0;
            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("path", ParameterDirection.Input, path, DbType.String, true);
            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", $"spGet_{applicationCode}_TotalFiles", pc);

            // The count is the first cell of the first row converted with ToInt, so a cell holding
            // 17 gives 17. An empty result gives 0.
            totalFiles = resultTable.Rows.Count > 0 ? resultTable.Rows[0][0].ToString().ToInt() : 0;

            return totalFiles;
        }

        /// <summary>
        /// Returns files under path for the owner, with top and the recived flag passed through as
        /// inputs. It runs on the helper's FenbetoConnection without calling Open or Close here.
        /// </summary>
        public DataTable GetAllFilesInPath(string path, int ownerId, string applicationCode, int top, bool recived)
        {
            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("path", ParameterDirection.Input, path, DbType.String, true);
            pc.Add("top", ParameterDirection.Input, top, DbType.Int32, false);
            pc.Add("recived", ParameterDirection.Input, recived, DbType.Boolean, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            string storedProcedure = $"spGet_{applicationCode}_AllFileByPath";

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            return resultTable;
        }

        /// <summary>
        /// Takes the same inputs as GetAllFilesInPath but runs spGet_{code}_AllContentByPath, so
        /// the rows are whatever the content procedure returns for that path.
        /// </summary>
        public DataTable GetAllContentInPath(string path, int ownerId, string applicationCode, int top, bool recived)
        {
            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("path", ParameterDirection.Input, path, DbType.String, true);
            pc.Add("top", ParameterDirection.Input, top, DbType.Int32, false);
            pc.Add("recived", ParameterDirection.Input, recived, DbType.Boolean, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            string storedProcedure = $"spGet_{applicationCode}_AllContentByPath";

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            return resultTable;
        }

        /// <summary>
        /// Creates or updates one pool entry and returns its id. It returns 0 when the application
        /// has no fields defined or when the procedure gives no id back.
        /// </summary>
        public long Save(IndexFieldDataCollection fieldDataCollection, string observation, long? indexId, int applicationId, string applicationCode, int typeId, string indexSystemMachine, string indexSystemBarCode, string indexSystemIdentify, bool usingDoc, int userId, int? ownerId, IFenbetoConnection connection)
        {
            FieldCollection fieldCollection = null;
            // The field lookup runs before any parameter is built and receives the connection
            // argument as passed, before this method decides whether to open its own.
            fieldCollection = _fieldBiz.GetByApplication(fieldCollection, applicationId, connection);
            if (fieldCollection.Count == 0)
            {
                return 0;
            }

            DataTable resultTable = null;

            string storedProcedure = $"spSave_{applicationCode}_IndexPool";

            ParameterCollection pc = new ParameterCollection();

            // indexId is both sent and read back: the procedure's value for it is read from
            // OutputParameters after the call.
            pc.Add("indexId", ParameterDirection.InputOutput, indexId, DbType.Int64, true);
            pc.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);
            pc.Add("typeId", ParameterDirection.Input, typeId, DbType.Int32, true);
            pc.Add("indexSystemMachine", ParameterDirection.Input, indexSystemMachine, DbType.String, true);
            pc.Add("indexSystemBarCode", ParameterDirection.Input, indexSystemBarCode, DbType.String, true);
            pc.Add("indexSystemIdentify", ParameterDirection.Input, indexSystemIdentify, DbType.String, true);
            pc.Add("usingDoc", ParameterDirection.Input, usingDoc, DbType.Boolean, true);
            pc.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
            // Without an explicit owner, the saving user becomes the owner; ownerId null with
            // userId 42 sends ownerId 42.
            pc.Add("ownerId", ParameterDirection.Input, ownerId ?? userId, DbType.Int32, true);

            foreach (var fieldData in fieldDataCollection)
            {
                pc.Add($"p{fieldData.Name}", ParameterDirection.Input, fieldData.Value, DbType.String, true);
            }


            // The observation is added after all field inputs, under the name pObservation.
            pc.Add("pObservation", ParameterDirection.Input, observation, DbType.String, true);

            bool innerConnection = connection == null;

            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            long output = 0;
            // The id is taken only when output parameters exist and indexId is not empty, and it
            // is read before a self-opened connection is closed. A returned 1234 becomes 1234
            // through ToInt; otherwise the result stays 0.
            if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(((object)connection.OutputParameters["indexId"].Value).ToString()))
            {
                output = ((object)connection.OutputParameters["indexId"].Value).ToString().ToInt();
            }
            
            if (innerConnection)
            {
                connection.Close();
            }

            return output;
        }

        /// <summary>
        /// Reports whether a directory level made from the field values exists for the owner, using
        /// spCheck_{code}_Level.
        /// </summary>
        public bool CheckLevelExists(IndexFieldDataCollection fieldDataCollection, string applicationCode, int ownerId, bool recived, IFenbetoConnection connection)
        {
            string storedProcedure = $"spCheck_{applicationCode}_Level";
            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("recived", ParameterDirection.Input, recived, DbType.Boolean, false);

            foreach (var fieldData in fieldDataCollection)
            {
                pc.Add($"p{fieldData.Name}", ParameterDirection.Input, fieldData.Value, DbType.String, false);
            }

            var innerConnection = connection == null;

            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            DataTable resultTable = null;
            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection)
            {
                connection.Close();
            }

            // Rows[0] is read without a row count check, so the procedure is expected to return at
            // least one row. A first cell of 0 gives false, and 3 gives true.
            return resultTable.Rows[0][0].ToString().ToInt() > 0;
        }

        /// <summary>
        /// Runs entirely on the caller's connection, which must not be null; the caller decides on
        /// opening, closing and any transaction.
        /// </summary>
        public void Delete(long indexId, int ownerId, string applicationCode, IFenbetoConnection connection)
        {
            string storedProcedure = $"spDel_{applicationCode}_MyDocuments";

            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);

            DataTable resultTable = null;
            connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);
        }

        /// <summary>
        /// Like Delete, this uses only the caller's connection and sends the same owner and index
        /// inputs, to spRestore_{code}_MyDocuments.
        /// </summary>
        public void Restore(long indexId, int ownerId, string applicationCode, IFenbetoConnection connection)
        {
            string storedProcedure = $"spRestore_{applicationCode}_MyDocuments";

            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);

            DataTable resultTable = null;
            connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);
        }

        /// <summary>
        /// Sets the path of one index from the field values through spSave_{code}_Path, using the
        /// caller's connection when one is given.
        /// </summary>
        public void MoveToFile(long indexId, IndexFieldDataCollection fieldDataCollection, int ownerId, string applicationCode, IFenbetoConnection outterConnection)
        {
            string storedProcedure = $"spSave_{applicationCode}_Path";

            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);

            foreach (var fieldData in fieldDataCollection)
            {
                pc.Add($"p{fieldData.Name}", ParameterDirection.Input, fieldData.Value, DbType.String, false);
            }

            DataTable resultTable = null;

            IFenbetoConnection connection = outterConnection;
            var innerConnection = connection == null;
            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection) { connection.Close(); }
        }

        /// <summary>
        /// Sends pathToMove, the field values and the sent and received flags to
        /// spSave_{code}_PathFolder, opening its own connection only when none is given.
        /// </summary>
        public void MoveToFolder(string pathToMove, IndexFieldDataCollection fieldDataCollection, int ownerId, string applicationCode, bool isSent, bool received, IFenbetoConnection outterConnection)
        {
            string storedProcedure = $"spSave_{applicationCode}_PathFolder";

            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("pathToMove", ParameterDirection.Input, pathToMove, DbType.String, false);
            pc.Add("isSent", ParameterDirection.Input, isSent, DbType.Boolean, false);
            pc.Add("received", ParameterDirection.Input, received, DbType.Boolean, false);

            foreach (var fieldData in fieldDataCollection)
            {
                pc.Add($"p{fieldData.Name}", ParameterDirection.Input, fieldData.Value, DbType.String, false);
            }

            DataTable resultTable = null;

            IFenbetoConnection connection = outterConnection;
            var innerConnection = connection == null;
            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection) { connection.Close(); }
        }

        /// <summary>
        /// Runs only on the caller's connection and hands the procedure's table back to the caller.
        /// </summary>
        public DataTable DeleteFolder(string path, int ownerId, string applicationCode, bool received, IFenbetoConnection connection)
        {
            DataTable resultTable = null;
            string storedProcedure = $"spDel_{applicationCode}_MyDocumentsFolder";
            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false);
            pc.Add("path", ParameterDirection.Input, path, DbType.String, false);
            pc.Add("received", ParameterDirection.Input, received, DbType.Boolean, false);

            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            return resultTable;
        }

        /// <summary>
        /// Renames one level alias of an index and logs the change. It always opens its own
        /// connection, so it cannot join a transaction the caller holds.
        /// </summary>
        public void UpdateDirectoryLevel(string applicationCode, long indexId, int ownerId, string directoryLevelName, string oldAlias, string newAlias, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            string storedProcedure = $"spUpd_{applicationCode}_RenameMyDocument";

            DataTable resultTable = null;
            ParameterCollection pc = new ParameterCollection();
            pc.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, true);
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, true);
            // The parameter is named after the level passed in, so directoryLevelName picks which
            // procedure input carries the new alias. oldAlias is used only in the log entry.
            pc.Add(directoryLevelName, ParameterDirection.Input, newAlias, DbType.String, true);


            var connection = ConnectionHelper.FenbetoConnection;

            try
            {
                connection.Open();
                // The rename and the log insert share one ReadCommitted transaction on the same
                // connection, so a failing log insert also rolls back the rename.
                connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

                _logDataAccess.Insert(indexId, ownerId, applicationCode, _indexLogXmlHelper.GenerateRenameFileAliasXml(oldAlias, newAlias), connection, LogTypes.RenameFileAlias, assumeUserId, commonLogInformation);

                connection.CommitTransaction();
            }
            catch (Exception e)
            {
                // Any failure rolls back and is rethrown as FenbetoCustomException with code
                // NotSpecified, carrying only the original message. The finally block closes the
                // connection on both the success and the failure path.
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Moves one index from currentOwnerId to newOwnerId through spSave_{code}_IndexOwner,
        /// opening its own connection only when none is given.
        /// </summary>
        public void SetOwner(long indexId, int currentOwnerId, int newOwnerId, string applictionCode, IFenbetoConnection connection)
        {
            string storedProcedure = $"spSave_{applictionCode}_IndexOwner";

            ParameterCollection pc = new ParameterCollection();
            pc.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            pc.Add("currentOwnerId", ParameterDirection.Input, currentOwnerId, DbType.Int32, false);
            pc.Add("newOwnerId", ParameterDirection.Input, newOwnerId, DbType.Int32, false);

            var innerConnection = connection == null;

            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            DataTable resultTable = null;
            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Moves everything under a path between owners and passes an observation to add, through
        /// spSave_{code}_PathOwner.
        /// </summary>
        public void SetOwner(string path, string observationToAdd, int currentOwnerId, int newOwnerId, string applictionCode, IFenbetoConnection connection)
        {
            string storedProcedure = $"spSave_{applictionCode}_PathOwner";

            ParameterCollection pc = new ParameterCollection();
            pc.Add("path", ParameterDirection.Input, path, DbType.String, false);
            pc.Add("currentOwnerId", ParameterDirection.Input, currentOwnerId, DbType.Int32, false);
            pc.Add("newOwnerId", ParameterDirection.Input, newOwnerId, DbType.Int32, false);
            pc.Add("observation", ParameterDirection.Input, observationToAdd, DbType.String, false);

            var innerConnection = connection == null;

            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            DataTable resultTable = null;
            resultTable = connection.Execute<DataTable>(resultTable, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Writes a new observation for an index, tagged with the user, through
        /// spSave_{code}_Observation. Unlike most methods here, its inputs carry a p prefix.
        /// </summary>
        public void UpdateObservation(long indexId, string observation, int userId, string applicationCode, IFenbetoConnection connection)
        {
            string storedProcedure = $"spSave_{applicationCode}_Observation";

            bool innerConnection = connection == null;

            ParameterCollection pc = new ParameterCollection();
            pc.Add("pIndexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            pc.Add("pObservation", ParameterDirection.Input, observation, DbType.String, false);
            pc.Add("pUserId", ParameterDirection.Input, userId, DbType.Int32, false);

            if (innerConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }
            
            DataTable result = new DataTable();
            result = connection.Execute<DataTable>(result, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection)
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Restores a path for the owner through spRestore_{code}_Path, opening its own connection
        /// only when none is given.
        /// </summary>
        public void RestorePath(string path, string applicationCode, int ownerId, IFenbetoConnection connection)
        {
            bool innerConnection = connection == null;
            string storedProcedure = $"spRestore_{applicationCode}_Path";

            ParameterCollection pc = new ParameterCollection();
            pc.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int64, false);
            pc.Add("pathToRestore", ParameterDirection.Input, path, DbType.String, false);

            if (innerConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }
            DataTable result = new DataTable();
            result = connection.Execute<DataTable>(result, "p_MyDocuments", storedProcedure, pc);

            if (innerConnection)
            {
                connection.Close();
            }
        }
    }
}
