using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class ProcessProfileDataAccess : BaseDataAccess, IProcessProfileDataAccess
    {
        public ProcessProfileDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public void Delete(int processId, int profileId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32, false);
            parameters.Add("profileId", ParameterDirection.Input, profileId, DbType.Int32, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_ProcessProfile", "spDeleteProcessProfile", parameters);
            connection.Close();
        }

        public DataTable Get(int? profileId, int? processId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("profileId", ParameterDirection.Input, profileId, DbType.Int32, true);
            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_ProcessProfile", "spGetProcessProfile", parameters);
            connection.Close();

            return response;
        }

        public void Save(int processId, int profileId, string setting, string publishedFile, string userLogin, int xmlHashCode, long userId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32, false);
            parameters.Add("profileId", ParameterDirection.Input, profileId, DbType.Int32, false);
            parameters.Add("setting", ParameterDirection.Input, setting, DbType.String, true);
            parameters.Add("publishedFile", ParameterDirection.Input, publishedFile, DbType.String, true);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);
            parameters.Add("xmlHashCode", ParameterDirection.Input, xmlHashCode, DbType.Int32, false);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int64, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_ProcessProfile", "spSaveProcessProfile", parameters);
            connection.Close();
        }
    }
}
