/*
 * Declares the access-group log query, filtered by group name, user logon, date range, log type
 * and a Filter, returning a DataTable and a count.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;


namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IAccessGroupLogBiz
    {
        /// <summary>
        /// Get the Access Group Logs.
        /// </summary>
        DataTable Get(string groupName, string userLogOn, DateTime? startDate, DateTime? endDate, AccessGroupLogTypes? logType, Filter filter, out int? count);
    }
}
