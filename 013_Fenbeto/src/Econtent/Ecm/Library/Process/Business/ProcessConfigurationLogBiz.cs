/*
 * Maps process configuration log rows to entities and passes writes through to a data-access
 * object. Get(int) builds one entity from the first row with Convert and the current culture, and
 * returns null when there are no rows. Get(string) builds a collection with ExtendsHelper
 * conversions. Only SaveProcessConfigLog wraps failures as "NotSpecified".
 */
using System;
using System.Data;
using System.Globalization;
using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    public class ProcessConfigurationLogBiz : IProcessConfigurationLogBiz
    {
        private readonly IProcessConfigurationLogDataAccess _dataAccess;

        public ProcessConfigurationLogBiz(IProcessConfigurationLogDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        /// <summary>
        /// Unlike Get(string), this uses Convert, so a DBNull in an int, bool or date column throws
        /// InvalidCastException, and nothing here wraps it.
        /// </summary>
        public ProcessConfigurationLogEntity Get(int processId)
        {
            ProcessConfigurationLogEntity entity = null;
            DataTable data = _dataAccess.Get(processId);

            if (data.Rows.Count > 0) 
            entity = new ProcessConfigurationLogEntity(
                Convert.ToInt32(data.Rows[0]["PROCCFGLOG_ID"], CultureInfo.CurrentCulture),
                Convert.ToInt32(data.Rows[0]["PROC_ID"], CultureInfo.CurrentCulture),
                data.Rows[0]["PROCCFGLOG_MESSAGE"].ToString(),
                Convert.ToBoolean(data.Rows[0]["PROCCFGLOG_ACTIVE"], CultureInfo.CurrentCulture),
                Convert.ToDateTime(data.Rows[0]["PROCCFGLOG_INSERTDATE"], CultureInfo.CurrentCulture),
                Convert.ToDateTime(data.Rows[0]["PROCCFGLOG_UPDATEDATE"], CultureInfo.CurrentCulture));

            return entity;
        }

        /// <summary>
        /// The processIds string goes to the data access unchanged; a result with no rows gives an
        /// empty collection.
        /// </summary>
        public ProcessConfigurationLogCollection Get(string processIds)
        {
            ProcessConfigurationLogCollection collection = new ProcessConfigurationLogCollection();

            var data = _dataAccess.Get(processIds);

            foreach (DataRow row in data.Rows)
            {
                // The collection's Add takes the six field values directly, in this order.
                collection.Add(
                    ExtendsHelper.ToInt(row["PROCCFGLOG_ID"].ToString()),
                    ExtendsHelper.ToInt(row["PROC_ID"].ToString()),
                    row["PROCCFGLOG_MESSAGE"].ToString(),
                    ExtendsHelper.ToBoolean(row["PROCCFGLOG_ACTIVE"].ToString(), false),
                    ExtendsHelper.ToDateTime(row["PROCCFGLOG_INSERTDATE"].ToString()),
                    ExtendsHelper.ToDateTime(row["PROCCFGLOG_UPDATEDATE"].ToString()));
            }

            return collection;
        }

        public void Save(int? id, int processId, string message, bool active)
        {
            _dataAccess.Save(id, processId, message, active);
        }

        /// <summary>
        /// Sends id 0, a null message and active false; how id 0 is handled is left to the data
        /// access.
        /// </summary>
        public void Deactivate(int processId)
        {
            _dataAccess.Save(0,processId, null, false);
        }

        /// <summary>
        /// The caller's connection is passed through unchanged; this class neither opens nor
        /// disposes it.
        /// </summary>
        public void SaveProcessConfigLog(long processId, long? profileId, long userId, IFenbetoConnection connection)
        {
            try
            {
                _dataAccess.SaveProcessConfigLog(processId,profileId,userId,connection);
            }
            catch (Exception e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }           
        }
    }
}
