/*
 * Declares Save overloads that record an access event by type, user login and access details, one
 * also taking an ad hoc user.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;


namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IAccessLogBiz
    {
        void Save(AccessLogTypes accessLogType, string userLogin, AccessLogInformation accessInfo);
        void Save(AccessLogTypes accessLogType, string userLogin, string adHocUser, AccessLogInformation accessInfo);
    }
}
