/*
 * Groups the files attached to an index in two collections: one typed by the file base class,
 * filled with plain or detailed entries, and one for print entries that carry a full path. Each
 * Add builds the entry from raw values, appends it and returns it typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexFileCollection : System.Collections.ObjectModel.Collection<AIndexFileEntity>
    {
        public IList<AIndexFileEntity> All
        {
            // A new list is made on each read, so changes to it do not affect the collection.
            get { return Items.ToList(); }
        }
        
        public bool RemoveSource { get; set; }



        /// <summary>
        /// Hash256 and Signed are optional and set after construction; when left out they stay null
        /// and false.
        /// </summary>
        public IndexFileEntity Add(long id, long indexId, int storageId, string childPath, string aliasFile, long fileSize, string userName, int? version, int order, bool deleted, int sourceId, string hash256 = null, bool signed = false)
        {
            var entity = new IndexFileEntity(id, indexId, storageId, childPath, aliasFile, fileSize, userName, version, order, deleted, sourceId) { Hash256 = hash256, Signed = signed };

            Add(entity);

            return entity;
        }


        /// <summary>
        /// The detailed overload adds source alias, dates, page count and barcode; both kinds share
        /// the collection under AIndexFileEntity.
        /// </summary>
        public IndexFileDetailsEntity Add(long id, long indexId, int storageId, string childPath, string aliasFile, long fileSize, string userName, int? version, int order, bool deleted, int sourceId, string sourceAlias, DateTime insertDate, DateTime updateDate, long? pageQuantity, string barcode, string hash256 = null, bool signed = false)
        {
            var entity = new IndexFileDetailsEntity(id, indexId, storageId, childPath, aliasFile, fileSize, userName, version, order, deleted, sourceId, sourceAlias, insertDate, updateDate, pageQuantity, barcode) { Hash256 = hash256, Signed = signed };

            Add(entity);

            return entity;
        }

    }


    public class IndexFilePrintCollection : System.Collections.ObjectModel.Collection<IndexFilePrintEntity>
    {
        public IList<IndexFilePrintEntity> All
        {
            get { return Items.ToList(); }
        }

        public bool RemoveSource { get; set; }



        /// <summary>
        /// Print entries take fullPath and carry no hash or signature values.
        /// </summary>
        public IndexFilePrintEntity Add(long id, long indexId, int storageId, string childPath, string aliasFile, long fileSize, string userName, int? version, int order, bool deleted, int sourceId, string fullPath)
        {
            var entity = new IndexFilePrintEntity(id, indexId, storageId, childPath, aliasFile, fileSize, userName, version, order, deleted, sourceId, fullPath);

            Add(entity);

            return entity;
        }

    }
}
