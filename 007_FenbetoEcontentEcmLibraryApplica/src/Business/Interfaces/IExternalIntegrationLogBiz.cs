/*
 * Declares one log call taking an optional user id, log context, a reflected MethodBase and a
 * parameter string.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Reflection;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IExternalIntegrationLogBiz
	{
		void Save(int? userId, CommonLogInformation logInfo, MethodBase methodInfo, string param);
	}
}
