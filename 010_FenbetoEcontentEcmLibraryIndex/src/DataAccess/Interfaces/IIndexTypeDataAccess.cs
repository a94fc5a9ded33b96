/*
 * Declares a single read of index types, shaped by ResultType and optionally filtered by id.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IIndexTypeDataAccess
    {
        DataTable Get(ResultType resultType, int? id);
    }
}
