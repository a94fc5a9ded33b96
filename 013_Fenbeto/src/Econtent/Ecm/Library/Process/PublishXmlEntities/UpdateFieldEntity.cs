namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class UpdateFieldEntity
    {
        public string Name { get; private set; }
        public string Value { get; set; }
        public string description { get; set; }

        public UpdateFieldEntity(string name)
        {
            this.Name = name;
        }
    }
}
