using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações do tipo do documento.
    /// </summary>
    public class DocumentTypeEntity : ADocumentTypeEntity
    {
        #region Construtor

        /// <summary>
        /// Construtor para DocumentTypeEntity;
        /// </summary>
        public DocumentTypeEntity()
        {
        }

        /// <summary>
        /// Construtor para DocumentTypeEntity;
        /// </summary>
        public DocumentTypeEntity(int id, string name, string command, int documentGroupId)
            : base(id, name, command, documentGroupId)
        {
                
        }
        #endregion
    }
}
