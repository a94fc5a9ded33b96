/*
 * Declares business operations on companies: delete, enable or disable, lookup, save with
 * password-policy settings, and home-page management. Write methods take the acting userId and a
 * CommonLogInformation. The three Get overloads drop trailing options in turn, ending with one
 * that has no permission, sort or active filter.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface ICompanyBiz
	{
		void Delete(int id, int userId, CommonLogInformation logInfo);
		/// <summary>
		/// Takes the page as a string, while ICompanyDataAccess.DeletetHomePage takes an int
		/// homePageId.
		/// </summary>
		void DeletetHomePage(string homePageToDelete, int userId, CommonLogInformation logInfo);
		void Disabled(int id, bool disabled, int userId, CommonLogInformation logInfo);
		TResult Get<TResult>(TResult result, int? id, Filter filter, out int? count, int? currentUserId, int? permissionId, bool? showActive, string orderBy, string sortDir, ResultType resultType);
		TResult Get<TResult>(TResult result, int? id, Filter filter, out int? count, int? currentUserId, int? permissionId, string orderBy, string sortDir, ResultType resultType);
		TResult Get<TResult>(TResult result, int? id, Filter filter, out int? count, int? currentUserId, ResultType resultType);
		DataTable GetHomePage(int id);
		DataTable GetHomePageByCompany(int companyId);
		DataTable GetRelationsCount(int id);
		int Save(int? id, string name, string alias, string registration, int passwordMinLength, int passwordDaysExpire, int passwordMaxRetries, int lastPasswordsToCheck, int? fileId, bool obligateUppercase, bool obligateLowerCase, bool obligateNumber, bool obligateSpecial, int passwordExpireWarningTime, int userId, CommonLogInformation logInfo);
		/// <summary>
		/// SaveHomePage comes as a bulk DataTable form returning nothing and a single-page form
		/// returning int.
		/// </summary>
		void SaveHomePage(int companyId, int userId, CommonLogInformation logInfo, DataTable homePages);
		int SaveHomePage(int? id, string name, int moduleId, string virtualPath, int companyId, int? applicationId, int userId, CommonLogInformation logInfo);
	}
}
