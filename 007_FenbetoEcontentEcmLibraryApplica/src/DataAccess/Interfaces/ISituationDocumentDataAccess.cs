using System.Data;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    /// <summary>
    /// Mirrors IQueueDataAccess. Get takes applicationId before userId, and userId is a plain int.
    /// </summary>
    public interface ISituationDocumentDataAccess
    {
        /// <summary>
        /// Método responsável por salvar os dados basicos de uma situação do documento
        /// </summary>
        /// <returns>Identificador da situação salva</returns>
        int Save(int? id, string name, string alias, string description,
           int? companyId, string userLogin);

        /// <summary>
        /// compId comes first, matching GetQueueId and unlike GetPendencyId.
        /// </summary>
        int GetSituationId(int? compId, string situationName);

        /// <summary>
        /// Método responsável por retornar uma tabela com todas as situações disponíveis
        /// </summary>
        /// <returns>Todas as situações do documento do sistema</returns>
        DataTable Get(Filter filter, int? applicationId, int userId, string permissionName,
                int? compId, out int? count, bool showGlobal,
                string orderBy, string sortDir, ResultType type, IFenbetoConnection connection);

        /// <summary>
        /// Método responsável realizar a associação de uma aplicacao a uma situação
        /// </summary>
        bool SaveAssociate(int situationId, int applicationId, string userLogin, bool associate);

        /// <summary>
        /// Método responsável por retornar as aplicações utilizadas em situações
        /// </summary>
        /// <returns>Todas as situações do sistema</returns>
        DataTable GetSituationDocApplication(int applicationId);

        /// <summary>
        /// Método responsável por deletar os dados de uma associação de uma situação a uma aplicación
        /// </summary>
        void Delete(int situationId);

        /// <summary>
        /// Same lookup shape as the queue and pendency GetByName.
        /// </summary>
        DataTable GetByName(string name, int? compId);
        /// <summary>
        /// Método responsável por retornar a quantidade de aplicações associadas a uma determinada situação
        /// </summary>
        bool IsAssociated(int situationId);

        /// <summary>
        /// Checks a single situation and application pair.
        /// </summary>
        bool ApplicationIsAssociated(int id, int applicationId);
    }
}
