using System;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Interface de negócio para manipular os logs de transmissões
    /// </summary>
    public interface ITransmissionLogBiz
    {
        /// <summary>
        /// Muda o status de transmissão
        /// </summary>
        /// <param name="protocol">Id do protocolo</param>
        /// <param name="transStatusId">ID do novo status</param>
        void ChangeStatus(Guid protocol, TransmissionStatus transStatusId);

        /// <summary>
        /// Deleta um log de transmissão
        /// </summary>
        /// <param name="protocol"></param>
        void Delete(Guid protocol);

        /// <summary>
        /// Retorna uma coleção dos logs de transmissão
        /// </summary>
        /// <param name="protocol">Id do protocolo para filtrar</param>
        /// <param name="indexId">Id do indexador para filtrar</param>
        /// <param name="identifier">Identificador da indexação para filtrar</param>
        /// <param name="applicationId">Id da aplicacção para filtrar</param>
        /// <param name="workstation">Nome da máquina para filtrar</param>
        /// <param name="startClosingDate">Data inicial do fechamento para filtrar</param>
        /// <param name="endClosingDate">Data final do fechamento para filtrar</param>
        /// <param name="transStatusId">Id do status da transmissão para filtrar</param>
        /// <param name="initDate">Data inicial da tranmissão para filtrar</param>
        /// <param name="endDate">Data final da tranmissão para filtrar</param>
        /// <param name="currentUserId">Id do usuário para filtrar somente meu uploads</param>
        /// <param name="filter">Informação do paginador</param>
        /// <param name="count">Total geral de registros</param>
        /// <returns>Retorna uma coleção do Log de Transmissões</returns>
        TResult Get<TResult>(TResult result, Guid? protocol, long? indexId, string identifier, int? applicationId,
            string workstation, DateTime? startClosingDate, DateTime? endClosingDate, int? transStatusId,
            DateTime? initDate, DateTime? endDate, int currentUserId, Filter filter, out int count);

        /// <summary>
        /// Retorna a lista de arquivos que não foram totalmente enviados.
        /// </summary>
        /// <param name="workstation">Nome da máquina</param>
        /// <param name="userId">ID do usuário logado</param>
        System.Data.DataTable GetPendingActions(string workstation, int userId);

        /// <summary>
        /// Insere um log de transmissão
        /// </summary>
        /// <param name="protocol">Id do protocolo da transmissão</param>
        /// <param name="indexId">Id do indice</param>
        /// <param name="identifier">Identificador da indexação</param>
        /// <param name="applicationId">Id da aplicação</param>
        /// <param name="workstation">Máquina da indexação</param>
        /// <param name="closingDate">Data de fechamento da indexação</param>
        /// <param name="fileSize">Tamanho do arquivo transmitido</param>
        /// <param name="attempts">Quantidade de tentativas</param>
        /// <param name="server">Servidor que recebeu a transmissão</param>
        /// <param name="userLogin">Usuário de login responsável pela transmissão</param>
        /// <param name="transmissionStatus">Status da transmissão</param>
        /// <param name="error">Erro ocorrido na transmissão</param>
        /// <param name="endPath">Caminho final do arquivo transmitido e descompactado</param>
        void Save(Guid protocol, long? indexId, string identifier, int applicationId, string workstation,
            DateTime closingDate, long fileSize, int attempts, string server, string userLogin,
            TransmissionStatus transmissionStatus, string error, string endPath);
    }
}
