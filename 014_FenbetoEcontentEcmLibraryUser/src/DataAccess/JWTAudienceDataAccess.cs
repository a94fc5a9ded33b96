using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class JWTAudienceDataAccess : BaseDataAccess, IJWTAudienceDataAccess
    {
        public JWTAudienceDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public DataTable Get(Guid uId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("uId", ParameterDirection.Input, uId, DbType.Guid, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_JWTAudience", "spGetJWTAudience", parameters);
            connection.Close();

            return response;
        }

        public DataTable GetAudienceTokenLog(string jti)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("jti", ParameterDirection.Input, jti, DbType.String, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_JWTAudience", "spGetAudienceTokenLog", parameters);
            connection.Close();

            return response;
        }

        public DataTable GetFirstAudienceActive()
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_JWTAudience", "spGetFirstAudienceActive", parameters);
            connection.Close();

            return response;
        }

        public void InsertAudienceTokenLog(string jti, string token)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("jti", ParameterDirection.Input, jti, DbType.String, false);
            parameters.Add("token", ParameterDirection.Input, token, DbType.String, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_JWTAudience", "spInsAudienceTokenLog", parameters);
            connection.Close();
        }
    }
}
