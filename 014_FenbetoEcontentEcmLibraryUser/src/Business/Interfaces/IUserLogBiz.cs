/*
 * Declares the business contract for the user audit log. It reads entries filtered by logon,
 * admin, date range and log type, with a total count, builds XML strings, and saves entries. The
 * three Save overloads add, in turn, an access group id with XML, and then a caller-supplied
 * IFenbetoConnection.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IUserLogBiz
    {
        /// <summary>
        /// The lowercase name get is the one callers must use, since C# is case-sensitive.
        /// </summary>
        DataTable get(string userLogOn, string userAdmin, DateTime? startDate, DateTime? endDate, UserLogTypes? logType, Filter filter, out int? count);

        string GetProfileXml(int[] profileIds);

        string GetXml(string name, string logOn, int companyId, int authenticateType, string mail, int? applicationPoolId, int countryId, string registration, string position, string passport, string cpf, string mobile, string phone, string phoneExtension, int? homePageId, bool silentLogin, bool onlyIntegration);

        void Save(int userId, string userLogOn, UserLogTypes? logType, int adminUserId, string userAdmin, CommonLogInformation logInfo);

        void Save(int userId, string userLogOn, UserLogTypes? logType, int adminUserId, string userAdmin, int? accessGroupId, string xml, CommonLogInformation logInfo);

        void Save(int userId, string userLogOn, UserLogTypes? logType, int adminUserId, string userAdmin, int? accessGroupId, string xml, CommonLogInformation logInfo, IFenbetoConnection connection);
    }
}
