/*
 * Reads owner types through spGetOwnerType in the p_OwnerType package, filtered by an optional id,
 * name and alias, on a connection opened and closed for each call.
 */
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;


namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    public class OwnerTypeDataAccess : BaseDataAccess, IOwnerTypeDataAccess
    {
        public OwnerTypeDataAccess(Fenbeto.Connection.Helpers.IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }
        public DataTable Get(int? id, string name, string alias)
        {
            DataTable result = null;
            var parameters = new ParameterCollection
                                 {
                                     {"id", ParameterDirection.Input, id, DbType.Int32, true},
                                     {"name", ParameterDirection.Input, name, DbType.String, true},
                                     {"alias", ParameterDirection.Input, alias, DbType.String, true}
                                 };

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            // Unlike the other data access calls here, this one hands Execute a Procedure object
            // that bundles the package, the procedure name and the parameters, instead of passing
            // them separately.
            result = connection.Execute(result, new Procedure("p_OwnerType", "spGetOwnerType", parameters));
            connection.Close();

            return result;
        }
    }
}
