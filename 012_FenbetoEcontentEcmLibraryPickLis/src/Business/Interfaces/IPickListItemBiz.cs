/*
 * Reads a pick list's items a page at a time, reporting the overall total through totalRecords,
 * and saves one item.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces
{
    public interface IPickListItemBiz
    {
        TResult GetItems<TResult>(TResult result, int pickId, int? startRow, int? endRow, string orderBy, string sortDir, out int totalRecords);
        void Save(int pickId, int? pickItemId, string name, bool isActive);
    }
}
