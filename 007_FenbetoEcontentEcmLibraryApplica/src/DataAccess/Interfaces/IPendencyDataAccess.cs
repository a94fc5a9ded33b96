using System.Data;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    /// <summary>
    /// Same member set as IQueueDataAccess and ISituationDocumentDataAccess. Keep the three in step
    /// when changing a shared member.
    /// </summary>
    public interface IPendencyDataAccess
    {
        /// <summary>
        /// Método responsável por salvar os dados basicos de uma pendencia
        /// </summary>
        /// <returns>Identificador da pendencia salva</returns>
        int Save(int? id, string name, string alias, string description,
                            int? companyId, string userLogin);

        /// <summary>
        /// Name comes before compId here, the reverse of GetQueueId and GetSituationId. A swap
        /// fails to compile because one is string and the other int?.
        /// </summary>
        int GetPendencyId(string pendencyName, int? compId);

        /// <summary>
        /// Método responsável por retornar uma tabela com todas as pendencias disponíveis
        /// </summary>
        /// <returns>Todas as pendencias do sistema</returns>
        DataTable Get(Filter filter, int? applicationId, int? userId,
                                string permissionName, int? compId, out int? count, bool showGlobal,
                                string orderBy, string sortDir, ResultType type, IFenbetoConnection connection);

        /// <summary>
        /// Método responsável realizar a associação de uma aplicacao a uma pendenciao
        /// </summary>
        bool SaveAssociate(int pendencyId, int applicationId, string userLogin, bool associate);

        /// <summary>
        /// Método responsável por retornar as aplicações utilizadas em pendencia
        /// </summary>
        /// <returns>Todas as pendencia do sistema</returns>
        DataTable GetPendencyApplication(int applicationId);

        /// <summary>
        /// Método responsável por deletar os dados de uma associação de uma pendencia a uma aplicação
        /// </summary>
        void Delete(int pendencyId);

        /// <summary>
        /// Método responsável por retornar a quantidade de aplicações associadas a uma determinada pendencia
        /// </summary>
        bool IsAssociated(int pendencyId);

        /// <summary>
        /// Checks one pendency against one application. IsAssociated counts across all
        /// applications.
        /// </summary>
        bool ApplicationIsAssociated(int id, int applicationId);

        /// <summary>
        /// compId is nullable, like the other company filters in this interface.
        /// </summary>
        DataTable GetByName(string name, int? compId);
    }
}
