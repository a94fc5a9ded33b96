namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System;
    using Library.Helper;

    /// <summary>
    /// Classe para armazenar informações da Fila Pesquisa.
    /// </summary>
    public class QueueDetailsEntity : AQueueEntity
    {
        #region Propriedades
        /// <summary>
        /// Descrição da Fila.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Data de criação da Fila.
        /// </summary>
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Data de Alteração da Fila.
        /// </summary>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Login do Usuário que criou a Fila.
        /// </summary>
        public string UserLogin { get; set; }

        /// <summary>
        /// Código numérico do Protheus.
        /// </summary>
        public int? CompId { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de QueueEntity;
        /// </summary>
        public QueueDetailsEntity()
        {
        }

        /// <summary>
        /// Construtor de QueueEntity;
        /// </summary>
        public QueueDetailsEntity(int id, string name, string alias, string description, DateTime insertDate,
            DateTime updateDate, string userLogin, int? compId, string compAlias) : base(id, name, alias)
        {
            Description = description;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            UserLogin = userLogin;
            CompId = compId;
            // CompAlias lives in AQueueEntity, whose constructor does not take it, so it is
            // assigned here after the base call.
            CompAlias = compAlias;
        }
        #endregion
    }
}
