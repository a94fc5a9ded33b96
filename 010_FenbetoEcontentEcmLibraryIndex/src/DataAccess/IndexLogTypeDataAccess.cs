using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using System.Data;
using Fenbeto.Connection.Helpers;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    /// <summary>
    /// Represents is data access class columns of ECM_IND_LOG_TYPE table
    /// </summary>
    public class IndexLogTypeDataAccess : BaseDataAccess, IIndexLogTypeDataAccess
    {
        #region Constructor

        public IndexLogTypeDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Returns a data table with the list of indexing log type
        /// </summary>
        /// <param name="appTypeId">Type of application that owns the index identification</param>
        /// <returns>Returns a data table with the list of indexing log type</returns>
        public DataTable Get(int? appTypeId)
        {
            DataTable dtRet = null;

            var paramColl = new ParameterCollection();
            // appTypeId is sent as given, including null.
            paramColl.Add("Apptype_Id", ParameterDirection.Input, appTypeId, DbType.Int32, false);
            // cCursor is the output parameter for the procedure's cursor and starts as DBNull. The
            // table itself is returned by Execute.
            paramColl.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            var fenbetoCon = ConnectionHelper.FenbetoConnection;

            fenbetoCon.Open();
            dtRet = fenbetoCon.Execute(dtRet, "p_IndexLog", "spGetIndexLogType", paramColl);
            fenbetoCon.Close();

            return dtRet;
        }

        #endregion Methods
    }
}
