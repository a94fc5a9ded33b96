/*
 * Declares reading the user audit log with filters and a total count, and saving entries. The
 * second Save adds a caller-supplied IFenbetoConnection, and both take an optional access group id
 * and XML.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IUserLogDataAccess
    {
        DataTable Get(string userLogOn, string userAdmin, DateTime? startDate, DateTime? endDate, UserLogTypes? logType, Filter filter, out int? count);

        void Save(int userId, string userLogOn, UserLogTypes? logType, int userAdminId, string userAdmin, int? accessGroupId, string xml, CommonLogInformation logInfo);

        void Save(int userId, string userLogOn, UserLogTypes? logType, int userAdminId, string userAdmin, int? accessGroupId, string xml, CommonLogInformation logInfo, IFenbetoConnection connection);
    }
}
