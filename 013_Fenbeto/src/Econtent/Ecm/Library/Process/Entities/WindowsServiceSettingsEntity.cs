/*
 * Holds settings for a Windows service entry, adding server id, thread, interval and settings text
 * to the id, name, alias and namespace kept by the base class. Only ServerWinServiceId carries an
 * AllowFilter attribute, naming serverWinServiceId with DbType.Int32.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
    public class WindowsServiceSettingsEntity : AWindowsServiceEntity
    {
        [AllowFilter("serverWinServiceId", DbType.Int32)]
        public int ServerWinServiceId { get; set; }

        public int ServerId { get; set; }

        public int Thread { get; set; }

        public int Interval { get; set; }

        public string Settings { get; set; }

        public WindowsServiceSettingsEntity() { }

        public WindowsServiceSettingsEntity(int id, string name, string alias, string serviceNamespace, int serverWinServiceId, int thread, int interval, string settings, int serverId)
            : base(id, name, alias, serviceNamespace)
        {
            ServerWinServiceId = serverWinServiceId;
            Thread = thread;
            Interval = interval;
            Settings = settings;
            ServerId = serverId;
        }
    }
}
