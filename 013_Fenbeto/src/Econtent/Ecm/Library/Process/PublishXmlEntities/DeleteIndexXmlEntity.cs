/*
 * Describes a delete-index publish job: the base supplies module name and user login, and
 * AfterDays plus a DeleteIndexXmlCycle give the delay and whether the cycle is unlimited.
 */
namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class DeleteIndexXmlEntity : StructureXmlEntity
    {
        public int AfterDays { get; set; }
        public DeleteIndexXmlCycle Cycle { get; set; }

        public DeleteIndexXmlEntity(string moduleName, string userLogin, int afterDays, DeleteIndexXmlCycle cycle)
            : base(moduleName, userLogin)
        {
            this.AfterDays = afterDays;
            this.Cycle = cycle;
        }
    }

    public class DeleteIndexXmlCycle
    {
        public bool IlimitedCycle { get; set; }
        /// <summary>
        /// DocumentNumber is not set by the constructor, so it stays 0 until assigned.
        /// </summary>
        public int DocumentNumber { get; set; }

        public DeleteIndexXmlCycle(bool ilimitedCycle)
        {
            this.IlimitedCycle = ilimitedCycle;
        }
    }
}
