/*
 * Declares server storage: delete by id, a query with a filter, a sort order and a count, a lookup
 * by name, and a save that returns an int.
 */
using System.Data;

using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface IServerDataAccess
    {
        void Delete(int id);

        DataTable Get(int? id, string name, Filter filter, out int? count, string orderBy, string sortDir, ResultType type);

        DataTable Get(string name);

        int Save(int? id, string name, string description, string logPath, string tempPath, bool completeLog, string userLogin);
    }
}
