namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System;
    using Library.Helper;

    /// <summary>
    /// Classe para armazenar informações de Situações para Documento.
    /// </summary>
    public class SituationDocumentDetailsEntity : ASituationDocumentEntity
    {
        #region Propriedades
        /// <summary>
        /// Descrição da Situação para Documento.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Data de criação da Situação para Documento.
        /// </summary>
        public DateTime InsertDate { get; private set; }

        /// <summary>
        /// Data de última alteração da Situação para Documento.
        /// </summary>
        public DateTime UpdateDate { get; private set; }

        /// <summary>
        /// Login do Usuário que criou a Situação.
        /// </summary>
        public string UserLogin { get; set; }

        /// <summary>
        /// Código numérico do Protheus.
        /// </summary>
        public int? CompId { get; set; }

        #endregion

        #region Construtores
        /// <summary>
        /// Construtor para SituationDocumentEntity;
        /// </summary>
        public SituationDocumentDetailsEntity()
        {

        }

        /// <summary>
        /// Construtor para SituationDocumentEntity;
        /// </summary>
        public SituationDocumentDetailsEntity(int id, string name, string alias, string description, DateTime insertDate, 
            DateTime updateDate, string userLogin, int? compId, string compAlias) : base(id, name, alias)
        {
            // Description and both dates have private setters, so they can only be given here.
            // UserLogin and CompId stay writable afterwards.
            Description = description;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            UserLogin = userLogin;
            CompId = compId;
            // CompAlias is declared in the base class and not taken by its constructor, so it is
            // assigned here.
            CompAlias = compAlias;
        }
        #endregion
    }
}
