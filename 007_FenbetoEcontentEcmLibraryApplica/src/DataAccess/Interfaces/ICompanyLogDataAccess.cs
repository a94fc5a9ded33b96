/*
 * Declares one company-log write on a given connection. It takes the request details as separate
 * values plus xml and url, and returns a long.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface ICompanyLogDataAccess : IBaseDataAccess
	{
		long Save(CompanyLogType logType, int companyId, int userId, bool isSsl, string machineClient, string ipClient, string serverName, string ipServer, string xml, string url, IFenbetoConnection connection);
	}
}
