using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implementa o acesso a dados da classe Function
    /// </summary>
    public class FunctionDataAccess : BaseDataAccess, IFunctionDataAccess
    {
        /// <summary>
        /// Construtor da classe de Function
        /// </summary>
        /// <param name="connectionHelper">Parâmetro da conexão</param>
        public FunctionDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        /// <summary>
        /// Buscar as funções e retornar em uma lista
        /// </summary>
        /// <returns>lista de funções</returns>
        public System.Data.DataTable Get()
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();
            // The procedure takes no inputs. Its only parameter is the output cursor, which starts
            // as DBNull.
            parameters.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            connection.Open();
            // The functions are read through p_Function on a connection opened and closed here.
            result = connection.Execute<DataTable>(result, "p_Function", "spGetFunctions", parameters);
            connection.Close();

            return result;
        }
    }
}
