using System;
using System.Data;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    /// <summary>
    /// Business layer for companies and their home pages. Each write here also stores a company log
    /// entry on the same connection and transaction, so the change and its log entry commit or roll
    /// back together.
    /// </summary>
    public class CompanyBiz : ICompanyBiz
    {
        private readonly ICompanyDataAccess _dataAccess;

        private readonly IConnectionHelper _connectionHelper;

        private readonly ICompanyLogBiz _companyLogBiz;

        public CompanyBiz(ICompanyDataAccess companyDataAccess, IConnectionHelper connectionHelper, ICompanyLogBiz companyLogBiz)
        {
            this._dataAccess = companyDataAccess;
            this._connectionHelper = connectionHelper;
            this._companyLogBiz = companyLogBiz;
        }

        /// <summary>
        /// Save a Company
        /// </summary>
        /// <returns>The id of the company saved</returns>
        /// <param name="id">The id of the Company</param>
        /// <param name="name">Name of the Company</param>
        /// <param name="alias">Alias of the Company</param>
        /// <param name="registration">Registration of the company</param>
        /// <param name="passwordMinLength">Password min lenght</param>
        /// <param name="passwordDaysExpire">Password expire time in days</param>
        /// <param name="passwordMaxRetries">Password max retries to access the application</param>
        /// <param name="lastPasswordsToCheck">Number of last password to check</param>
        /// <param name="fileId">The id of the image of the company</param>
        /// <param name="obligateUppercase">Flag indicating whether passwords require uppercase characters</param>
        /// <param name="obligateLowerCase">Flag indicating whether passwords require lowercase characters</param>
        /// <param name="obligateNumber">Flag indicating whether passwords require numeric characters</param>
        /// <param name="obligateSpecial">Flag indicating whether passwords require special characters</param>
        /// <param name="userId">The id of the user making the operation</param>
        /// <param name="passwordExpireWarningTime">Password expire warning time</param>
        /// <param name="logInfo">Common log information</param>
        public int Save(
            int? id,
            string name,
            string alias,
            string registration,
            int passwordMinLength,
            int passwordDaysExpire,
            int passwordMaxRetries,
            int lastPasswordsToCheck,
            int? fileId,
            bool obligateUppercase,
            bool obligateLowerCase,
            bool obligateNumber,
            bool obligateSpecial,
            int passwordExpireWarningTime,
            int userId,
            CommonLogInformation logInfo)
        {
            try
            {
                // The log XML is built before the save. For an existing company (id has a value),
                // it includes the home pages stored now. For a new company, no home page lookup is
                // made and the homepages element is left out.
                var xml = this._companyLogBiz.GetXml(name, alias, registration, passwordMinLength, passwordDaysExpire, passwordMaxRetries, lastPasswordsToCheck, fileId, obligateUppercase, obligateLowerCase, obligateNumber, obligateSpecial, passwordExpireWarningTime, id != null ? this.GetHomePageByCompany(id.Value) : null);
                // The log XML goes to the data access call together with the values, so no
                // transaction is opened in this method.
                return this._dataAccess.Save(
                            id,
                            name,
                            alias,
                            registration,
                            passwordMinLength,
                            passwordDaysExpire,
                            passwordMaxRetries,
                            lastPasswordsToCheck,
                            fileId,
                            obligateUppercase,
                            obligateLowerCase,
                            obligateNumber,
                            obligateSpecial,
                            passwordExpireWarningTime,
                            userId,
                            logInfo,
                            xml);
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped, under the code "NotSpecified", with
                // the full text of the inner exception as detail.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Disable/enable a company
        /// </summary>
        /// <param name="id">The id of the Company</param>
        /// <param name="disabled">Disable or enable the company</param>
        /// <param name="userId">The id of the user making the operation</param>
        /// <param name="logInfo">Common log information</param>
        public void Disabled(int id, bool disabled, int userId, CommonLogInformation logInfo)
        {
            // The connection is opened and closed in this method. The finally block closes it
            // after either the commit or the rollback.
            var conn = this._connectionHelper.FenbetoConnection;

            try
            {
                conn.Open();
                // The flag change and its log entry share this transaction. If the log save
                // throws, the disabled flag change is rolled back too.
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                /* Disable/Enable company */
                this._dataAccess.Disabled(id, disabled, conn);

                /* Save identification log */
                this._companyLogBiz.Save(disabled ? CompanyLogType.Disabled : CompanyLogType.Enabled,
                    id, userId, logInfo, null, conn);

                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Any exception here, not only FenbetoCustomException, rolls back the transaction
                // and is rethrown as "NotSpecified".
                conn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Delete a company
        /// </summary>
        /// <param name="id">The id of the Company</param>
        /// <param name="userId">The id of the user making the operation</param>
        /// <param name="logInfo">Common log information</param>
        public void Delete(int id, int userId, CommonLogInformation logInfo)
        {
            var conn = this._connectionHelper.FenbetoConnection;

            try
            {
                // The home pages and the company details are read before the transaction opens,
                // through the normal read path rather than conn. This way the log records the
                // state from before the deletion.
                var dtHomePage = this.GetHomePageByCompany(id);
                int? result;

                // ResultType.TableComplete makes BindCompanyEntity return a CompanyDetailsEntity,
                // which carries the password settings the log XML needs. With TableBasic it would
                // be a CompanyEntity, and the as-cast would give null.
                var companyEntity = this.Get(new CompanyDetailsEntity(), id, null, out result, null, ResultType.TableComplete) as CompanyDetailsEntity;

                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                /* Delete the item */
                foreach (DataRow row in dtHomePage.Rows)
                {
                    // Each home page of the company is deleted on conn, inside the transaction.
                    var homePageId = ExtendsHelper.ToInt(row["HMP_ID"].ToString());
                    this._dataAccess.DeletetHomePage(homePageId, conn);
                }

                // The company row is deleted only after all its home pages, all on conn, so a
                // failure at any step rolls back the whole set.
                this._dataAccess.Delete(id, conn);

                // Save log
                var xml = this._companyLogBiz.GetXml(companyEntity.Name, companyEntity.Alias, companyEntity.Registration, companyEntity.PasswordMinLength, companyEntity.PasswordDaysToExpire, companyEntity.PasswordMaxRetries, companyEntity.LastPasswordsToCheck, companyEntity.FileId, companyEntity.ObligateUppercase, companyEntity.ObligateLowercase, companyEntity.ObligateNumbers, companyEntity.ObligateSpecial, companyEntity.PasswordExpireWarningTime, dtHomePage);
                // The DeleteCompany log uses the snapshot taken before the transaction, home pages
                // included, because those rows are gone by this point.
                this._companyLogBiz.Save(CompanyLogType.DeleteCompany,
                    id, userId, logInfo, xml, conn);

                conn.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Return a list of companies
        /// </summary>
        /// <param name="result">The type of the result (inside use)</param>
        /// <param name="id">The id of company</param>
        /// <param name="filter">Filter parameters</param>
        /// <param name="count">Total of items</param>
        /// <param name="currentUserId">The id of the user of the session</param>
        /// <param name="resultType">Type of the result (List or unique)</param>
        /// <typeparam name="TResult">Type of result</typeparam>
        public TResult Get<TResult>(TResult result, int? id, Filter filter, out int? count, int? currentUserId, ResultType resultType)
        {
            // Delegates with permissionId, showActive, orderBy and sortDir all null, so no
            // permission filter, no active filter and no explicit sort.
            count = 0;
            return this.Get(result, id, filter, out count, currentUserId, null, null, null, null, resultType);
        }

        /// <summary>
        /// Return a list of companies
        /// </summary>
        /// <param name="result">The type of the result (inside use)</param>
        /// <param name="id">The id of company</param>
        /// <param name="filter">Filter parameters</param>
        /// <param name="count">Total of items</param>
        /// <param name="currentUserId">The id of the user of the session</param>
        /// <param name="permissionId">The id of the permission to filter</param>
        /// <param name="orderBy">Name of the field used to sort data</param>
        /// <param name="sortDir">Direction to sort data. Can be "DESC" or "ASC"</param>
        /// <param name="resultType">Type of the result (List or unique)</param>
        /// <typeparam name="TResult">Type of result</typeparam>
        public TResult Get<TResult>(TResult result, int? id, Filter filter, out int? count, int? currentUserId, int? permissionId, string orderBy, string sortDir, ResultType resultType)
        {
            // Same as the full overload with showActive null.
            count = 0;
            return this.Get(result, id, filter, out count, currentUserId, permissionId, null, orderBy, sortDir, resultType);
        }

        /// <summary>
        /// Return a list of companies
        /// </summary>
        /// <param name="result">The type of the result (inside use)</param>
        /// <param name="id">The id of company</param>
        /// <param name="filter">Filter parameters</param>
        /// <param name="count">Total of items</param>
        /// <param name="currentUserId">The id of the user of the session</param>
        /// <param name="permissionId">The id of the permission to filter</param>
        /// <param name="showActive">Company should be shown as active</param>
        /// <param name="orderBy">Name of the field used to sort data</param>
        /// <param name="sortDir">Direction to sort data. Can be "DESC" or "ASC"</param>
        /// <param name="resultType">Type of the result (List or unique)</param>
        /// <typeparam name="TResult">Type of result</typeparam>
        public TResult Get<TResult>(TResult result, int? id, Filter filter, out int? count, int? currentUserId, int? permissionId, bool? showActive, string orderBy, string sortDir, ResultType resultType)
        {
            count = 0;
            object obj;

            try
            {
                // The switch works on the simple type name, not the full type. Renaming an entity
                // or collection class sends it to the default case. Any type from another
                // namespace with one of these names also matches.
                switch (typeof(TResult).Name)
                {
                    case "CompanyCollection":
                        obj =
                            this.BindCompanies(
                                this._dataAccess.Get(id, filter, out count, currentUserId, permissionId, showActive,
                                    orderBy, sortDir, resultType), resultType);
                        break;
                    // Both entity types share one binder. Which class comes back depends on
                    // resultType, not on TResult.
                    case "CompanyEntity":
                    case "CompanyDetailsEntity":
                        obj =
                            this.BindCompanyEntity(
                                this._dataAccess.Get(id, filter, out count, currentUserId, permissionId, showActive,
                                    orderBy, sortDir, resultType), resultType);
                        break;
                    // DataTable returns the raw rows with no binding.
                    case "DataTable":
                        obj = this._dataAccess.Get(id, filter, out count, currentUserId, permissionId, showActive,
                            orderBy, sortDir, resultType);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                // Unlike the other methods here, only the message of the inner exception is kept,
                // not its full ToString text.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            // The result argument only serves to fix TResult, and its incoming value is replaced.
            // When the table has no rows, BindCompanyEntity returns null, and that null is passed
            // through for the entity types.
            result = (TResult)obj;
            return result;
        }

        /// <summary>
        /// Get data to verify relations with the company
        /// </summary>
        /// <param name="id">The id of the Company</param>
        /// <returns>The dataTable with data to verify</returns>
        public DataTable GetRelationsCount(int id)
        {
            return this._dataAccess.GetRelationsCount(id);
        }

        /// <summary>
        /// Save a Home Page
        /// </summary>
        /// <param name="id">the is of the HomePage</param>
        /// <param name="moduleId">The id of the module</param>
        /// <param name="virtualPath">The virtual path of the HomePage</param>
        /// <param name="companyId">the id of the company</param>
        /// <param name="applicationId">The id of the application</param>
        /// <param name="userId">The id of the user making the opiration</param>
        /// <param name="name">Name of the HomePage</param>
        /// <param name="logInfo">Common log information</param>
        public int SaveHomePage(int? id, string name, int moduleId, string virtualPath, int companyId, int? applicationId, int userId, CommonLogInformation logInfo)
        {
            var conn = this._connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                // The page is saved first, so the log entry is written only if that call returned.
                // Both use the same transaction.
                var resultId = this._dataAccess.SaveHomePage(id, name, moduleId, virtualPath, companyId, applicationId, conn);

                var xml = new XElement("homepages");
                var xmlParams = new XElement("homepage");

                // The id attribute is written only when editing. A new page is logged without the
                // id the save returned.
                if (id != null)
                {
                    xmlParams.Add(new XAttribute("id", id));
                }

                xmlParams.Add(new XAttribute("name", name));
                xmlParams.Add(new XAttribute("moduleId", moduleId));
                xmlParams.Add(new XAttribute("virtualPath", virtualPath));

                // applicationId is left out when null. For example, a new page with no application
                // logs as <homepages><homepage name="Start" moduleId="4" virtualPath="~/start"
                // /></homepages>.
                if (applicationId != null)
                {
                    xmlParams.Add(new XAttribute("applicationId", applicationId));
                }

                xml.Add(xmlParams);

                // A supplied id marks an edit; no id marks an add.
                var logType = id != null ? CompanyLogType.EditStartPage : CompanyLogType.AddStartPage;
                this._companyLogBiz.Save(logType,
                    companyId, userId, logInfo, xml.ToString(), conn);

                conn.CommitTransaction();

                return resultId;
            }
            catch (FenbetoCustomException ex)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Get a unique Home Page
        /// </summary>
        /// <param name="id">The id of the Home Page</param>
        public DataTable GetHomePage(int id)
        {
            try
            {
                return this._dataAccess.GetHomePage(id);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Get the Home Pages of a company
        /// </summary>
        /// <param name="companyId">The id of the Company</param>
        public DataTable GetHomePageByCompany(int companyId)
        {
            try
            {
                return this._dataAccess.GetHomePageByCompany(companyId);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Delete a Home Page
        /// </summary>
        /// <param name="homePageToDelete">The Ids to Delete</param>
        /// <param name="logInfo">Common log information</param>
        /// <param name="userId">The id of the user making the operation</param>
        public void DeletetHomePage(string homePageToDelete, int userId, CommonLogInformation logInfo)
        {
            var conn = this._connectionHelper.FenbetoConnection;

            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                var companyId = 0;
                // homePageToDelete is a comma-separated list, and entries that are not integers
                // are skipped. For example, "3,x,5" deletes pages 3 and 5. An empty string yields
                // one empty entry and deletes nothing.
                var ids = homePageToDelete.Split(new[] { ',' });
                var xml = new XElement("homepages");
                foreach (var id in ids)
                {
                    int value;
                    if (int.TryParse(id, out value))
                    {
                        // Each page is read before its deletion so its values can go into the log.
                        // Rows[0] is read, so every parsed id must match a stored page.
                        var dataTable = this.GetHomePage(value);
                        
                        xml.Add(this._companyLogBiz.GetStartPageXml(dataTable));

                        // companyId keeps the value from the last page processed. The single log
                        // entry below covers every page in the list under that one company.
                        companyId = ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_ID"].ToString());
                        
                        this._dataAccess.DeletetHomePage(value, conn);                        
                    }
                }

                // If no id parsed, companyId stays 0 and no log entry is written, but the
                // transaction still commits.
                if (companyId > 0)
                {
                    this._companyLogBiz.Save(CompanyLogType.DeleteStartPage,
                        companyId, userId, logInfo, xml.ToString(), conn);
                }

                conn.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Save the Home Pages of a company
        /// </summary>
        /// <param name="companyId">The id of the Company</param>
        /// <param name="userId">The id of the user making the operation</param>
        /// <param name="logInfo">Common log information</param>
        /// <param name="homePages">The home pages</param>
        public void SaveHomePage(int companyId, int userId, CommonLogInformation logInfo, DataTable homePages)
        {
            var conn = this._connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                var logAddPage = new XElement("homepages");
                var logEditPage = new XElement("homepages");

                foreach (DataRow item in homePages.Rows)
                {
                    // A DBNull id marks a new page and is passed to the data access as 0. Any
                    // other value marks an edit of that page.
                    var id = item["id"] != DBNull.Value ? Convert.ToInt32(item["id"]) : 0;
                    var name = item["name"].ToString();
                    var moduleId = Convert.ToInt32(item["moduleId"]);
                    var virtualPath = item["virtualPath"].ToString();
                    // An empty applicationId becomes 0. Unlike the single-page save, applicationId
                    // is always written to the log, including 0.
                    var applicationId = string.IsNullOrEmpty(item["applicationId"].ToString()) ? 0 : Convert.ToInt32(item["applicationId"]);

                    id = this._dataAccess.SaveHomePage(id, name, moduleId, virtualPath, companyId, applicationId, conn);

                    var xmlParams = new XElement("homepage");
                    // New pages are logged without an id. Edited pages are logged with the id the
                    // save returned.
                    if (item["id"] != DBNull.Value)
                    {
                        xmlParams.Add(new XAttribute("id", id));
                    }

                    xmlParams.Add(new XAttribute("name", name));
                    xmlParams.Add(new XAttribute("moduleId", moduleId));
                    xmlParams.Add(new XAttribute("virtualPath", virtualPath));
                    xmlParams.Add(new XAttribute("applicationId", applicationId));

                    // Adds and edits are collected in separate elements so each group gets its own
                    // log type.
                    if (item["id"] == DBNull.Value)
                    {
                        logAddPage.Add(xmlParams);
                    }
                    else
                    {
                        logEditPage.Add(xmlParams);    
                    }
                }

                // Log add startpage
                if (logAddPage.HasElements)
                {
                    // Each log entry is written only if the table held at least one page of that
                    // kind. An empty table saves nothing and writes no log entry, but still
                    // commits.
                    this._companyLogBiz.Save(CompanyLogType.AddStartPage, companyId, userId, logInfo, logAddPage.ToString(), conn);
                }

                // Log edit startpage
                if (logEditPage.HasElements)
                {
                    this._companyLogBiz.Save(CompanyLogType.EditStartPage, companyId, userId, logInfo, logEditPage.ToString(), conn);
                }

                conn.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecitied", ex.ToString());
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Binds only the first row, and an empty table returns null. TableBasic gives a
        /// CompanyEntity with id, name and alias. Any other result type gives a
        /// CompanyDetailsEntity with the full password settings.
        /// </summary>
        private ACompanyEntity BindCompanyEntity(DataTable dataTable, ResultType resultType)
        {
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }

            if (resultType == ResultType.TableBasic)
            {
                return new CompanyEntity(
                    ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_ID"].ToString()),
                    dataTable.Rows[0]["COMP_NAME"].ToString(),
                    dataTable.Rows[0]["COMP_ALIAS"].ToString());
            }

            var id = ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_ID"].ToString());
            var name = dataTable.Rows[0]["COMP_NAME"].ToString();
            var alias = dataTable.Rows[0]["COMP_ALIAS"].ToString();
            var registration = dataTable.Rows[0]["COMP_REGISTRATION"].ToString();
            var disabled = ExtendsHelper.ToBoolean(dataTable.Rows[0]["COMP_DISABLED"].ToString());
            var insertDate = ExtendsHelper.ToDateTime(dataTable.Rows[0]["COMP_INSERTDATE"].ToString());
            var updateDate = ExtendsHelper.ToDateTime(dataTable.Rows[0]["COMP_UPDATEDATE"].ToString());
            // A DBNull FIL_ID maps to a null fileId, not 0.
            var fileId = dataTable.Rows[0]["FIL_ID"] == DBNull.Value ? null : (int?)ExtendsHelper.ToInt(dataTable.Rows[0]["FIL_ID"].ToString());
            var passwordMinLength = ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_PASSWORDMINLENGTH"].ToString());
            var passwordDaysExpire = ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_PASSWORDDAYSTOEXPIRE"].ToString());
            var passwordMaxRetries = ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_PASSWORDMAXRETRIES"].ToString());
            var lastPasswordsToCheck = ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_LASTPASSWORDSTOCHECK"].ToString());
            var obligateUppercase = ExtendsHelper.ToBoolean(dataTable.Rows[0]["COMP_OBLIGATEUPPERCASE"].ToString());
            var obligateLowerCase = ExtendsHelper.ToBoolean(dataTable.Rows[0]["COMP_OBLIGATELOWERCASE"].ToString());
            var obligateNumber = ExtendsHelper.ToBoolean(dataTable.Rows[0]["COMP_OBLIGATENUMBERS"].ToString());
            var obligateSpecial = ExtendsHelper.ToBoolean(dataTable.Rows[0]["COMP_OBLIGATESPECIAL"].ToString());
            var passwordExpireWarningTime = ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_PASSWORDEXPIREWARNINGTIME"].ToString());

            return new CompanyDetailsEntity(
                    id,
                    name,
                    alias,
                    registration,
                    disabled,
                    insertDate,
                    updateDate,
                    fileId,
                    passwordMinLength,
                    passwordDaysExpire,
                    passwordMaxRetries,
                    lastPasswordsToCheck,
                    obligateUppercase,
                    obligateLowerCase,
                    obligateNumber,
                    obligateSpecial,
                    passwordExpireWarningTime);
        }

        /// <summary>
        /// Uses the same column mapping as BindCompanyEntity, applied to every row. An empty table
        /// gives an empty collection, never null.
        /// </summary>
        private CompanyCollection BindCompanies(DataTable dataTable, ResultType resultType)
        {
            var companyCollection = new CompanyCollection();

            foreach (DataRow row in dataTable.Rows)
            {
                if (resultType == ResultType.TableBasic)
                {
                    companyCollection.Add(new CompanyEntity(
                        ExtendsHelper.ToInt(row["COMP_ID"].ToString()),
                        row["COMP_NAME"].ToString(),
                        row["COMP_ALIAS"].ToString()));
                }
                else
                {
                    var id = ExtendsHelper.ToInt(row["COMP_ID"].ToString());
                    var name = row["COMP_NAME"].ToString();
                    var alias = row["COMP_ALIAS"].ToString();
                    var registration = row["COMP_REGISTRATION"].ToString();
                    var disabled = ExtendsHelper.ToBoolean(row["COMP_DISABLED"].ToString());
                    var insertDate = ExtendsHelper.ToDateTime(row["COMP_INSERTDATE"].ToString());
                    var updateDate = ExtendsHelper.ToDateTime(row["COMP_UPDATEDATE"].ToString());
                    var fileId = row["FIL_ID"] == DBNull.Value ? null : (int?)ExtendsHelper.ToInt(row["FIL_ID"].ToString());
                    var passwordMinLength = ExtendsHelper.ToInt(row["COMP_PASSWORDMINLENGTH"].ToString());
                    var passwordDaysExpire = ExtendsHelper.ToInt(row["COMP_PASSWORDDAYSTOEXPIRE"].ToString());
                    var passwordMaxRetries = ExtendsHelper.ToInt(row["COMP_PASSWORDMAXRETRIES"].ToString());
                    var lastPasswordsToCheck = ExtendsHelper.ToInt(row["COMP_LASTPASSWORDSTOCHECK"].ToString());
                    var obligateUppercase = ExtendsHelper.ToBoolean(row["COMP_OBLIGATEUPPERCASE"].ToString());
                    var obligateLowerCase = ExtendsHelper.ToBoolean(row["COMP_OBLIGATELOWERCASE"].ToString());
                    var obligateNumber = ExtendsHelper.ToBoolean(row["COMP_OBLIGATENUMBERS"].ToString());
                    var obligateSpecial = ExtendsHelper.ToBoolean(row["COMP_OBLIGATESPECIAL"].ToString());
                    var passwordExpireWarningTime = ExtendsHelper.ToInt(row["COMP_PASSWORDEXPIREWARNINGTIME"].ToString());

                    companyCollection.Add(new CompanyDetailsEntity(
                        id,
                        name,
                        alias,
                        registration,
                        disabled,
                        insertDate,
                        updateDate,
                        fileId,
                        passwordMinLength,
                        passwordDaysExpire,
                        passwordMaxRetries,
                        lastPasswordsToCheck,
                        obligateUppercase,
                        obligateLowerCase,
                        obligateNumber,
                        obligateSpecial,
                        passwordExpireWarningTime));
                }
            }

            return companyCollection;
        }
    }
}
