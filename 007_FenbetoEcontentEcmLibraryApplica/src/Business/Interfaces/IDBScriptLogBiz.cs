/*
 * Declares one method recording a file name against an application id and user login.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IDBScriptLogBiz
	{
		void Save(string userLogin, int appId, string fileName);
	}
}
