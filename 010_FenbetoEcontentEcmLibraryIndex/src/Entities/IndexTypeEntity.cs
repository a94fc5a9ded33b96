/*
 * Plain index type that adds nothing to the inherited id, name, alias and constructors.
 */
namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexTypeEntity : AIndexTypeEntity
    {
        public IndexTypeEntity()
        { }

        public IndexTypeEntity(int id, string name, string alias)
            : base(id, name, alias)
        { }
    }
}
