/*
 * Business-layer contract for reading a pick list's auto filters into a caller-chosen TResult and
 * saving a whole filter collection under a user login.
 */
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces
{
    public interface IPickListAutoFilterBiz
    {
        TResult Get<TResult>(TResult result, int? pickId, string fieldName = null, string dataName = null);
        void Save(int pickListId, PickListAutoFilterCollection queryFieldsCollection, string userLogin);
    }
}
