using System;
using System.Collections.Generic;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Index operations. Many members come in overload families that differ only by how the user is
    /// passed: UserLoggedEntity, or a plain user id plus an optional assumed user id. Generic
    /// members take a result argument of the wanted type and return that same type. The
    /// GetFieldData overloads place the four codFlow string parameters at different positions:
    /// before listIds in one overload, after filter in the others. Because these are all strings,
    /// swapping them in a positional call still compiles, so use named arguments or check the
    /// order. The first GetFieldData overload adds allQueue and allDoc after the out count. Index
    /// ids are long almost everywhere, but GetFieldValueByName takes int and GetIndexesStatus takes
    /// int?[], so callers must narrow those ids.
    /// </summary>
    public interface IIndexBiz
    {
        /// <summary>
        /// Block document an return object
        /// </summary>
        /// <param name="id">indexID</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="currentUser">Current User</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void BlockDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Block document an return object
        /// </summary>
        /// <param name="id">indexID</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="currentUser">Current User</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void BlockDocumentNewDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Block document an return object
        /// </summary>
        /// <param name="id">indexID</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="userId">User Id</param>
        /// <param name="userAssumeId">User Assume Id</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void BlockDocumentPreIndex(long id, string applicationCode, UserEntity user, int userId, int? userAssumeId, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Block document an return object
        /// </summary>
        /// <param name="id">indexID</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="currentUser">Current User</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void BlockDocumentPreIndex(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Change index type
        /// </summary>
        /// <param name="indexId">Index id</param>
        /// <param name="indexTypeId">indexType id</param>
        /// <param name="appCode">Application code</param>
        void ChangeIndexType(long indexId, int indexTypeId, string appCode);

        /// <summary>
        /// delete index
        /// </summary>
        /// <param name="id">index id</param>
        /// <param name="applicationId">Application id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="permanent">Indicates whether the deletion is permanent or just a disable</param>
        /// <param name="logType">Log type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void Delete(long id, int applicationId, string applicationCode, UserLoggedEntity currentUser, bool permanent, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Do the AdHocUser
        /// </summary>
        /// <param name="indexId">indexId</param>
        /// <param name="applicationCode">applicationCode</param>
        /// <param name="userTo">User To</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="logType">Log Type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void DoAdHocUser(long indexId, string applicationCode, UserEntity userTo, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Get Data Table
        /// </summary>
        /// <param name="id">Index Id</param>
        /// <param name="doctypeId">Doctype Id</param>
        /// <param name="queueId">Queue Id</param>
        /// <param name="situationId">Situation Id</param>
        /// <param name="pendencyId">Pendency Id</param>
        /// <param name="rowcount">Row count</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <returns>Data Table</returns>
        DataTable Get(long? id, long? doctypeId, long? queueId, long? situationId, long? pendencyId, long? rowcount, int applicationId, string applicationCode, UserLoggedEntity currentUser);

        /// <summary>
        /// Get Index
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="id">Index id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <returns>Result object</returns>
        TResult Get<TResult>(TResult result, long id, string applicationCode, UserLoggedEntity currentUser);

        /// <summary>
        /// Get document
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="count">number of documents on the queue</param>
        /// <param name="applicationCode">Application group connection</param>
        /// <param name="currentUser">Application current user</param>
        /// <param name="indexType">Index Type</param>
        /// <returns>Result object</returns>
        TResult Get<TResult>(TResult result, out int? count, string applicationCode, UserLoggedEntity currentUser, ResultIndexType indexType);

        /// <summary>
        /// Get Application Table Name
        /// </summary>
        /// <param name="fieldName">Field name</param>
        /// <param name="applicationCode">Application Code</param>
        /// <returns>String</returns>
        string GetApplicationTableName(string fieldName, string applicationCode);

        /// <summary>
        /// Get Blocked User
        /// </summary>
        /// <param name="id">Index Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <returns>Blocked user name</returns>
        string GetBlockedUser(long id, string applicationCode);

        /// <summary>
        /// Get Blocked User
        /// </summary>
        /// <param name="id">Index Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <returns>Blocked user name</returns>
        string GetBlockedUser(long id, string applicationCode, UserLoggedEntity currentUser);

        /// <summary>
        /// Get Documents Deleted
        /// </summary>
        /// <param name="afterDays">afterDays</param>
        /// <param name="rowCount">Row count</param>
        /// <param name="queueId">Queue Id</param>
        /// <param name="situationId">Situation Id</param>
        /// <param name="pendencyId">Pendency Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <returns>Data Set</returns>
        DataSet GetDeleted(int afterDays, int rowCount, int? queueId, int? situationId, int? pendencyId, int applicationId, string applicationCode, UserLoggedEntity currentUser);

        /// <summary>
        /// Get Document Full Text Search
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="selectedAppCode">Selected Application Code</param>
        /// <param name="topRank">Top Rank</param>
        /// <param name="appCodePool">Is an alias of logical drive in which the document file is stored</param>
        /// <param name="appIdPool">Pool Application Id</param>
        /// <param name="userId">User Id</param>
        /// <param name="assumeUserId">Assume User Id</param>
        /// <param name="permissionName">Permission Name</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        /// <returns>Data Table</returns>
        DataTable GetDocumentFullTextSearch(string key, string selectedAppCode, int topRank, string appCodePool, int? appIdPool, int userId, int? assumeUserId, string permissionName, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Get Field Data
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="fieldDataCollection">Application Group Connection</param>
        /// <param name="fieldCollection">fieldCollection</param>
        /// <param name="indexId">indexId</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">Application Group Connection</param>
        /// <param name="userId">User ID</param>
        /// <param name="codFlowExecuteUid">CodFlowExecuteUId</param>
        /// <param name="codFlowExecute">CodFlowExecute</param>
        /// <param name="codFlowExecuteTaskUid">CodFlowExecuteTaskUid</param>
        /// <param name="codFlowExecuteTask">CodFlowExecuteTask</param>
        /// <param name="listIds">IDs of the queues</param>
        /// <param name="showDeleted">Show only the deleted files</param>
        /// <param name="sort">fields to sort by</param>
        /// <param name="sortDir">Sort by ascending or descending</param>
        /// <param name="filter">Search </param>
        /// <param name="count">Returns the number of records on the search</param>
        TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId,
                                    int applicationId, string applicationCode, int? userId, string listIds, bool showDeleted, string sort,
                                    string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
                                    string codFlowExecuteTask, out int count, bool allQueue, bool allDoc);

        /// <summary>
        /// Get Field Data Collection
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="fieldDataCollection">Application Group Connection</param>
        /// <param name="fieldCollection">fieldCollection</param>
        /// <param name="indexId">indexId</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">Application Group Connection</param>
        /// <param name="userId">User ID</param>
        /// <param name="codFlowExecuteUid">CodFlowExecuteUId</param>
        /// <param name="codFlowExecute">CodFlowExecute</param>
        /// <param name="codFlowExecuteTaskUid">CodFlowExecuteTaskUid</param>
        /// <param name="codFlowExecuteTask">CodFlowExecuteTask</param>
        /// <param name="listIds">IDs of the queues</param>
        /// <param name="showDeleted">Show only the deleted files</param>
        /// <param name="sort">fields to sort by</param>
        /// <param name="sortDir">Sort by ascending or descending</param>
        /// <param name="filter">Search </param>
        /// <param name="count">Returns the number of records on the search</param>
        TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId,
            int applicationId, string applicationCode, int? userId, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
            string codFlowExecuteTask, string listIds, bool showDeleted, string sort,
            string sortDir, Filter filter, out int count);

        /// <summary>
        /// Get Field Data Collection
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="fieldDataCollection">Application Group Connection</param>
        /// <param name="fieldCollection">fieldCollection</param>
        /// <param name="indexId">indexId</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">Application Group Connection</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="listIds">IDs of the queues</param>
        /// <param name="showDeleted">Show only the deleted files</param>
        /// <param name="sort">fields to sort by</param>
        /// <param name="sortDir">Sort by ascending or descending</param>
        /// <param name="filter">Search </param>
        /// <param name="codFlowExecuteUid">CodFlowExecuteUId</param>
        /// <param name="codFlowExecute">CodFlowExecute</param>
        /// <param name="codFlowExecuteTaskUid">CodFlowExecuteTaskUid</param>
        /// <param name="codFlowExecuteTask">CodFlowExecuteTask</param>
        /// <param name="count">Returns the number of records on the search</param>
        TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, FieldCollection fieldCollection, long? indexId,
            int applicationId, string applicationCode, UserLoggedEntity currentUser, string listIds, bool showDeleted, string sort,
            string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
            string codFlowExecuteTask, out int count);

        /// <summary>
        /// Get Field Data Collection
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="fieldDataCollection">Application Group Connection</param>
        /// <param name="indexId">indexId</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">Application Group Connection</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="listIds">IDs of the queues</param>
        /// <param name="showDeleted">Show only the deleted files</param>
        /// <param name="sort">fields to sort by</param>
        /// <param name="sortDir">Sort by ascending or descending</param>
        /// <param name="filter">Search </param>
        /// <param name="codFlowExecuteUid">CodFlowExecuteUId</param>
        /// <param name="codFlowExecute">CodFlowExecute</param>
        /// <param name="codFlowExecuteTaskUid">CodFlowExecuteTaskUid</param>
        /// <param name="codFlowExecuteTask">CodFlowExecuteTask</param>
        /// <param name="count">Returns the number of records on the search</param>
        TResult GetFieldData<TResult>(TResult result, IndexFieldDataCollection fieldDataCollection, long? indexId,
            int applicationId, string applicationCode, UserLoggedEntity currentUser, string listIds, bool showDeleted, string sort,
            string sortDir, Filter filter, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid,
            string codFlowExecuteTask, out int count);

        /// <summary>
        /// Get Field Data Collection
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="indexId">indexId</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">Application Group Connection</param>
        /// <param name="currentUserId">Current User Id </param>
        /// <param name="Embed">Embed</param>
        TResult GetFieldData<TResult>(TResult result, long indexId, int applicationId, string applicationCode, int? currentUserId, bool? Embed = false);

        /// <summary>
        /// Get Field Data Collection
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="indexId">indexId</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">Application Group Connection</param>
        /// <param name="currentUser">Current User</param>
        TResult GetFieldData<TResult>(TResult result, long indexId, int applicationId, string applicationCode, UserLoggedEntity currentUser);

        /// <summary>
        /// Get Field Data For Service
        /// </summary>
        /// <param name="result">Result object</param>
        /// <param name="indexId">Index Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <returns></returns>
        TResult GetFieldDataForService<TResult>(TResult result, long indexId, int applicationId, string applicationCode, UserLoggedEntity currentUser);

        /// <summary>
        /// Get Field Data IDs
        /// </summary>
        /// <param name="fieldDataCollection">fieldDataCollection</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">Application Group Connection</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="topValue">Value limiter the search SQL</param>
        /// <returns>List of Ids</returns>
        List<long> GetFieldDataId(IndexFieldDataCollection fieldDataCollection, int applicationId, string applicationCode, UserLoggedEntity currentUser, int topValue);

        /// <summary>
        /// Get the Field Value By Name
        /// </summary>
        /// <param name="appCode">Application Code</param>
        /// <param name="indId">Index Id</param>
        /// <param name="fieldName">Field Name</param>
        /// <returns>Data Table</returns>
        DataTable GetFieldValueByName(string appCode, int indId, string fieldName);

        /// <summary>
        /// Get Indexes Status
        /// </summary>
        /// <param name="currentUser">Current User</param>
        /// <param name="indIds">Index Ids</param>
        /// <param name="applicationCode">Application Code</param>
        DataTable GetIndexesStatus(UserLoggedEntity currentUser, int?[] indIds, string applicationCode);

        /// <summary>
        /// Unlike most members here, this takes no application id or code, so it is not scoped to
        /// one application by its signature. rowsAmount is passed as is.
        /// </summary>
        DataTable GetLastDocumentsAccessed(int currentUserId, string permissionName, bool isSilent, int rowsAmount);

        /// <summary>
        /// Get watcher document
        /// </summary>
        /// <param name="cycle">cycle</param>
        /// <param name="docTypeId">docTypeId</param>
        /// <param name="queueId">queueId</param>
        /// <param name="situationId">situationId</param>
        /// <param name="pendencyId">pendencyId</param>
        /// <param name="fields">fields</param>
        /// <param name="ignoreQueues">ignoreQueues</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">applicationCode</param>
        /// <param name="processId">processId</param>
        /// <param name="currentUser">currentUser</param>
        /// <returns>Object</returns>
        DataTable GetWatcherDocument(int? cycle, int? docTypeId, int? queueId, int? situationId, int? pendencyId, IndexFieldDataCollection fields, string ignoreQueues, int applicationId, string applicationCode, int processId, UserLoggedEntity currentUser);

        /// <summary>
        /// Insert Fullext Search Log
        /// </summary>
        /// <param name="searchKey">Search key</param>
        /// <param name="elapsedTime">Elapsed time</param>
        /// <param name="retrieved">Retrieved</param>
        /// <param name="inApp">In application</param>
        /// <param name="userId">User id</param>
        /// <param name="assumeUserId">Assume user id</param>
        /// <param name="isSsl">Is SSL</param>
        /// <param name="machineClient">Machine client</param>
        /// <param name="ipClient">IP client</param>
        /// <param name="serverName">Server name</param>
        /// <param name="serverIp">Server IP</param>
        void InsertFullextSearchLog(string searchKey, int elapsedTime, short retrieved, string inApp, int userId, int? assumeUserId, bool isSsl, string machineClient, string ipClient, string serverName, string serverIp);

        /// <summary>
        /// Document is Blocked?
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <returns>True or False</returns>
        bool IsBlocked(long id, string applicationCode);

        /// <summary>
        /// Document is Blocked?
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <returns>True or False</returns>
        bool IsBlocked(long id, string applicationCode, UserLoggedEntity currentUser);

        /// <summary>
        /// Is Permitted Document
        /// </summary>
        /// <param name="indexId">Index Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUserId">Current User Id</param>
        /// <param name="permissionId">Permission Id</param>
        /// <param name="isSilent">Is silent</param>
        /// <returns>Boolean</returns>
        bool IsPermittedDocument(long indexId, int applicationId, string applicationCode, int? currentUserId, int permissionId, bool isSilent);

        /// <summary>
        /// Join
        /// </summary>
        /// <param name="indexIdMain">Indexes master</param>
        /// <param name="indexIdsToJoin">Indexes to join</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">applicationCode</param>
        /// <param name="user">user</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void Join(long indexIdMain, long[] indexIdsToJoin, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Join Replace
        /// </summary>
        /// <param name="indexIdMain">Index Id Main</param>
        /// <param name="indexIdToJoin">Index Id to Join</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void JoinReplace(long indexIdMain, long indexIdToJoin, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Join Version
        /// </summary>
        /// <param name="sourceList">Indexes source</param>
        /// <param name="indexId">Index Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="indexDataFlow">Indexes Data Flow</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void JoinVersion(Dictionary<string, bool> sourceList, long indexId, int applicationId, string applicationCode, UserLoggedEntity user, AIndexInputEntity indexDataFlow, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Join Version
        /// </summary>
        /// <param name="sourceList">Indexes source</param>
        /// <param name="indexId">Index Id</param>
        /// <param name="applicationId">Application ID</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void JoinVersion(Dictionary<string, bool> sourceList, long indexId, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Restore Index
        /// </summary>
        /// <param name="id">Index Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void Restore(long id, int applicationId, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="indexInput">Indexes Data Flow</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="applicationCode">applicationCode</param>
        /// <param name="userId">userId</param>
        /// <param name="userAssumeId">userAssumeId</param>
        /// <param name="logType">Log Type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        long Save(AIndexInputEntity indexInput, int applicationId, string applicationCode, int userId, int? userAssumeId, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="indexInput">Indexes Data Flow</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="logType">Log Type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        long Save(AIndexInputEntity indexInput, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="id">Index Id</param>
        /// <param name="queueId">Queue Id</param>
        /// <param name="situationId">Situation Id</param>
        /// <param name="pendencyId">Pendency Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="logType">Log Type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void Save(long id, int queueId, int situationId, int pendencyId, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Save Copy of My Document
        /// </summary>
        /// <param name="indexInput">Index Input</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="applicationAlias">Application Alias</param>
        /// <param name="mydocumentIndId">My Document Id</param>
        /// <param name="poolCode">Pool Code</param>
        /// <param name="url">URL</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        /// <returns></returns>
        long SaveCopyOfMyDocument(AIndexInputEntity indexInput, int applicationId, string applicationCode, UserLoggedEntity currentUser, string applicationAlias, long[] mydocumentIndId, string poolCode, string url, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Save To Move Application
        /// </summary>
        /// <param name="indexInput"></param>
        /// <param name="myDocumentIndexId">My Document Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="logType">Log Type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        long SaveToMoveApplication(AIndexInputEntity indexInput, long[] myDocumentIndexId, int applicationId, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// UnBlock Document an return object
        /// </summary>
        /// <param name="id">Index Id</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="user">User </param>
        /// <param name="currentUser">Current User</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void UnBlockDocument(long id, string applicationCode, UserEntity user, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);

        /// <summary>
        /// The field is named by string, and its value is passed as text together with the name of
        /// its data type.
        /// </summary>
        void UpdateIndexField(long indexId, string applicationCode, string fieldName, string fieldValue, string dataType, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);
    }
}
