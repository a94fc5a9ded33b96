/*
 * File entry that adds a FullPath string, stored as given and, unlike ChildPath, not decrypted on
 * read. All other values go to the base constructor.
 */
namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexFilePrintEntity : AIndexFileEntity
    {
        public string FullPath { get; set; }

        public IndexFilePrintEntity()
        { }
        public IndexFilePrintEntity(long id, long indexId, int storageId, string childPath, string aliasFile, long fileSize,
            string userName, int? version, int order, bool deleted, int sourceId, string fullPath)
            : base(id, indexId, storageId, childPath, aliasFile, fileSize, userName, version, order, deleted, sourceId)
        {
            this.FullPath = fullPath;
        }
    }
}
