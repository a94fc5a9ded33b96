using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Armazena uma coleção de Storages.
    /// </summary>
    public class StorageApplicationCollection : Collection<StorageApplicationEntity>
    {
        /// <summary>
        /// Separa cada storage de cada item.
        /// </summary>
        public List<StorageApplicationEntity> All
        {
            get { return Items.ToList(); }
        }

        /// <summary>
        /// Adiciona um storage.
        /// </summary>
        public StorageApplicationEntity Add(int id, string name, string alias, string parentPath, int order, bool allowInsert, int applicationId)
        {
            // This collection holds only StorageApplicationEntity, so Order and ApplicationId are
            // reachable without a cast. The int id always yields a non-null Id.
            var newStorage = new StorageApplicationEntity(id, name, alias, parentPath, order, allowInsert, applicationId);
            this.Add(newStorage);
            return newStorage;
        }
    }
}
