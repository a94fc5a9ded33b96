using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Holds function entities of any AFunctionEntity subtype.
    /// </summary>
    public class FunctionCollection : System.Collections.ObjectModel.Collection<AFunctionEntity>
    {
        /// <summary>
        /// Gets the all.
        /// </summary>
        /// <value>
        /// The all.
        /// </value>
        public List<AFunctionEntity> All
        {
            // Returns a new list copy; changes to it do not affect this collection.
            get { return Items.ToList(); }
        }

        /// <summary>
        /// Gets the <see cref="AFunctionEntity"/> with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public AFunctionEntity this[string name]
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
        public FunctionEntity Add(string id, string name, string alias)
        {
            // The id here is a string, unlike the int ids of the other collections. The created
            // item is stored and returned.
            FunctionEntity item = new FunctionEntity(id, name, alias);
            Add(item);
            return item;
        }
    }
}
