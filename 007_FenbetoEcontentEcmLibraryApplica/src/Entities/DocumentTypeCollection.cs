using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Holds document type entities of any ADocumentTypeEntity subtype.
    /// </summary>
    public class DocumentTypeCollection : System.Collections.ObjectModel.Collection<ADocumentTypeEntity>
    {
        /// <summary>
        /// Gets the all.
        /// </summary>
        /// <value>
        /// The all.
        /// </value>
        public List<ADocumentTypeEntity> All
        {
            // Returns a new list copy; changes to it do not affect this collection.
            get { return Items.ToList(); }
        }

        /// <summary>
        /// Gets the <see cref="ADocumentTypeEntity"/> with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ADocumentTypeEntity this[string name]
        {
            // Returns the first exact, case-sensitive name match, or null when none matches. An
            // item with a null Name throws.
            get { return Items.Where(items => items.Name.Equals(name)).FirstOrDefault(); }
        }

        /// <summary>
        /// Adds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="command">The command.</param>
        /// <param name="documentGroupId">The document group id.</param>
        /// <returns></returns>
        public DocumentTypeEntity Add(int id, string name, string command, int documentGroupId)
        {
            // documentGroupId is a plain int, so every type added through this method carries a
            // group id value. The created item is stored and returned.
            DocumentTypeEntity item = new DocumentTypeEntity(id, name, command, documentGroupId);
            Add(item);
            return item;
        }
    }
}
