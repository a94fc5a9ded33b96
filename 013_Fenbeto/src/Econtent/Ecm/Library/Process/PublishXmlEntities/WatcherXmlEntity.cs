using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class WatcherXmlEntity : StructureXmlEntity
    {
        public int SleepHours { get; set; }
        public bool LogicalExclusion { get; set; }
        public string Order { get; set; }
        public WatcherCycleEntity Cycle { get; set; } = new WatcherCycleEntity();
        public WatcherFieldCollection WatcherField { get; set; } = new WatcherFieldCollection();
        public Collection<WatcherIgnoreQueuesEntity> IgnoreQueues { get; set; } = new Collection<WatcherIgnoreQueuesEntity>();
        public WatcherUserEntity AdHocUser { get; set; } = new WatcherUserEntity();
        public WatcherMailEntity Mail { get; set; } = new WatcherMailEntity();
        public WatcherWebServiceEntity WebService { get; set; } = new WatcherWebServiceEntity();

        public WatcherXmlEntity(string moduleName, string userLogin)
            : base(moduleName, userLogin)
        {
        }
    }

    public class WatcherCycleEntity
    {
        public int DocumentNumber { get; set; }
    }

    public class WatcherFieldCollection : Collection<WatcherFieldEntity>
    {
    }

    public class WatcherFieldEntity
    {
        public string FieldName { get; set; }
        public string FieldAlias { get; set; }
        public string Operator { get; set; }
        public int? Days { get; set; }
        public bool ByDocType { get; set; }
    }

    public class WatcherIgnoreQueuesEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class WatcherUserEntity
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public bool Enabled { get; set; }
    }

    public class WatcherMailEntity
    {
        public string Subject { get; set; }
        public bool Enabled { get; set; }
        public string Body { get; set; }
        public string FieldNameInfo { get; set; }
        public Collection<WatcherUserEntity> ToUsers { get; set; } = new Collection<WatcherUserEntity>();
    }

    public class WatcherWebServiceEntity
    {
        public string Url { get; set; }
        public string ServiceName { get; set; }
        public string Method { get; set; }
        public bool Enabled { get; set; }
        public string Result { get; set; }
        public Collection<WatcherWebServiceParameterEntity> Parameters { get; set; } = new Collection<WatcherWebServiceParameterEntity>();
    }

    public class WatcherWebServiceParameterEntity
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }
        public bool SendNull { get; set; }
        public string FieldNameParameter { get; set; }
        public string XmlFieldParameter { get; set; }
    }
}
