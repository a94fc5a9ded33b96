using System;
namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações dos tipos de documentos na grid pivot.
    /// </summary>
    public class DocumentTypeDetailsEntity : ADocumentTypeEntity
    {
        /// <summary>
        /// Descrição do tipo do documento.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Data de criação do tipo do documento.
        /// </summary>
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Data de alteração do tipo do documento.
        /// </summary>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Quantidade de dias para marcar o documento como Expirado.
        /// </summary>
        public int? TemporalityDay { get; set; }

        /// <summary>
        /// Código do Protheus.
        /// </summary>
        public int? CompId { get; set; }

        /// <summary>
        /// Apelido da empresa do foi gerado o registro.
        /// </summary>
        public string CompanyAlias { get; set; }

        #region Construtor
        /// <summary>
        /// Construtor para DocumentTypeDetailsEntity;
        /// </summary>
        public DocumentTypeDetailsEntity()
        {
            
        }

        /// <summary>
        /// Construtor para DocumentTypeDetailsEntity;
        /// </summary>
        public DocumentTypeDetailsEntity(int id, string name, string command, string decription, int documentGroupId, DateTime insertDate, DateTime updateDate, int? temporalityDay, int? compId, string companyAlias)
            : base(id, name, command, documentGroupId)
        {
            // The argument order differs from the base. Here description comes before
            // documentGroupId, while the base constructor takes documentGroupId last.
            // TemporalityDay and CompId accept null and are stored as given.
            Description = decription;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            CompId = compId;
            CompanyAlias = companyAlias;
            TemporalityDay = temporalityDay;
        }
        #endregion
    }
}
