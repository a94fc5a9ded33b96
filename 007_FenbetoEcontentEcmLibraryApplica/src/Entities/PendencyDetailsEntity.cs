namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System;
    using Library.Helper;

    /// <summary>
    /// Classe para armazenar informações de Pendência.
    /// </summary>
    public class PendencyDetailsEntity : APendencyEntity
    {
        #region Propriedades
        /// <summary>
        /// Descrição da pendência.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Data de criação da pendencia.
        /// </summary>
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Data de Alteração da Pendência.
        /// </summary>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Login do Usuário que criou a pendência.
        /// </summary>
        public string UserLogin { get; set; }

        /// <summary>
        /// Código numérico do Protheus.
        /// </summary>
        public int? CompId { get; set; }

        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PendencyEntity;
        /// </summary>
        public PendencyDetailsEntity()
        {
        }

        /// <summary>
        /// Construtor de PendencyEntity;
        /// </summary>
        public PendencyDetailsEntity(int id, string name, string alias, string description, DateTime insertDate,
            DateTime updateDate, string userLogin, int? compId, string compAlias) : base(id, name, alias)
        {
            // Id, Name and Alias are already set by the base constructor before these lines run.
            Description = description;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            UserLogin = userLogin;
            CompId = compId;
            // CompAlias belongs to the base class, but the base constructor does not take it, so
            // it is set here.
            CompAlias = compAlias;
        }
        #endregion
    }
}
