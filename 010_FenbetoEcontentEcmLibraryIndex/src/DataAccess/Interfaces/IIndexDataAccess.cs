/*
 * Declares the data-access contract for document index records. It covers blocking and unblocking,
 * deletion and restore, and row reads returned as DataTable or DataSet. It also covers field-data
 * queries, full-text search and its log, system-index saves, and field, flow and date updates.
 * Many operations come as overload pairs: one names the acting user by a numeric userId plus an
 * optional assumed-user id, the other by a UserLoggedEntity. Further overloads add a
 * caller-supplied IFenbetoConnection. Nearly every member takes an applicationCode string, and
 * most mutating members take a LogTypes value and a CommonLogInformation alongside the change.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IIndexDataAccess
    {
        /// <summary>
        /// Names the acting user by userId plus an optional userAssumeId, while the next overload
        /// passes a UserLoggedEntity instead; both also take a separate UserEntity and a prepared
        /// xmlLog string.
        /// </summary>
        void BlockDocument(long id, string applicationCode, UserEntity user, int userId, int? userAssumeId, LogTypes logType, string xmlLog, CommonLogInformation commonLogInformation);
        void BlockDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, LogTypes logType, string xmlLog, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Takes no user, log type or CommonLogInformation, unlike the block, delete and update
        /// members around it.
        /// </summary>
        void ChangeIndexType(long indexId, int indexTypeId, string appCode);
        /// <summary>
        /// The overload below is identical apart from an extra caller-supplied IFenbetoConnection
        /// placed before the CommonLogInformation.
        /// </summary>
        void Delete(long id, string applicationCode, bool permanent, UserLoggedEntity currentUser, LogTypes logType, string xmlLog, CommonLogInformation commonLogInformation);
        void Delete(long id, string applicationCode, bool permanent, UserLoggedEntity currentUser, LogTypes logType, string xmlLog, IFenbetoConnection connection, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Reports a count through a nullable out parameter; ResultIndexType picks System or Data,
        /// and IndexSystem carries the same value as System.
        /// </summary>
        DataTable Get(Filter filter, string applicationCode, ResultIndexType type, out int? count);
        /// <summary>
        /// Every filter argument, including rowcount, is nullable.
        /// </summary>
        DataTable Get(long? id, long? doctypeId, long? queueId, long? situationId, long? pendencyId, long? rowcount, string applicationCode);
        string GetBlockedUser(long id, string applicationCode);
        DbType GetDbType(int dataType);
        /// <summary>
        /// Unlike the other reads it returns a DataSet, which can hold more than one table.
        /// </summary>
        DataSet GetDeleted(int afterDays, int rowCount, int? queueId, int? situationId, int? pendencyId, string applicationCode);
        /// <summary>
        /// Answers with a bool rather than rows; the index id, user id and isSilent may all be
        /// null.
        /// </summary>
        bool GetDocumentByPermission(long? indexId, int applicationId, string applicationCode, int? userId, int permissionId, bool? isSilent);
        DataTable GetDocumentFullTextSearch(string key, string applicationCode, int userId, int applicationId, int topRank, bool isMydocument, bool freetext);
        /// <summary>
        /// Six GetFieldData overloads exist; this one and the next four share the long parameter
        /// list and the out count, differing in whether a FieldCollection or a currentConnection is
        /// passed.
        /// </summary>
        DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId, string applicationCode, int? userId, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count);
        /// <summary>
        /// The only overload with allQueue and allDoc; both are required here, while
        /// currentConnection defaults to null.
        /// </summary>
        DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId, string applicationCode, int? userId, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count, bool allQueue, bool allDoc, IFenbetoConnection currentConnection = null);
        DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId, int applicationId, string applicationCode, int? userId, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count, IFenbetoConnection currentConnection);
        DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, long? indexId, int applicationId, string applicationCode, int? userId, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count);
        DataTable GetFieldData(IndexFieldDataCollection fieldDataCollection, long? indexId, int applicationId, string applicationCode, int? userId, string listIds, bool showDeleted, string sort, string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, out int count, IFenbetoConnection currentConnection);
        /// <summary>
        /// A short form needing only ids and a connection; embed is a nullable bool defaulting to
        /// false, so callers can also pass null explicitly.
        /// </summary>
        DataTable GetFieldData(long? indexId, int applicationId, string applicationCode, int? userId, IFenbetoConnection currentConnection, bool? embed = false);
        /// <summary>
        /// Same shape as the short GetFieldData except that userId is a non-nullable int and there
        /// is no embed argument.
        /// </summary>
        DataTable GetFieldDataForService(long? indexId, int applicationId, string applicationCode, int userId, IFenbetoConnection currentConnection);
        DataTable GetFieldDataId(IndexFieldDataCollection fieldDataCollection, int applicationId, string applicationCode, int userId, int topValue);
        DataTable GetFieldValueByName(string appCode, int indId, string fieldName);
        /// <summary>
        /// Index ids arrive as an array of nullable ints, whereas the other members use long ids,
        /// so an id above int.MaxValue cannot be passed here.
        /// </summary>
        DataTable GetIndexesStatus(UserLoggedEntity currentUser, int?[] indIds, string applicationCode);
        DataTable GetLastDocumentsAccessed(int currentUserId, string permissionName, bool? isSilent, int rowsAmount);
        DataTable GetWatcherDocument(int? cycle, int? docTypeId, int? queueId, int? situationId, int? pendencyId, IndexFieldDataCollection fields, string ignoreQueues, int applicationId, string applicationCode, int processId, UserLoggedEntity currentUser);
        /// <summary>
        /// retrieved is a short, so a caller holding an int result count must narrow it to fit.
        /// </summary>
        void InsertFullextSearchLog(string searchKey, int elapsedTime, short retrieved, string inApp, int userId, int? assumeUserId, bool isSsl, string machineClient, string ipClient, string serverName, string serverIp);
        void Restore(long id, int applicationId, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Three SaveIndexSystem overloads: numeric user ids with a connection, a UserLoggedEntity
        /// without one, and a UserLoggedEntity with one.
        /// </summary>
        long SaveIndexSystem(IndexSystemInputEntity index, int applicationId, string applicationCode, int userId, int? userAssumeId, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation);
        long SaveIndexSystem(IndexSystemInputEntity index, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);
        long SaveIndexSystem(IndexSystemInputEntity index, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation);
        void UnBlockDocument(long id, string applicationCode, UserLoggedEntity user, LogTypes logType, string blockedWith, string xmlLog, CommonLogInformation commonLogInformation);
        void UpdateIndex(long id, int queueId, int situationId, int pendencyId, int applicationId, string applicationCode, AUserEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Takes the table and field names plus one nullable argument per value type: string,
        /// DateTime, decimal, bool and double.
        /// </summary>
        void UpdateIndex(long id, string applicationCode, string applicationTableName, string fieldName, string fieldString, DateTime? fieldDateTime, decimal? fieldDecimal, bool? fieldBoolean, double? fieldDouble, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);
        void UpdateIndexDataFlow(IndexDataFlowUpdateEntity index, string applicationCode, int userId, int? userAssumeId, LogTypes logType, CommonLogInformation commonLogInformation);
        void UpdateIndexDataFlow(IndexDataFlowUpdateEntity index, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Unlike the UpdateIndexDataFlow overloads, this one requires a caller-supplied
        /// IFenbetoConnection.
        /// </summary>
        void UpdateIndexDataVersionJoin(IndexDataFlowUpdateEntity index, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation);
        void UpdateIndexDate(long indexId, string applicationCode);
        void UpdateIndexDate(long indexId, string applicationCode, IFenbetoConnection connection);
    }
}
