/*
 * Declares company data access: one Get covering every filter option, home-page reads and writes,
 * relations count, delete, disable and save. Delete, DeletetHomePage, Disabled and SaveHomePage
 * require a caller-supplied connection. Save instead takes the user, log information and an xml
 * string.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface ICompanyDataAccess : IBaseDataAccess
	{
		void Delete(int id, IFenbetoConnection connection);
		void DeletetHomePage(int homePageId, IFenbetoConnection connection);
		void Disabled(int id, bool disabled, IFenbetoConnection connection);
		DataTable Get(int? id, Filter filter, out int? count, int? currentUserId, int? permissionId, bool? showActive, string orderBy, string sortDir, ResultType resultType);
		DataTable GetHomePage(int homePageId);
		DataTable GetHomePageByCompany(int companyId);
		DataTable GetRelationsCount(int id);
		int Save(int? id, string name, string alias, string registration, int passwordMinLength, int passwordDaysExpire, int passwordMaxRetries, int lastPasswordsToCheck, int? fileId, bool obligateUppercase, bool obligateLowerCase, bool obligateNumber, bool obligateSpecial, int passwordExpireWarningTime, int userId, CommonLogInformation logInfo, string xml);
		int SaveHomePage(int? id, string name, int moduleId, string virtualPath, int companyId, int? applicationId, IFenbetoConnection connection);
	}
}
