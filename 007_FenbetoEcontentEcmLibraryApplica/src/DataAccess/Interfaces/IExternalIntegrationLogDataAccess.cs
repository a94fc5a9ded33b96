/*
 * Declares one log write taking an optional user id, log context and an xml string.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface IExternalIntegrationLogDataAccess
	{
		void Save(int? userId, CommonLogInformation logInfo, string xml);
	}
}
