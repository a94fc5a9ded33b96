/*
 * Declares copying an application into a new one: Load takes source and target codes plus
 * ownership details, then a migrate script is created or executed.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    public interface IApplicationScriptHelper
    {
        string CreateApplicationMigrateScript(bool executeScript);

        void ExecuteScript(string script);

        void Load(string sourceApplicationCode,string newApplicationCode,int companyId,int ownerId, int accessGroupId,int userId, string userLogin, string applicationContentPath);
    }
}
