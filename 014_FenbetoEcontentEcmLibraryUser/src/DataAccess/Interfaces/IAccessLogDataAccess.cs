/*
 * Declares saving one access-log entry from a type id, login, IP, ad hoc login and
 * AccessLogInformation.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IAccessLogDataAccess
    {
        void Save(int accessLogTypeId, string userLogin, string IP, string userLoginAdHoc, AccessLogInformation accessInfo);
    }
}
