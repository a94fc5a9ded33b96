/*
 * Declares operations on process configuration log entries: read one by process id or a collection
 * from a string of process ids, save, deactivate, and a save variant that takes a caller-supplied
 * IFenbetoConnection.
 */
using System;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IProcessConfigurationLogBiz
    {
        void Deactivate(int processId);
        ProcessConfigurationLogEntity Get(int processId);
        ProcessConfigurationLogCollection Get(string processIds);
        void Save(int? id, int processId, string message, bool active);
        void SaveProcessConfigLog(Int64 processId, Int64? profileId, Int64 userId, IFenbetoConnection connection);
    }
}
