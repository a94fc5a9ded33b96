using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    /// <summary>
    /// Stores company log entries and builds the XML that the company and home page operations
    /// store as each entry's detail.
    /// </summary>
    public class CompanyLogBiz : ICompanyLogBiz
    {
        private readonly ICompanyLogDataAccess _dataAccess;

        public CompanyLogBiz(ICompanyLogDataAccess dataAccess)
        {
            this._dataAccess = dataAccess;
        }

        /// <summary>
        /// Save a log
        /// </summary>
        /// <returns>The id of the log saved</returns>
        /// <param name="logType">Log type enum</param>
        /// <param name="companyId">The id of the company</param>
        /// <param name="userId">Id of the user</param>
        /// <param name="logInfo">Common log information</param>
        /// <param name="xml">Xml of the method</param>
        /// <param name="connection">The database connection to save the log</param>
        public long Save(CompanyLogType logType, int companyId, int userId, CommonLogInformation logInfo, string xml, IFenbetoConnection connection)
        {
            // logInfo is dereferenced, so it must not be null. The caller's connection is passed
            // on, so the entry joins the caller's open transaction.
            return this._dataAccess.Save(logType, companyId, userId, logInfo.IsSsl, logInfo.MachineClient, logInfo.IpClient, logInfo.ServerName, logInfo.IpServer, xml, logInfo.Url, connection);
        }

        /// <summary>
        /// Get the log xml of a company
        /// </summary>        
        /// <param name="name">Name of the company</param>
        /// <param name="alias">Alias of the company</param>
        /// <param name="registration">Registration value of the company</param>
        /// <param name="passwordMinLength">Min lenght required for the passwords</param>
        /// <param name="passwordDaysExpire">Days that the password expire</param>
        /// <param name="passwordMaxRetries">Max retries to access the system</param>
        /// <param name="lastPasswordsToCheck">The number of last passwords to check</param>
        /// <param name="fileId">Id of the image file</param>
        /// <param name="obligateUppercase">Passwords must have uppercase characters</param>
        /// <param name="obligateLowerCase">Passwords must have lowercase characters</param>
        /// <param name="obligateNumber">Passwords must have numbers</param>
        /// <param name="obligateSpecial">Passwords must have special characters</param>
        /// <param name="passwordExpireWarningTime">Password expire warning time</param>
        /// <param name="homePages">Home pages</param>
        public string GetXml(string name, string alias, string registration, int passwordMinLength, int passwordDaysExpire, int passwordMaxRetries, int lastPasswordsToCheck, int? fileId, bool obligateUppercase, bool obligateLowerCase, bool obligateNumber, bool obligateSpecial, int passwordExpireWarningTime, DataTable homePages)
        {
            // Null or empty strings are written as empty attributes, because XAttribute rejects a
            // null value. Example output: <company name="North" alias="N" registration=""
            // fileId="7"><securityAccess passwordMinLength="8" ...><checkPasswordComplexity
            // obligateUppercase="true" .../></securityAccess></company>.
            var xml = new XElement("company");
            xml.Add(new XAttribute("name", string.IsNullOrEmpty(name) ? string.Empty : name));
            xml.Add(new XAttribute("alias", string.IsNullOrEmpty(alias) ? string.Empty : alias));
            xml.Add(new XAttribute("registration", string.IsNullOrEmpty(registration) ? string.Empty : registration));

            // fileId is left out when it is null or not positive.
            if (fileId != null && fileId > 0)
            {
                xml.Add(new XAttribute("fileId", fileId));                
            }

            var xmlSecurityAccess = new XElement("securityAccess");
            xmlSecurityAccess.Add(new XAttribute("passwordMinLength", passwordMinLength));
            xmlSecurityAccess.Add(new XAttribute("passwordDaysExpire", passwordDaysExpire));
            xmlSecurityAccess.Add(new XAttribute("passwordMaxRetries", passwordMaxRetries));
            xmlSecurityAccess.Add(new XAttribute("lastPasswordsToCheck", lastPasswordsToCheck));

            var xmlCheck = new XElement("checkPasswordComplexity");
            xmlCheck.Add(new XAttribute("obligateUppercase", obligateUppercase));
            xmlCheck.Add(new XAttribute("obligateLowerCase", obligateLowerCase));
            xmlCheck.Add(new XAttribute("obligateNumber", obligateNumber));
            xmlCheck.Add(new XAttribute("obligateSpecial", obligateSpecial));
            xmlSecurityAccess.Add(xmlCheck);

            xml.Add(xmlSecurityAccess);

            // A null table leaves out the homepages element. An empty table gives an empty
            // homepages element.
            if (homePages != null)
            {
                var xmlHomePages = new XElement("homepages");
                xmlHomePages.Add(this.GetStartPageXml(homePages));
                xml.Add(xmlHomePages);
            }           

            return xml.ToString();
        }

        /// <summary>
        /// Returns one homepage element per row, in row order. Every column is written as its
        /// string form, so a DBNull APP_ID becomes an empty attribute. An empty table returns an
        /// empty array.
        /// </summary>
        public XElement[] GetStartPageXml(DataTable homePages)
        {
            var xmlHomePagesResult = new List<XElement>();
            foreach (DataRow row in homePages.Rows)
            {
                var xmlHomePage = new XElement("homepage");
                xmlHomePage.Add(new XAttribute("id", row["HMP_ID"].ToString()));
                xmlHomePage.Add(new XAttribute("name", row["HMP_NAME"].ToString()));
                xmlHomePage.Add(new XAttribute("moduleId", row["HMP_MDL_ID"].ToString()));
                xmlHomePage.Add(new XAttribute("virtualPath", row["HMP_VIRTUAL_PATH"].ToString()));
                xmlHomePage.Add(new XAttribute("applicationId", row["APP_ID"].ToString()));
                xmlHomePagesResult.Add(xmlHomePage);
            }

            return xmlHomePagesResult.ToArray();
        }
    }
}
