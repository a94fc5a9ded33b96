/*
 * Declares server operations: lookups by id, name or filter, delete, save, and reading or saving a
 * server's Windows-service settings.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IServerBiz
    {
        void Delete(int id);
        /// <summary>
        /// Each generic Get takes a TResult and returns that same type. Row counts come back
        /// through the nullable out parameter.
        /// </summary>
        TResult Get<TResult>(TResult result, int? id, out int? count, Filter filter);
        TResult Get<TResult>(TResult result, out int? count, Filter filter);
        TResult Get<TResult>(TResult result, string name, out int? count, Filter filter, string orderBy, string sortDir);
        TResult GetServerbyName<TResult>(TResult result, string name);
        TResult GetServerWinServiceSettings<TResult>(TResult result, string serverName, string serviceNameSpace);
        int Save(int? id, string name, string description, string logPath, string tempPath, bool completeLog, string userLogin);
        object SaveWinServiceSettings(int serverId, int winServiceId, string userLogin);
    }
}
