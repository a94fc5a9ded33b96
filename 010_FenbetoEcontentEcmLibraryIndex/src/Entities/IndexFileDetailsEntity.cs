/*
 * File entry that adds dates, page count, barcode and source alias to the shared file data and its
 * cached index system and storage lookups.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexFileDetailsEntity : AIndexFileEntity
    {
        /// <summary>
        /// Neither constructor sets Recognition, so it stays null until assigned.
        /// </summary>
        public string Recognition { get; set; }
        public DateTime InsertDate { get; set; }
        public string SourceAlias { get; set; }
        public string Barcode { get; set; }
        public DateTime UpdateDate { get; set; }
        public long? PageQuantity { get; set; }

        public IndexFileDetailsEntity()
        { }

        /// <summary>
        /// The first eleven parameters go to the base constructor in the same order, so childPath
        /// is stored as passed and decrypted on read.
        /// </summary>
        public IndexFileDetailsEntity(long id, long indexId, int storageId, string childPath, string aliasFile, long fileSize,
            string userName, int? version, int order, bool deleted, int sourceId, string sourceAlias,
            DateTime insertDate, DateTime updateDate, long? pageQuantity, string barcode)
            : base(id, indexId, storageId, childPath, aliasFile, fileSize, userName, version, order, deleted, sourceId)
        {
            this.InsertDate = insertDate;
            this.UpdateDate = updateDate;
            this.PageQuantity = pageQuantity;
            this.SourceAlias = sourceAlias;
            this.Barcode = barcode;
        }
    }
}
