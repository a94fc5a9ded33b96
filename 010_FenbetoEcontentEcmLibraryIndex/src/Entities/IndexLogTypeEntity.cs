namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexLogTypeEntity : AIndexLogTypeEntity
    {
        public IndexLogTypeEntity()
        { }

        public IndexLogTypeEntity(int id, string desc)
            : base(id, desc)
        { }
    }
}
