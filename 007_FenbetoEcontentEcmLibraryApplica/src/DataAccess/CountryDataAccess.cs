using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implementa o acesso a dados da classe Country
    /// </summary>
    public class CountryDataAccess : BaseDataAccess, ICountryDataAccess
    {
        /// <summary>
        /// Construtor da classe Country
        /// </summary>
        /// <param name="connectionHelper">Parâmetro da conexão</param>
        public CountryDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        /// <summary>
        /// Buscar os países e retornar em uma lista
        /// </summary>
        /// <returns>lista de países</returns>
        public DataTable Get()
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();
            // The procedure takes no inputs. Its only parameter is the output cursor, which starts
            // as DBNull.
            parameters.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            connection.Open();
            // The country list is read through p_Application, not through a package of its own.
            result = connection.Execute<DataTable>(result, "p_Application", "spGetCountries", parameters);
            connection.Close();

            return result;
        }
    }
}
