using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class FrameAncestorDataAccess : BaseDataAccess, IFrameAncestorDataAccess
    {
        public FrameAncestorDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public DataTable GetAll()
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_FrameAncestor", "spGetFrameAncestors", parameters);
            connection.Close();

            return response;
        }

        public void Insert(FrameAncestorEntity frameAncestorEntity)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("url", ParameterDirection.Input, frameAncestorEntity.Url, DbType.String, false);
            parameters.Add("jwtAudienceId", ParameterDirection.Input, frameAncestorEntity.JwtAudienceId, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_FrameAncestor", "spInsFrameAncestor", parameters);
            connection.Close();
        }
    }
}
