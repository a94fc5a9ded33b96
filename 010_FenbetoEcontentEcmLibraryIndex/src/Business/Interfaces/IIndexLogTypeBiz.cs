namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Business para acessar EVENTO_APLICACAO
    /// </summary>
    public interface IIndexLogTypeBiz
    {
        /// <summary>
        /// Retorna uma coleção dos tipos de eventos.
        /// </summary>
        /// <param name="appTypeId">Tipo da aplicação</param>
        /// <returns>Coleção</returns>
        TResult Get<TResult>(TResult result, int? appTypeId);
    }
}
