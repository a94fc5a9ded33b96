using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Holds owner entities of any AOwnerEntity subtype.
    /// </summary>
    public class OwnerCollection : System.Collections.ObjectModel.Collection<AOwnerEntity>
    {
        /// <summary>
        /// Gets the all.
        /// </summary>
        /// <value>
        /// The all.
        /// </value>
        public List<AOwnerEntity> All
        {
            // Returns a new list copy; changes to it do not affect this collection.
            get { return Items.ToList(); }
        }
        /// <summary>
        /// Gets the <see cref="AOwnerEntity"/> with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public AOwnerEntity this[string name]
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
        /// <param name="alias">The alias.</param>
        /// <returns></returns>
        public OwnerEntity Add(int id, string name, string alias)
        {
            // Stores the created item and returns it to the caller.
            OwnerEntity item = new OwnerEntity(id, name, alias);
            Add(item);
            return item;
        }
    }
}
