/*
 * Writes one service-watcher log entry through spInsWatcherLog, sending the process, application
 * and index ids, the XML document and the execution time. Nothing is read back.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using System;
using System.Data;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess
{
    public class ServiceWatcherLogDataAccess : BaseDataAccess, IServiceWatcherLogDataAccess
    {
        public ServiceWatcherLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        public void InsertLog(int procId, int appId, long indexId, XDocument xmlDoc, DateTime executeDate)
        {
            var methodName = "spInsWatcherLog";
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("procId", ParameterDirection.Input, procId, DbType.Int32, false);
            parameters.Add("appId", ParameterDirection.Input, appId, DbType.Int32, false);
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            // The XDocument is sent as its serialized string under DbType.String; a null xmlDoc
            // throws NullReferenceException here, before any connection is opened.
            parameters.Add("xmlDoc", ParameterDirection.Input, xmlDoc.ToString(), DbType.String, false);
            parameters.Add("executeDate", ParameterDirection.Input, executeDate, DbType.DateTime, false);
            var cnn = ConnectionHelper.FenbetoConnection;
            cnn.Open();
            DataTable dt = null;
            // dt stays null; it only fills the first argument of Execute, and the result is
            // discarded.
            cnn.Execute(dt, "p_ServiceWatcherLog", methodName, parameters);
            cnn.Close();
        }
    }
}
