/*
 * Declares reads and writes of index log entries. Get filters by optional id, date range, user
 * name and log type with a Filter, reporting a nullable count. Three Insert overloads each add one
 * entry, built from entities plus field data, from prepared xml, or from xml with a url.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IIndexLogDataAccess
    {
        DataTable Get(long? id, DateTime? startDate, DateTime? endDate, string userName, LogTypes? logType, Filter filter, string applicationCode, out int? count);
        int Insert(long id, int userId, string applicationCode, AIndexEntity indexEntity, AIndexInputEntity indexInputEntity, IFenbetoConnection connection, LogTypes logType, DataTable fieldData, int? assumeUserId, CommonLogInformation commonLogInformation);
        int Insert(long id, int userId, string applicationCode, string xml, IFenbetoConnection connection, LogTypes logType, int? assumeUserId, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Unlike the other Insert overloads, id is nullable here and connection is optional,
        /// defaulting to null.
        /// </summary>
        int Insert(long? id, LogTypes logType, int userId, string url, string xml, string applicationCode, int? assumeUserId, CommonLogInformation commonLogInformation, IFenbetoConnection connection = null);
    }
}
