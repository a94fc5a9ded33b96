/*
 * Declares Windows-service storage: DataTable queries by server and service ids, by id, or by
 * Filter with a count, plus a settings save that returns an int.
 */
using System.Data;

using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface IWindowsServiceDataAccess
    {
        DataTable Get(int? serverId, int? winServiceId, Filter filter, ResultType type);
        DataTable GetById(int? id, ResultType type, bool? onlyPoolSuported);
        DataTable GetWindowsServices(Filter filter, out int? count);
        int Save(int serverId, int winServiceId, int thread, int interval, string setting, string userLogin);
    }
}
