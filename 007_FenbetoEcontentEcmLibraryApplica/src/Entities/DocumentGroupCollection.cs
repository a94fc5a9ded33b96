using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Holds document group entities of any ADocumentGroupEntity subtype.
    /// </summary>
    public class DocumentGroupCollection : System.Collections.ObjectModel.Collection<ADocumentGroupEntity>
    {
        /// <summary>
        /// Gets the all.
        /// </summary>
        /// <value>
        /// The all.
        /// </value>
        public List<ADocumentGroupEntity> All
        {
            // Returns a new list copy; changes to it do not affect this collection.
            get { return Items.ToList(); }
        }

        /// <summary>
        /// Gets the <see cref="ADocumentGroupEntity"/> with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ADocumentGroupEntity this[string name]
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
        /// <returns></returns>
        public DocumentGroupEntity Add(int id, string name)
        {
            // Stores the created item and returns it so the caller can keep using it.
            DocumentGroupEntity item = new DocumentGroupEntity(id, name);
            Add(item);
            return item;
        }
    }
}
