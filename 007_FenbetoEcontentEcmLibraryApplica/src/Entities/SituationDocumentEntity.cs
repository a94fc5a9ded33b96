namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{

    /// <summary>
    /// Classe para armazenar informações de Situações para Documento.
    /// </summary>
    public class SituationDocumentEntity : ASituationDocumentEntity
    {
        #region Construtores
        /// <summary>
        /// Construtor para SituationDocumentEntity;
        /// </summary>
        public SituationDocumentEntity()
        {

        }

        /// <summary>
        /// Construtor para SituationDocumentEntity;
        /// </summary>
        public SituationDocumentEntity(int id, string name, string alias) : base(id, name, alias)
        {
        }
        #endregion
    }
}
