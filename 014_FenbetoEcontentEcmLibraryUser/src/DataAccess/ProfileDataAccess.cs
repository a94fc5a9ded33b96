using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class ProfileDataAccess : BaseDataAccess, IProfileDataAccess
    {
        public ProfileDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public void Delete(int id)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            try
            {
                connection.Execute<int>(response, "p_Profile", "spDeleteProfile", parameters);
            }
            finally
            {
                connection.Close();
            }
        }

        public void Disabled(int id, bool disabled, string userLogin)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("disabled", ParameterDirection.Input, disabled, DbType.Boolean, false);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_Profile", "spDisableProfile", parameters);
            connection.Close();
        }

        public DataTable Get(int? id, string name, string companyAlias, bool? disabled, int? companyId, int? currentUserId, int? startRow, int? endRow, out int? count)
        {
            count = 0;
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, true);
            parameters.Add("companyAlias", ParameterDirection.Input, companyAlias, DbType.String, true);
            parameters.Add("disabled", ParameterDirection.Input, disabled, DbType.Boolean, true);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            parameters.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            parameters.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            try
            {
                response = connection.Execute<DataTable>(response, "p_Profile", "spGetProfile", parameters);
                count = response != null && response.Rows.Count > 0 ? Convert.ToInt32(response.Rows[0]["TOTALRECORDS"]) : 0;
            }
            finally
            {
                connection.Close();
            }

            return response;
        }

        public DataTable GetbyPermission(string name, string companyAlias, int currentUserId, string permissionName, int? companyId, int? startRow, int? endRow, out int? count, string orderBy, string sortDir)
        {
            count = 0;
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, true);
            parameters.Add("companyAlias", ParameterDirection.Input, companyAlias, DbType.String, true);
            parameters.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, false);
            parameters.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            parameters.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, true);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            try
            {
                response = connection.Execute<DataTable>(response, "p_Profile", "spGetProfileByPermission", parameters);
                count = response != null && response.Rows.Count > 0 ? Convert.ToInt32(response.Rows[0]["TOTALRECORDS"]) : 0;
            }
            finally
            {
                connection.Close();
            }

            return response;
        }

        public DataTable GetByProcess(int processId, int currentUserId, string permissionName, int? companyId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32, false);
            parameters.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, false);
            parameters.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_Profile", "spGetProfileByProcess", parameters);
            connection.Close();

            return response;
        }

        public int Save(int? id, string name, string description, int? companyId, string userLogin)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("description", ParameterDirection.Input, description, DbType.String, true);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            try
            {
                connection.Execute<int>(response, "p_Profile", "spSaveProfile", parameters);

                if (connection.OutputParameters.Count > 0 && !String.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
                    response = connection.OutputParameters["id"].Value.ToString().ToInt();
            }
            finally
            {
                connection.Close();
            }

            return response;
        }
    }
}
