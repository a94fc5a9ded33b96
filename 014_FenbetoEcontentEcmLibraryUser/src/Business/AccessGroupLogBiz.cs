/*
 * Business wrapper for reading the access-group change log: Get forwards the group name, user
 * logon, date range, log type and filter to the data access and returns its table, with the row
 * count set through the out parameter.
 */
using System;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    public class AccessGroupLogBiz : IAccessGroupLogBiz
    {
        private readonly IAccessGroupLogDataAccess _dataAccess;

        public AccessGroupLogBiz(IAccessGroupLogDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        public DataTable Get(string groupName, string userLogOn, DateTime? startDate, DateTime? endDate, AccessGroupLogTypes? logType, Filter filter, out int? count)
        {
            DataTable result = null;
            count = 0;
            try
            { 
                    // Any FenbetoCustomException from the query is rethrown as a NotSpecified
                    // exception whose message is the original's full ToString text.
                    result = _dataAccess.Get(groupName, userLogOn, startDate, endDate, logType, filter, out count);
                
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            return result;
        }
    }
}
