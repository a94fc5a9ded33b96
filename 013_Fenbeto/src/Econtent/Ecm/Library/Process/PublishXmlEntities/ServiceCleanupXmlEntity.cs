/*
 * Describes service cleanup tasks and turns each into XML: ServiceCleanupXmlEntity holds a list of
 * CleanupTaskBase objects on top of the module name and login fields. Each subclass overrides
 * BuildXml to return a task element whose type attribute is files or databasejob, followed by the
 * shared interval and its own settings. For example, a files task built with interval 30 yields
 * type="files", interval="30" and a directory attribute.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class ServiceCleanupXmlEntity : StructureXmlEntity
    {
        /// <summary>
        /// Typed as the base class, so files and database tasks can share one list and be emitted
        /// by calling BuildXml on each.
        /// </summary>
        public IList<CleanupTaskBase> Tasks { get; set; }

        public ServiceCleanupXmlEntity(string moduleName, string userLogin, IList<CleanupTaskBase> tasks)
            : base(moduleName, userLogin)
        {
            this.Tasks = tasks;
        }
    }

    public class ServiceCleanupFilesCleaner : CleanupTaskBase
    {
        public string Directory { get; set; }

        public ServiceCleanupFilesCleaner(string directory, int interval)
            : base(interval)
        {
            this.Directory = directory;
        }

        public override XElement BuildXml()
        {
            XElement element = new XElement("task");
            element.SetAttributeValue("type", "files");
            element.SetAttributeValue("interval", this.Interval);
            // SetAttributeValue omits or removes the attribute when the value is null, so a null
            // Directory yields no directory attribute.
            element.SetAttributeValue("directory", this.Directory);
            return element;
        }
    }

    public class ServiceCleanupDataBaseJob : CleanupTaskBase
    {
        public string ConnectionString { get; set; }
        public string Instruction { get; set; }
        public int DataBaseType { get; set; }

        public ServiceCleanupDataBaseJob(string connectionString, string instruction, int dataBaseType, int interval)
            : base(interval)
        {
            this.ConnectionString = connectionString;
            this.Instruction = instruction;
            this.DataBaseType = dataBaseType;
        }

        public override XElement BuildXml()
        {
            XElement element = new XElement("task");
            element.SetAttributeValue("type", "databasejob");
            element.SetAttributeValue("interval", this.Interval);
            element.SetAttributeValue("cnnString", this.ConnectionString);
            element.SetAttributeValue("instruction", this.Instruction);
            element.SetAttributeValue("dbType", this.DataBaseType);
            return element;
        }
    }

    public abstract class CleanupTaskBase
    {
        /// <summary>
        /// Protected, so only subclasses read it, each when writing its interval attribute.
        /// </summary>
        protected int Interval { get; set; }

        public CleanupTaskBase(int interval)
        {
            this.Interval = interval;
        }

        public abstract XElement BuildXml();
    }
}
