using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Armazena uma coleção de Pendências.
    /// </summary>
    public class PendencyCollection : Collection<APendencyEntity>
    {
        /// <summary>
        /// Separa cada campo de cada item.
        /// </summary>
        public List<APendencyEntity> All
        {
            get { return this.Items.ToList(); }
        }

        /// <summary>
        /// Adiciona uma nova pendencia.
        /// </summary>
        public PendencyEntity Add(int id, string name, string alias)
        {
            // Appends a PendencyEntity without checking for duplicates and returns the stored
            // instance.
            var newPendency = new PendencyEntity(id, name, alias);
            Add(newPendency);
            return newPendency;
        }
    }
}
