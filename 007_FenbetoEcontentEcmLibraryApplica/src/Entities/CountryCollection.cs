using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Holds country entities. Unlike the other collections, it has no lookup by name.
    /// </summary>
    public class CountryCollection : System.Collections.ObjectModel.Collection<CountryEntity>
    {
        /// <summary>
        /// Gets the all.
        /// </summary>
        /// <value>
        /// The all.
        /// </value>
        public List<CountryEntity> All
        {
            // Returns a new list copy; changes to it do not affect this collection.
            get { return Items.ToList(); }
        }

        /// <summary>
        /// Adds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public CountryEntity Add(int id, string name)
        {
            // Stores the created item and returns it to the caller.
            CountryEntity item = new CountryEntity(id, name);
            Add(item);
            return item;
        }
    }
}
