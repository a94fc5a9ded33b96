/*
 * Declares the storage call that writes one watcher log entry, with the same parameters as
 * IServiceWatcherLogBiz.InsertLog.
 */
using System;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface IServiceWatcherLogDataAccess
    {
        void InsertLog(int procId, int appId, long indexId, XDocument xmlDoc, DateTime executeDate);
    }
}
