/*
 * Declares event queries that return DataTables, either by id or name with a ResultType, or paged
 * by Filter with a count.
 */
using System.Data;

using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface IEventDataAccess
    {
        DataTable Get(int? id, string name, ResultType type, bool? onlyPoolSuported);

        DataTable GetEvents(Filter filter, out int? count);
    }
}
