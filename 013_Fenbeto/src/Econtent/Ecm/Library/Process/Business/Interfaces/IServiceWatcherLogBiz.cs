/*
 * Declares the one operation that writes a watcher log entry, holding an XML document and its
 * execution time.
 */
using System;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IServiceWatcherLogBiz
    {
        void InsertLog(int procId, int appId, long indexId, XDocument xmlDoc, DateTime executeDate);
    }
}
