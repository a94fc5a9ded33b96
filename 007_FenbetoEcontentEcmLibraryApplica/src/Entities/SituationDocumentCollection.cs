namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Classe de coleção das Situações para Documento.
    /// </summary>
    public class SituationDocumentCollection : Collection<ASituationDocumentEntity>
    {
        /// <summary>
        /// Separa cada item da lista.
        /// </summary>
        public List<ASituationDocumentEntity> All
        {
            // Returns a new list on every read, so changes to it do not reach this collection.
            get { return this.Items.ToList(); }
        }

        /// <summary>
        /// Propriedade para buscar na coleção um item com determinado nome e retorna o primeiro que encontrar.
        /// Essa propriedade não efetua uma busca em Banco de Dados.
        /// </summary>
        /// <param name="name">Nome para busca.</param>
        /// <returns></returns>
        public ASituationDocumentEntity this[string name]
        {
            // Ordinal, case-sensitive match on Name, not Alias. The first match wins, and null is
            // returned when none matches.
            get { return this.Items.Where(items => items.Name.Equals(name)).FirstOrDefault(); }
        }

        /// <summary>
        /// Adiciona uma Situação na coleção.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="alias"></param>
        /// <returns></returns>
        public SituationDocumentEntity Add(int id, string name, string alias)
        {
            var newSituationDocument = new SituationDocumentEntity(id, name, alias);
            Add(newSituationDocument);
            return newSituationDocument;
        }
    }
}
