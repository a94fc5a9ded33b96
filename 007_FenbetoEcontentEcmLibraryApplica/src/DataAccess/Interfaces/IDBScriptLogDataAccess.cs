/*
 * Declares one write matching IDBScriptLogBiz.Save parameter for parameter.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface IDBScriptLogDataAccess
	{
		void Save(string userLogin, int appId, string fileName);
	}
}
