/*
 * Data-access contract for auto filters. Get returns a DataTable for a nullable pick id and
 * optional names, and Save stores a whole collection with a user login.
 */
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces
{
    public interface IPickListAutoFilterDataAccess
    {
        DataTable Get(int? pickId, string fieldName, string dataName);
        void Save(int pickListId, PickListAutoFilterCollection fields, string userLogin);
    }
}
