using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Business para acessar a tabela ORIGEM_INDEXACAO
    /// </summary>
    public interface IIndexSourceBiz
    {
        /// <summary>
        /// Looks up a single record by its int id.
        /// </summary>
        TResult Get<TResult>(TResult result, int id);
        /// <summary>
        /// Paged or filtered lookup. count is an out int? and may come back null. resultType picks
        /// the shape of the result.
        /// </summary>
        TResult Get<TResult>(TResult result, Filter filter, out int? count, ResultType resultType);

        /// <summary>
        /// Salva um registro na tabela ORIGEM_INDEXACAO
        /// </summary>
        /// <param name="name">Nome da origem</param>
        /// <param name="alias">Apelido da origem</param>
        /// <param name="description">Descrição da origem</param>
        /// <param name="eventId">Id do evento</param>
        void Save(string name, string alias, string description, int eventId);

        /// <summary>
        /// Retorna o id da origem pelo nome
        /// </summary>
        /// <param name="name">Nome da origem</param>
        /// <param name="eventId">Id do evento</param>
        /// <returns>Id da origem</returns>
        int? GetId(string name, int? eventId);
    }
}
