using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações do tipo do documento.
    /// </summary>
    public abstract class ADocumentTypeEntity
    {
        /// <summary>
        /// Cache for DocumentGroup. It is filled on the first non-null load and kept for the life
        /// of the instance.
        /// </summary>
        private DocumentGroupEntity documentGroup;

        /// <summary>
        /// Código numérico do tipo do documento
        /// </summary>
        [AllowFilter("documentTypeId", DbType.Int32)]
        public int Id { get; set; }
        
        /// <summary>
        /// Nome do tipo do documento. 
        /// Usado no combo de seleção do App de Indexação.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Apelido do tipo do documento. 
        /// Usado no processo de Importação.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Código do Grupo de Tipo no Documento.
        /// </summary>
        [AllowFilter("documentGroupId", DbType.Int32)]
        public int DocumentGroupId { get; set; }

        #region Construtor

        /// <summary>
        /// Construtor para ADocumentTypeEntity;
        /// </summary>
        protected ADocumentTypeEntity()
        {
        }

        /// <summary>
        /// Construtor para ADocumentTypeEntity;
        /// </summary>
        protected ADocumentTypeEntity(int id, string name, string command, int documentGroupId)
        {
            Id = id;
            Name = name;
            Command = command;
            DocumentGroupId = documentGroupId;
        }

        #endregion

        /// <summary>
        /// Returns the group for DocumentGroupId, loading it once through documentGroupBiz.
        /// Changing DocumentGroupId after the first load does not refresh the cached group, and a
        /// null result is retried on the next call.
        /// </summary>
        public DocumentGroupEntity DocumentGroup(IDocumentGroupBiz documentGroupBiz)
        {
            if (documentGroup == null)
            {
                documentGroup = documentGroupBiz.Get<DocumentGroupEntity>(DocumentGroupId);
            }

            return documentGroup;
        }
    }
}
