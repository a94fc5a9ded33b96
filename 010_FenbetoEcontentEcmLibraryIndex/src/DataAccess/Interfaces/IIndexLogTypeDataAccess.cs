/*
 * Declares a lookup of index log types returned as a DataTable, optionally narrowed by appTypeId.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IIndexLogTypeDataAccess
    {
        DataTable Get(int? appTypeId);
    }
}
