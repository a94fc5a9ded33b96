/*
 * Base for index types, holding an id, name and alias that are either set through the protected
 * constructor or left at defaults to be filled property by property.
 */
namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public abstract class AIndexTypeEntity
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Alias { get; set; }

        protected AIndexTypeEntity()
        { }

        protected AIndexTypeEntity(int id, string name, string alias)
        {
            Id = id;
            Name = name;
            Alias = alias;
        }
    }
}
