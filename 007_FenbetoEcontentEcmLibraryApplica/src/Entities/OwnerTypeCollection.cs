using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Objeto de Coleção das Empresas.
    /// </summary>
    public class OwnerTypeCollection : Collection<OwnerTypeEntity>
    {
        /// <summary>
        /// Separa cada empresa de cada item da lista.
        /// </summary>
        public List<OwnerTypeEntity> All
        {
            get { return this.Items.ToList(); }
        }

        /// <summary>
        /// Adiciona uma nova empresa.
        /// </summary>
        public OwnerTypeEntity Add(int id, string name, string alias)
        {
            // Appends without checking for an existing Id. The returned entity is the same
            // instance held in the collection.
            var newOwnerType = new OwnerTypeEntity(id, name, alias);
            Add(newOwnerType);
            return newOwnerType;
        }
    }
}
