/*
 * File entry with no fields of its own. It exposes the shared file data, the decrypting ChildPath
 * and the cached index system and storage lookups through public constructors.
 */
namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexFileEntity : AIndexFileEntity
    {
        public IndexFileEntity()
        { }

        public IndexFileEntity(long id, long indexId, int storageId, string childPath, string aliasFile, long fileSize,
            string userName, int? version, int order, bool deleted, int sourceId)
            : base(id, indexId, storageId, childPath, aliasFile, fileSize, userName, version, order, deleted, sourceId)
        { }
    }
}
