using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class PermissionDataAccess : BaseDataAccess, IPermissionDataAccess
    {
        public PermissionDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public DataTable Permissions
        {
            get
            {
                DataTable response = null;

                var parameters = new ParameterCollection();
                parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

                IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
                response = connection.Execute<DataTable>(response, "p_Permission", "spGetPermissions", parameters);
                connection.Close();

                return response;
            }
        }
    }
}
