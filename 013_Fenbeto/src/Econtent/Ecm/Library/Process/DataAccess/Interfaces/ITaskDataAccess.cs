/*
 * Declares task queries that return DataTables, either by id or by Filter with a count.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface ITaskDataAccess
    {
        DataTable Get(int id);
        DataTable GetTasks(Filter filter, out int? count);
    }
}
