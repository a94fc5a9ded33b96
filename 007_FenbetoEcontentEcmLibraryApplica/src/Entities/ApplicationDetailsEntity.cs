namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System;

    /// <summary> 
    /// Classe para armazenar informações de uma Aplicação.
    /// </summary>
    public class ApplicationDetailsEntity : AApplicationEntity
    {
        #region Propriedades

        /// <summary>
        /// Apelido da Empresa proprietária da Aplicação.
        /// </summary>
        public string OwnerAlias { get; private set; }

        /// <summary>
        /// Código index para Empresa - Usado para controle do Protheus.
        /// </summary>
        public int CompanyId { get; private set; }

        /// <summary>
        /// Apelido para Empresa - Usado para controle do Protheus.
        /// </summary>
        public string CompanyAlias { get; private set; }

        /// <summary>
        /// Descrição da Aplicação.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Indica que campos dessa aplicação estão configurados para consulta fulltext.
        /// </summary>
        public bool Fulltext { get; set; }

        /// <summary>
        /// Data de criação da Aplicação.
        /// </summary>
        public DateTime InsertDate { get; private set; }

        /// <summary>
        /// Data de alteração da Aplicação.
        /// </summary>
        public DateTime UpdateDate { get; private set; }

        #endregion
        #region Construtores
        /// <summary>
        /// Construtor de AplicationEntity;
        /// </summary>
        public ApplicationDetailsEntity()
        {

        }

        /// <summary>
        /// Construtor de AplicationEntity;
        /// </summary>
        public ApplicationDetailsEntity(int id, string code, string name, string alias, int ownerId, string ownerAlias, int companyId,
            string companyAlias, bool active, bool versionControl, int applicationTypeId, string description, Guid uid, bool fulltext, DateTime insertDate, DateTime updateDate) : 
            base(id, code, name, alias, ownerId, active, versionControl, applicationTypeId, uid)
        {
            // The base fields come from the base constructor. These detail fields have private
            // setters, so they can only be set here, except Fulltext, which stays writable after
            // construction.
            OwnerAlias = ownerAlias;
            CompanyId = companyId;
            CompanyAlias = companyAlias;
            Description = description;
            Fulltext = fulltext;
            // The dates are stored exactly as given, and no ordering between InsertDate and
            // UpdateDate is enforced.
            InsertDate = insertDate;
            UpdateDate = updateDate;
        }
        #endregion
    }
}
