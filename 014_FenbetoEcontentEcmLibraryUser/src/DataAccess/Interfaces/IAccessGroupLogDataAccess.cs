/*
 * Declares the access-group audit log. It queries entries by group name, user logon, date range
 * and type, with a total count, and saves entries on a caller-supplied connection.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IAccessGroupLogDataAccess
    {
        DataTable Get(string groupName, string userLogOn, DateTime? startDate, DateTime? endDate, AccessGroupLogTypes? logType, Filter filter, out int? count);

        /// <summary>
        /// The two Save overloads take either an AccessGroupEntity or its fields one by one, and
        /// both return a long.
        /// </summary>
        long Save(AccessGroupEntity group, int userId, CommonLogInformation logInfo, AccessGroupLogTypes logType, IFenbetoConnection connection);

        long Save(int id, string name, string description, bool disabled, int? compId, bool isIntegration, bool isWeb, int userId, CommonLogInformation logInfo, AccessGroupLogTypes logType, IFenbetoConnection connection);

        void SavePermission(int groupId, long groupLogId, string[] queues, string[] docTypes, IFenbetoConnection connection);
    }
}
