/*
 * Declares XML setting storage. Get returns a single DataRow by key, and applicationCode defaults
 * to null.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces
{
    public interface IXmlSettingDataAccess
    {
        void Delete(long id);

        DataRow Get(string key, string applicationCode = null);

        long Save(long? id, string key, string applicationCode, string value);
    }
}
