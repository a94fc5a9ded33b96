/*
 * Declares the process operations callers program against. It covers deleting and saving processes
 * and their snapshots, generic lookups typed by TResult, and raw ADO.NET reads returning a
 * DataRow, DataRowCollection or DataTable for settings, published files and snapshot info. In
 * every generic method the result argument fixes TResult through type inference. Several methods
 * take nullable int keys alongside required ones.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IProcessBiz
    {
        void Delete(int id);
        void DeleteSnapShot(int id);
        /// <summary>
        /// The four Get overloads differ by their extra inputs: application id with ResultType, an
        /// out count, ResultType alone, or a plain id.
        /// </summary>
        TResult Get<TResult>(TResult result, Filter filter, int applicationId, ResultType type);
        TResult Get<TResult>(TResult result, Filter filter, out int? count);
        TResult Get<TResult>(TResult result, Filter filter, ResultType type);
        TResult Get<TResult>(TResult result, int id);
        /// <summary>
        /// Lookups by application id come in three shapes: filter plus out count, filter plus
        /// explicit orderBy, sortDir and ResultType, or ordering and ResultType without a filter.
        /// </summary>
        TResult GetByApplication<TResult>(TResult result, int applicationId, Filter filter, out int? count);
        TResult GetByApplication<TResult>(TResult result, int applicationId, Filter filter, string orderBy, string sortDir, ResultType resultType);
        TResult GetByApplication<TResult>(TResult result, int applicationId, string orderBy, string sortDir, ResultType resultType);
        DataRowCollection GetGlobalScriptFile(int applicationId, int userId);
        DateTime GetLastExecutionDate(int processId);
        /// <summary>
        /// GetPublisheFile is overloaded by id, by event name with a set of optional scoping ids,
        /// and by name; each takes an optional userId.
        /// </summary>
        DataRow GetPublisheFile(int? id, int? userId);
        DataRow GetPublisheFile(string eventName, int applicationId, int? queueId, int? situationId, int? pendencyId, int? documentTypeId, int? groupDocumentId, int? userId);
        DataRow GetPublisheFile(string name, int? userId);
        DataRow GetSetting(int processId, int? profileId);
        DataTable GetSnapShotInfo(int? id, int? procId, int? prfId, int? idxSrcId);
        string LoadSnapShot(int id, int? procId, int? prfId, int? idxSrcId);
        /// <summary>
        /// Of the four Save overloads, only the one taking a nullable id returns an int.
        /// </summary>
        void Save(int id, bool active, long userId);
        void Save(int id, string option, int? documentGroupId, int? documentTypeId, int? queueId, int? situationDocId, int? pendencyId);
        void Save(int id, string xmlSettings, string publishedFile, int xmlHashCode, long userId);
        int Save(int? id, string name, string alias, string description, int order, bool active, int priority, int appId, int eventId, string userLogin, int? serverWinserviceId, string publishedFile, long userId);
        int SaveSnapShot(int? id, int processId, int? profileId, int scannerId, bool isNew, string xml);
        /// <summary>
        /// Takes the same fields as the int-returning Save, except that id is not nullable and
        /// there are no active or userId parameters.
        /// </summary>
        void Update(int id, string name, string alias, string description, int order, int priority, int appId, int eventId, string userLogin, int? serverWinserviceId, string publishedFile);
    }
}
