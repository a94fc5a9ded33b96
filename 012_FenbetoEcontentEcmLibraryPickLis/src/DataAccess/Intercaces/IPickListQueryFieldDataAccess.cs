/*
 * Data-access contract for query fields. GetField is keyed by query id and takes no ResultType,
 * unlike Get by name.
 */
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces
{
    public interface IPickListQueryFieldDataAccess
    {
        DataTable Get(string name, ResultType resultType);
        DataTable GetField(int pickListQueryId);
        void Save(PickListQueryFieldCollection fields);
    }
}
