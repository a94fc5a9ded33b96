using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    /// <summary>
    /// Passes straight to the data access. It takes no connection, so the entry is not part of a
    /// transaction opened in this layer.
    /// </summary>
    public class DBScriptLogBiz : IDBScriptLogBiz
    {
        private readonly IDBScriptLogDataAccess _dataAccess;

        public DBScriptLogBiz(IDBScriptLogDataAccess dataAccess)
        {
            this._dataAccess = dataAccess;
        }

        /// <summary>
        /// Save a DBScript log
        /// </summary>        
        /// <param name="userLogin">The user login</param>
        /// <param name="appId">Application id</param>
        /// <param name="fileName">File name</param>
        public void Save(string userLogin, int appId, string fileName)
        {
            this._dataAccess.Save(userLogin, appId, fileName);
        }
    }
}
