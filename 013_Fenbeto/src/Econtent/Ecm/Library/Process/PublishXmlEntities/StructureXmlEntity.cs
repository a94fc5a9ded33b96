/*
 * Shared base of the publish structure entities: module name and user login are fixed at
 * construction, while ApplicationCode and AdditionInformation are set afterwards and start null.
 */
namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class StructureXmlEntity
    {
        public string ModuleName { get; private set; }
        public string UserLogin { get; private set; }
        public string ApplicationCode { get; set; }
        public string AdditionInformation { get; set; }

        public StructureXmlEntity(string moduleName, string userLogin)
        {
            this.ModuleName = moduleName;
            this.UserLogin = userLogin;
        }
    }
}
