using System.Data;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    /// <summary>
    /// Mirrors IPendencyDataAccess, but in Get userId is a plain int here, not int?.
    /// </summary>
    public interface IQueueDataAccess
    {
        /// <summary>
        /// Método responsável por salvar os dados basicos de uma fila
        /// </summary>
        /// <returns>Identificador da Fila salva</returns>
        int Save(int? id, string name, string alias, string description,
            int? companyId, string userLogin);

        /// <summary>
        /// compId comes first, unlike IPendencyDataAccess.GetPendencyId.
        /// </summary>
        int GetQueueId(int? compId, string queueName);

        /// <summary>
        /// Método responsável por retornar uma tabela com todas as filas disponíveis
        /// </summary>
        /// <returns>Todas as filas do sistema</returns>
        DataTable Get(Filter filter, int? applicationId, int? compId, string permissionName,
            out int? count, int userId, bool showGlobal, string orderBy,
            string sortDir, ResultType type, IFenbetoConnection connection);

        /// <summary>
        /// Método responsável realizar a associação de uma aplicacao a uma fila
        /// </summary>
        bool SaveAssociate(int queueId, int applicationId, string userLogin,bool associate);

        /// <summary>
        /// Same name-plus-company lookup shape as the pendency and situation interfaces.
        /// </summary>
        DataTable GetByName(string name, int? compId);

        /// <summary>
        /// Método responsavel por retornar as aplicações utilizadas em uma fila
        /// </summary>
        /// <returns>Todas as filas do sistema</returns>
        DataTable GetQueueApplication(int applicationId);

        /// <summary>
        /// Método responsável por deletar os dados de uma associação de uma fila a uma aplicação
        /// </summary>
        void Delete(int queueId);

        /// <summary>
        /// Método responsável por retornar a quantidade de aplicações associadas a uma determinada fila
        /// </summary>
        bool IsAssociated(int queueId);

        /// <summary>
        /// All three filters are nullable.
        /// </summary>
        DataTable GetQueueApplicationRelations(int? companyId, int? ownerId, int? applicationId);

        /// <summary>
        /// Checks a single queue and application pair. IsAssociated covers any application.
        /// </summary>
        bool ApplicationIsAssociated(int id, int applicationId);
    }
}
