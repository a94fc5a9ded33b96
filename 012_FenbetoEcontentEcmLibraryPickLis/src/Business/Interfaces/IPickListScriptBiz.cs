/*
 * Reads pick list scripts into a TResult, either with a name or without one.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces
{
    public interface IPickListScriptBiz
    {
        TResult Get<TResult>(TResult result);
        TResult Get<TResult>(TResult result, string name);
    }
}
