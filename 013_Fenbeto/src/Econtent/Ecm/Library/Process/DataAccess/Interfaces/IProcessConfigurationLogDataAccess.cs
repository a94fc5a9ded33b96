/*
 * Declares reads of a process's configuration log, by int or by string id, and two writes. One of
 * the writes runs on a connection the caller supplies.
 */
using System.Data;

using Fenbeto.Connection;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface IProcessConfigurationLogDataAccess
    {
        DataTable Get(int processId);
        DataTable Get(string processId);
        void Save(int? id, int processId, string message, bool active);
        void SaveProcessConfigLog(long processId, long? profileId, long userId, IFenbetoConnection connection);
    }
}
