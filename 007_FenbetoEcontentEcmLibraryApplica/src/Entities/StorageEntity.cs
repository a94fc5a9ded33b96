namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações de um Storage.
    /// </summary>
    public class StorageEntity : AStorageEntity
    {
        #region Construtores
        /// <summary>
        /// Construtor de StorageEntity;
        /// </summary>
        public StorageEntity()
        {

        }

        /// <summary>
        /// Construtor de StorageEntity;
        /// </summary>
        public StorageEntity(int? id, string name, string alias, string parentPath, bool allowInsert) : base(id, name, alias, parentPath, allowInsert)
        {
        }
        #endregion
    }
}
