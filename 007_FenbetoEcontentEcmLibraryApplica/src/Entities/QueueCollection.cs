using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Armazena uma coleção de Filas pesquisa.
    /// </summary>
    public class QueueCollection : Collection<AQueueEntity>
    {
        /// <summary>
        /// Separa cada campo de cada item.
        /// </summary>
        public List<AQueueEntity> All
        {
            // Returns a new list on every read, so the collection itself is not affected by
            // changes to it.
            get { return this.Items.ToList(); }
        }

        /// <summary>
        /// Adiciona uma nova Fila.
        /// </summary>
        public QueueEntity Add(int id, string name, string alias)
        {
            var newQueue = new QueueEntity(id, name, alias);
            Add(newQueue);
            return newQueue;
        }

        /// <summary>
        /// Adiciona uma nova Fila.
        /// </summary>
        public QueueDetailsEntity Add(int id, string name, string alias, string description, DateTime insertDate, DateTime updateDate, string user_name, int? compId, string compAlias)
        {
            // This overload is picked by argument count and stores a QueueDetailsEntity. The
            // user_name argument becomes UserLogin.
            var newQueue = new QueueDetailsEntity(id, name, alias, description, insertDate, updateDate, user_name, compId, compAlias);
            Add(newQueue);
            return newQueue;
        }
    }
}
