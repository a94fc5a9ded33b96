/*
 * A file to be attached to an index. It is built on AFileHelper, whose path, alias, size, user and
 * old id it assigns. The four constructors differ in whether a storage id, barcodes or a previous
 * id is given. None of them sets Hash256, PageQuantity or Signed; callers fill those afterwards.
 */
namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexSourceFileEntity : Fenbeto.Econtent.Ecm.Library.Helper.AFileHelper
    {
        /// <summary>
        /// Null marks a file with no storage. The first two constructors set it to null explicitly,
        /// and the others set it to the given id.
        /// </summary>
        public int? StorageId { get; set; }
        public int SourceId { get; set; }
        public int? Version { get; set; }
        public string Barcodes { get; set; }
        public string Hash256 { get; set; }
        public long PageQuantity { get; set; }
        public bool Signed { get; set; }

        public IndexSourceFileEntity() { }
        public IndexSourceFileEntity(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version)
        {
            Path = path;
            AliasFile = aliasFile;
            FileSize = fileSize;
            StorageId = null;
            UserName = userName;
            Version = version;
            SourceId = sourceId;
        }
        public IndexSourceFileEntity(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version, string barcodes)
        {
            Path = path;
            AliasFile = aliasFile;
            FileSize = fileSize;
            StorageId = null;
            UserName = userName;
            Version = version;
            SourceId = sourceId;
            Barcodes = barcodes;
        }
        public IndexSourceFileEntity(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version, int storageId)
        {
            Path = path;
            AliasFile = aliasFile;
            FileSize = fileSize;
            Version = version;
            UserName = userName;
            StorageId = storageId;
            SourceId = sourceId;
        }
        public IndexSourceFileEntity(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version, int storageId, long oldId)
        {
            Path = path;
            AliasFile = aliasFile;
            FileSize = fileSize;
            SourceId = sourceId;
            Version = version;
            UserName = userName;
            StorageId = storageId;
            // Only this constructor records a previous id; the others leave OldId untouched.
            OldId = oldId;
        }
    }
}
