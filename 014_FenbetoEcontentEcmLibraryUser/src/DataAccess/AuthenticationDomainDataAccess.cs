using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class AuthenticationDomainDataAccess : BaseDataAccess, IAuthenticationDomainDataAccess
    {
        public AuthenticationDomainDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public void ActiveDeactive(int id, bool disable)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("disable", ParameterDirection.Input, disable, DbType.Boolean, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AuthenticationDomain", "spActiveDeactiveAuthDomain", parameters);
            connection.Close();
        }

        public bool CheckAuthenticationDomainExists(string domainName)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("domainName", ParameterDirection.Input, domainName, DbType.String, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AuthenticationDomain", "spCheckAuthDomainExists", parameters);
            connection.Close();

            return response != null && response.Rows.Count > 0;
        }

        public void Delete(int id)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AuthenticationDomain", "spDeleteAuthDomain", parameters);
            connection.Close();
        }

        public DataTable GetAuthenticationDomainById(int authenticationId, IFenbetoConnection connection)
        {
            DataTable response = null;

            var isNewConnection = connection == null;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, authenticationId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            if (isNewConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            response = connection.Execute<DataTable>(response, "p_AuthenticationDomain", "spGetAuthDomainById", parameters);

            if (isNewConnection)
                connection.Close();

            return response;
        }

        public DataTable GetAuthenticationDomains(string name, string findBy, int? compId, bool? showActive, out int count, int? startRow, int? endRow, string orderBy, string sortDir)
        {
            count = 0;
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, true);
            parameters.Add("findBy", ParameterDirection.Input, findBy, DbType.String, true);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, true);
            parameters.Add("showActive", ParameterDirection.Input, showActive, DbType.Boolean, true);
            parameters.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, true);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AuthenticationDomain", "spGetAuthDomains", parameters);
            count = response != null && response.Rows.Count > 0 ? Convert.ToInt32(response.Rows[0]["TOTALRECORDS"]) : 0;
            connection.Close();

            return response;
        }

        public int Save(int? id, string name, string alias, int? compId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, true);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AuthenticationDomain", "spSaveAuthDomain", parameters);

            if (connection.OutputParameters.Count > 0 && !String.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
                response = connection.OutputParameters["id"].Value.ToString().ToInt();

            connection.Close();

            return response;
        }
    }
}
