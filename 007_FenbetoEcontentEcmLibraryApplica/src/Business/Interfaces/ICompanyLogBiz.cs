/*
 * Declares company-log helpers. Save writes on a caller-supplied connection and returns a long.
 * GetXml and GetStartPageXml build XML from company settings and a home-page table.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using System.Data;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface ICompanyLogBiz
	{
		long Save(CompanyLogType logType, int companyId, int userId, Library.Helper.CommonLogInformation logInfo, string xml, IFenbetoConnection connection);
		/// <summary>
		/// The parameters match ICompanyBiz.Save from name through passwordExpireWarningTime, plus
		/// the home-page table.
		/// </summary>
		string GetXml(string name, string alias, string registration, int passwordMinLength, int passwordDaysExpire, int passwordMaxRetries, int lastPasswordsToCheck, int? fileId, bool obligateUppercase, bool obligateLowerCase, bool obligateNumber, bool obligateSpecial, int passwordExpireWarningTime, DataTable homePages);
		XElement[] GetStartPageXml(DataTable homePages);
	}
}
