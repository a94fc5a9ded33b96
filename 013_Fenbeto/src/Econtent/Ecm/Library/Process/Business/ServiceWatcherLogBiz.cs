/*
 * Forwards service watcher log entries unchanged to IServiceWatcherLogDataAccess, adding no
 * validation or exception wrapping, so any failure there reaches the caller exactly as thrown.
 */
using System;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    public class ServiceWatcherLogBiz: IServiceWatcherLogBiz
    {
        private readonly IServiceWatcherLogDataAccess _dataAccess;

        public ServiceWatcherLogBiz(IServiceWatcherLogDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        public void InsertLog(int procId, int appId, long indexId, XDocument xmlDoc, DateTime executeDate)
        {
            _dataAccess.InsertLog(procId, appId, indexId, xmlDoc, executeDate);
        }
    }
}
