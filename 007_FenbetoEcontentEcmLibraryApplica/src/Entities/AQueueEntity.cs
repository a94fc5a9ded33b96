namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System.Data;
    using Library.Helper;

    /// <summary>
    /// Classe para armazenar informações de Fila de Pesquisa.
    /// </summary>
    public abstract class AQueueEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico da Fila.
        /// </summary>
        [AllowFilter("queueId", DbType.Int32)]
        public int Id { get; set; }

        /// <summary>
        /// Nome da Fila.
        /// </summary>
        [AllowFilter("queueName", DbType.String)]
        public string Name { get; set; }

        /// <summary>
        /// Apelido da Fila.
        /// </summary>
        [AllowFilter("queueAlias", DbType.String)]
        public string Alias { get; set; }

        /// <summary>
        /// Alias da Empresa onde a Fila e Usuários foram criados.
        /// </summary>
        [AllowFilter("companyAlias", DbType.String)]
        public string CompAlias { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de QueueEntity;
        /// </summary>
        protected AQueueEntity()
        {
        }

        /// <summary>
        /// Construtor de QueueEntity;
        /// </summary>
        protected AQueueEntity(int id, string name, string alias)
        {
            // CompAlias is not a parameter. Detail classes assign it after this call; otherwise it
            // stays null.
            Id = id;
            Name = name;
            Alias = alias;
        }
        #endregion
    }
}
