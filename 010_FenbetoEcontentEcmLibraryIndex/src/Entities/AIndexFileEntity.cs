/*
 * Models a stored file that belongs to an index. IndexFileDetailsEntity, IndexFileEntity and
 * IndexFilePrintEntity all build on it. The child path is stored exactly as assigned and decrypted
 * with TripleDESText on each read, using the key from the CriptografyKey app setting.
 * EncryptedChildPath returns the stored form unchanged. The related index system and storage are
 * loaded on first request through the business objects passed in, then cached in private fields.
 */
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Security.Criptography;
using System;
using System.Configuration;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public abstract class AIndexFileEntity
    {
        /// <summary>
        /// Holds the child path as assigned, and the setter does not encrypt it. Callers must
        /// therefore assign the encrypted form that the ChildPath getter can decrypt.
        /// </summary>
        private string _childPath;
        private IndexSystemEntity indexSystem;
        private StorageEntity storage;

        public long Id { get; set; }
        public long IndexId { get; set; }
        public int StorageId { get; set; }
        public string ChildPath
        {
            // Decrypts on every read and reads the key from configuration each time, so nothing
            // decrypted is cached.
            get { return new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"]).Decrypt(_childPath); }
            set { _childPath = value; }
        }
        public string EncryptedChildPath { get { return _childPath; } }
        public string AliasFile { get; set; }
        public long FileSize { get; set; }
        public string UserName { get; set; }
        public int? Version { get; set; }
        public int Order { get; set; }
        public bool Deleted { get; set; }
        public string ThumbnailPath { get; set; }
        public string TotalFiles { get; set; }
        public int SourceId { get; set; }
        public string Hash256 { get; set; }
        public bool Signed { get; set; }

        protected AIndexFileEntity()
        { }

        protected AIndexFileEntity(long id, long indexId, int storageId, string childPath, string aliasFile, long fileSize,
            string userName, int? version, int order, bool deleted, int sourceId)
        {
            Id = id;
            IndexId = indexId;
            StorageId = storageId;
            ChildPath = childPath;
            AliasFile = aliasFile;
            FileSize = fileSize;
            UserName = userName;
            Version = version;
            Order = order;
            Deleted = deleted;
            SourceId = sourceId;
        }

        /// <summary>
        /// Once loaded, the cached index system is returned and the arguments are ignored. If the
        /// lookup yields null, the next call tries the lookup again.
        /// </summary>
        public IndexSystemEntity IndexSystem(int applicationId, string applicationCode, UserLoggedEntity currentUser, IIndexBiz indexBiz)
        {
            if (indexSystem == null)
                indexSystem = indexBiz.Get<IndexSystemEntity>(indexSystem, IndexId, applicationCode, currentUser);
            return indexSystem;
        }

        /// <summary>
        /// Both Storage overloads fill the same cached field, so whichever overload runs first
        /// decides the instance the other one returns.
        /// </summary>
        public StorageEntity Storage(Connection.IFenbetoConnection connection, IStorageBiz storageBiz)
        {
            if (storage == null)
                storage = storageBiz.Get<StorageEntity>(storage, StorageId, connection);
            return storage;
        }

        public StorageEntity Storage(IStorageBiz storageBiz)
        {
            if (storage == null)
                storage = storageBiz.Get<StorageEntity>(storage, StorageId);
            return storage;
        }
    }
}
