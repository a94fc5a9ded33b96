/*
 * Reads, saves and deletes pick list queries. Both reads take a ResultType, which the business
 * layer's Get by id does not pass.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces
{
    public interface IPickListQueryDataAccess
    {
        void Delete(int id);
        DataTable Get(int id, ResultType resultType);
        DataTable GetByPickList(int pickListId, ResultType resultType);
        int Save(int id, int pickId, string name, string alias, string description);
    }
}
