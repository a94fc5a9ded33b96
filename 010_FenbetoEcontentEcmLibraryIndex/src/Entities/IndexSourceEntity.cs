/*
 * Plain index source that adds nothing to the inherited id, name, alias, filter-tagged fields and
 * constructors.
 */
namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexSourceEntity : AIndexSourceEntity
    {
        public IndexSourceEntity()
        { }

        public IndexSourceEntity(int id, string name, string alias)
            : base(id, name, alias)
        { }
    }
}
