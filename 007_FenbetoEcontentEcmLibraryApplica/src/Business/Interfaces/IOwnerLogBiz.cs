/*
 * Declares one owner-log Save on a caller-supplied connection. It returns int, whereas
 * ICompanyLogBiz.Save returns long.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IOwnerLogBiz
	{
		int Save(OwnerLogType logType, int ownerId, int userId, Library.Helper.CommonLogInformation logInfo, string xml, IFenbetoConnection connection);
	}
}
