/*
 * Contract for removing an application by its code along with log information, returning a bool.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Helper
{
    public interface IRemoveApplicationHelper
    {
        bool Remove(string applicationCode, int? accessGroupId, int? companyId, int userId, CommonLogInformation logInfo);
    }
}
