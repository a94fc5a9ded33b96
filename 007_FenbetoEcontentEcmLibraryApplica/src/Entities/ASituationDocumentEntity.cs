namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System.Data;
    using Library.Helper;

    /// <summary>
    /// Classe para armazenar informações de Situações para Documento.
    /// </summary>
    public abstract class ASituationDocumentEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico da Situação para Documento.
        /// </summary>
        [AllowFilter("situationDocumentId", DbType.Int32)]
        public int Id { get; private set; }

        /// <summary>
        /// Nome da Situação para Documento.
        /// </summary>
        [AllowFilter("situationDocumentName", DbType.String)]
        public string Name { get; private set; }

        /// <summary>
        /// Apelido da Situação para Documento.
        /// </summary>
        [AllowFilter("situationDocumentAlias", DbType.String)]
        public string Alias { get; private set; }

        /// <summary>
        /// Alias da Empresa onde a Situação foi gerada.
        /// </summary>
        [AllowFilter("companyAlias", DbType.String)]
        public string CompAlias { get; set; }

        #endregion

        #region Construtores
        /// <summary>
        /// Construtor para SituationDocumentEntity;
        /// </summary>
        protected ASituationDocumentEntity()
        {

        }

        /// <summary>
        /// Construtor para SituationDocumentEntity;
        /// </summary>
        protected ASituationDocumentEntity(int id, string name, string alias)
        {
            // Id, Name and Alias have private setters, so this constructor is the only way to give
            // them values. CompAlias stays public and is filled in by derived classes.
            Id = id;
            Name = name;
            Alias = alias;
        }
        #endregion
    }
}
