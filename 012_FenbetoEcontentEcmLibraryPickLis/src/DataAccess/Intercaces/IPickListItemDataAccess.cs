/*
 * Data-access contract for pick list items: a paged DataTable read with an out total, and a save
 * for a single item.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces
{

    public interface IPickListItemDataAccess
    {
        DataTable GetItems(int pickId, int? startRow, int? endRow, string orderBy, string sortDir, out int totalRecords);

        void Save(int pickId, int? pickItemId, string name, bool isActive);
    }
}
