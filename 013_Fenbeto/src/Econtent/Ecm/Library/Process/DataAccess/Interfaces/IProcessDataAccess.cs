/*
 * Declares storage access for processes. It covers DataTable listings and lookups, single-row
 * reads of settings and published files, and Save overloads for activation, routing targets, XML
 * settings and full records. It also covers snapshot create, read, update and delete.
 */
using System.Data;

using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface IProcessDataAccess
    {
        void Delete(int id);

        void DeleteSnapShot(int id);

        DataTable Get(int? applicationId, Filter filter, out int? count);

        DataTable Get(int? id, int? applicationId, Filter filter, string orderBy, string sortDir, ResultType resultType);

        DataRowCollection GetGlobalScriptFile(int applicationId, int userId);

        DataTable GetLastExecutionDate(int processId);

        /// <summary>
        /// Returns one DataRow rather than a table, and all ten criteria are nullable.
        /// </summary>
        DataRow GetPublisheFile(int? id, string name, string eventName, int? applicationId, int? queueId, int? situationId, int? pendencyId, int? documentTypeId, int? groupDocumentId, int? userId);

        DataRow GetSetting(int processId, int? profileId);

        DataTable GetSnapShotInfo(int? id, int? processId, int? profile, int? idxSourceId);

        string LoadSnapShotConfiguration(int id, int? procId, int? prfId, int? idxSrcId);

        void Save(int id, bool active, long userId);

        void Save(int id, int option, int? documentGroupId, int? documentTypeId, int? queueId, int? situationDocId, int? pendencyId);

        /// <summary>
        /// Stores the settings XML together with its hash code and the published file for an
        /// existing process id.
        /// </summary>
        void Save(int id, string xmlSettings, string publishedFile, int xmlHashCode, long userId);

        /// <summary>
        /// This full-record save takes a nullable id and returns an int, unlike the void overloads,
        /// which need an id.
        /// </summary>
        int Save(int? id, string name, string alias, string description, int order, bool? active, int priority, int appId, int eventId, string userLogin, int? serverWinserviceId, string publishedFile, long? userId);

        int SaveSnapShot(int? id, int processId, int? profileId, int scannerId, string xml);

        void UpdSnapShot(int? id, string xml);
    }
}
