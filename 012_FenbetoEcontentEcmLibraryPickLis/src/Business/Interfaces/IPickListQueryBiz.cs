/*
 * Business contract for a pick list's queries. It reads them by id or by owning pick list, saves
 * one with an int result, and deletes one by id.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces
{
    public interface IPickListQueryBiz
    {
        void Delete(int id);
        TResult Get<TResult>(TResult result, int id);
        TResult GetByPickList<TResult>(TResult result, int pickListId, ResultType resultType);
        int Save(int id, int pickId, string name, string alias, string description);
    }
}
