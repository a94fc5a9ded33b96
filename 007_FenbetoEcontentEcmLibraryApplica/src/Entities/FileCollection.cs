using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Holds file entities of any AFileEntity subtype. It has no lookup by name.
    /// </summary>
    public class FileCollection : System.Collections.ObjectModel.Collection<AFileEntity>
    {
        /// <summary>
        /// Gets the all.
        /// </summary>
        /// <value>
        /// The all.
        /// </value>
        public List<AFileEntity> All
        {
            // Returns a new list copy; changes to it do not affect this collection.
            get { return Items.ToList(); }
        }

        /// <summary>
        /// Adds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="alias">The alias.</param>
        /// <param name="rawdata">The rawdata.</param>
        /// <param name="userLogin">The user login.</param>
        /// <returns></returns>
        public FileEntity Add(int id, string name, string fileName, string alias, string rawdata, string userLogin)
        {
            // Stores the created item and returns it; all six values are passed through unchanged.
            FileEntity item = new FileEntity(id, name, fileName, alias, rawdata, userLogin);
            Add(item);
            return item;
        }
    }
}
