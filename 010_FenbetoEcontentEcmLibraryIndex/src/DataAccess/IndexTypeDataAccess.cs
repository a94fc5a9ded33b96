/*
 * Looks up index types by id through the p_IndexType procedures. Get opens the helper's
 * FenbetoConnection, runs spGetIndexType for ResultType.TableWithoutDetails or
 * spGetIndexTypeDetails otherwise, then closes the connection and returns the table.
 */
using System.Data;

using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;

using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    public class IndexTypeDataAccess : BaseDataAccess, IIndexTypeDataAccess
    {
        public IndexTypeDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        public DataTable Get(ResultType resultType, int? id)
        {
            DataTable result = null;

            ParameterCollection pc = new ParameterCollection();
            // The id is nullable, so a null id is sent as is and the procedure decides which rows
            // it matches.
            pc.Add("indexTypeId", ParameterDirection.Input, id, DbType.Int32, false);
            pc.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            result = resultType == ResultType.TableWithoutDetails
                ? connection.Execute<DataTable>(result, "p_IndexType", "spGetIndexType", pc)
                : connection.Execute<DataTable>(result, "p_IndexType", "spGetIndexTypeDetails", pc);

            connection.Close();

            return result;
        }

    }
}
