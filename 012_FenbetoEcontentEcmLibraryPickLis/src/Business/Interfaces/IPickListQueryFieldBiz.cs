/*
 * Reads query fields into a caller-chosen TResult, either by name or by owning query id, and saves
 * a whole PickListQueryFieldCollection in one call.
 */
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces
{
    public interface IPickListQueryFieldBiz
    {
        TResult Get<TResult>(TResult result, string name);
        TResult GetByPickListQuery<TResult>(TResult result, int pickListQueryId);
        void Save(PickListQueryFieldCollection queryFieldsCollection);
    }
}
