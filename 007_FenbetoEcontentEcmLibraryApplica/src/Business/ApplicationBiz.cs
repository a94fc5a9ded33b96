/*
 * Manages application records: it forwards queries, saves and document-type links to an
 * IApplicationDataAccess and turns the returned DataTables into entity or collection objects.
 * Errors of type FenbetoCustomException are rethrown with the code "NotSpecified", keeping only
 * the message. The generic getters choose their result shape from the name of TResult, so the
 * caller's type argument, not the value passed in, decides whether raw rows or bound objects come
 * back. Saving a new application also reads its owner and company through the other business
 * services and writes an XML entry to the user log. Two file-based operations run a batched script
 * through file storage and unpack a configuration archive into a content folder.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FenbetoCustomException = Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    /// <summary>
    /// Holds no state besides the injected collaborators; the user id, permission name and isSilent
    /// arguments are only passed through to the data access layer.
    /// </summary>
    public class ApplicationBiz : IApplicationBiz
    {
        /// <summary>
        /// Source of every DataTable the Bind helpers read, so its result sets must carry the
        /// column names they index, such as APP_ID, APP_CODE and APP_UID.
        /// </summary>
        private readonly IApplicationDataAccess _dataAccess;
        private readonly ICompanyBiz _companyBiz;
        private readonly IOwnerBiz _ownerBiz;
        private readonly IUserLogBiz _userLogBiz;
        private readonly IFileStorageBiz _fileStorageBiz;
        private readonly IFileCompressionBiz _fileCompressionBiz;

        /// <summary>
        /// Stores the collaborators as given, without null checks. _ownerBiz, _companyBiz and
        /// _userLogBiz are used only by Save when it creates an application, and _fileStorageBiz
        /// only by ExecuteScript.
        /// </summary>
        public ApplicationBiz(IApplicationDataAccess dataAccess, ICompanyBiz companyBiz, IOwnerBiz ownerBiz, IUserLogBiz userLogBiz, IFileStorageBiz fileStorageBiz, IFileCompressionBiz fileCOmpressionBiz)
        {
            _dataAccess = dataAccess;
            _companyBiz = companyBiz;
            _ownerBiz = ownerBiz;
            _userLogBiz = userLogBiz;
            _fileStorageBiz = fileStorageBiz;
            _fileCompressionBiz = fileCOmpressionBiz;
        }

        #region Get

        /// <summary>
        /// Lookup by numeric id: code and uid go to the private overload as null and Guid.Empty,
        /// and isSilent as null.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id, int currentUserId, string permissionName)
        {
            return Get<TResult>(result, id, null, Guid.Empty, currentUserId, permissionName, null);
        }

        /// <summary>
        /// Same id lookup, but the caller's isSilent flag is passed on instead of null.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id, int currentUserId, string permissionName, bool isSilent)
        {
            return Get<TResult>(result, id, null, Guid.Empty, currentUserId, permissionName, isSilent);
        }

        /// <summary>
        /// Lookup by code: id goes as null and uid as Guid.Empty.
        /// </summary>
        public TResult Get<TResult>(TResult result, string code, int currentUserId, string permissionName)
        {
            return Get<TResult>(result, null, code, Guid.Empty, currentUserId, permissionName, null);
        }

        /// <summary>
        /// Code lookup that passes the caller's isSilent flag on.
        /// </summary>
        public TResult Get<TResult>(TResult result, string code, int currentUserId, string permissionName, bool isSilent)
        {
            return Get<TResult>(result, null, code, Guid.Empty, currentUserId, permissionName, isSilent);
        }

        /// <summary>
        /// Lookup by unique identifier: id and code go as null, and isSilent as null.
        /// </summary>
        public TResult GetByUid<TResult>(TResult result, Guid uid, int currentUserId, string permissionName)
        {
            return Get<TResult>(result, null, null, uid, currentUserId, permissionName, null);
        }

        /// <summary>
        /// TResult must be ApplicationCollection, with rows bound by BindCollection, or DataTable,
        /// with rows returned as they are. The result argument only lets the compiler infer TResult
        /// and is overwritten. The first data access argument is always null here.
        /// </summary>
        public TResult GetByFulltext<TResult>(TResult result, string applictionCode, bool enabledFulltext, int currentUserId, string permissionName)
        {
            object erpResult;

            try
            {
                // Matching uses the type's short Name; for example, typeof(DataTable).Name is
                // "DataTable".
                switch (typeof(TResult).Name)
                {
                    case "ApplicationCollection":
                        erpResult = BindCollection(_dataAccess.GetByFulltext(null, applictionCode, currentUserId, permissionName, enabledFulltext));
                        break;

                    case "DataTable":
                        erpResult = _dataAccess.GetByFulltext(null, applictionCode, currentUserId, permissionName, enabledFulltext);
                        break;

                    default:
                        // This throw happens inside the try, so the catch below rethrows it with
                        // code NotSpecified; callers see the "not supported" text only as the
                        // message.
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is caught and rewrapped, without the original as
                // inner exception; any other exception type passes through unchanged.
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            // erpResult was built for the type name that matched, so the cast back to TResult
            // lines up with the chosen branch.
            result = (TResult)erpResult;
            return result;
        }


        /// <summary>
        /// Accepts only ApplicationCollection or DataTable for TResult. count starts at 0 and is
        /// then replaced by the data access layer's own out value in either supported branch.
        /// </summary>
        public TResult GetByStorage<TResult>(TResult result, int storageId, Filter filter, out int? count)
        {
            count = 0;
            object erpResult;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ApplicationCollection":
                        erpResult = BindCollection(_dataAccess.GetByStorage(storageId, filter, out count));
                        break;

                    case "DataTable":
                        erpResult = _dataAccess.GetByStorage(storageId, filter, out count);
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)erpResult;
            return result;
        }

        /// <summary>
        /// Sends null for isSilent, where the next overload passes the caller's flag.
        /// </summary>
        public DataTable GetStructure(int? appId, int? compId, int? ownrId, string appName, string compName, string ownerName, int? applicationTypeId, int? currentUserId, string permissionName, bool active)
        {
            return _dataAccess.GetStructure(appId, compId, ownrId, appName, compName, ownerName, applicationTypeId, currentUserId, permissionName, active, null);
        }

        public DataTable GetStructure(int? appId, int? compId, int? ownrId, string appName, string compName, string ownerName, int? applicationTypeId, int? currentUserId, string permissionName, bool active, bool isSilent)
        {
            return _dataAccess.GetStructure(appId, compId, ownrId, appName, compName, ownerName, applicationTypeId, currentUserId, permissionName, active, isSilent);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Fenbeto.CustomException.FenbetoCustomException.#ctor(System.String,System.String)")]
        public DataTable GetPublic(string applicationCode)
        {
            DataTable result = null;

            try
            {
                result = _dataAccess.GetPublic(applicationCode);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Has no exception rewrapping, unlike its neighbours; an empty table yields an empty
        /// collection.
        /// </summary>
        public ApplicationCollection GetByPickList(int picklistId)
        {
            return BindCollection(_dataAccess.GetByPickList(picklistId));
        }

        /// <summary>
        /// The initial 0 is never returned by itself: either the data access value comes back or an
        /// exception leaves the method.
        /// </summary>
        public int GetApplicationId(string applicationCode, int currentUserId)
        {
            int result = 0;

            try
            {
                result = _dataAccess.GetApplicationId(applicationCode, currentUserId);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Straight pass-through to the data access layer, with no rewrapping.
        /// </summary>
        public DataTable GetHomeStructure(string filter, int? appTypeId, int? currentUserId, string permissionName, bool isSilent)
        {
            return _dataAccess.GetHomeStructure(filter, appTypeId, currentUserId, permissionName, isSilent);
        }

        /// <summary>
        /// Catches every exception type and throws a plain Exception whose message is the full
        /// ToString() of the original, including its type name and stack trace. The original is not
        /// kept as InnerException. The caller's connection is handed on to the data access call.
        /// </summary>
        public DataTable GetIdAndCodeByFilter(int compId, int? ownerId, int? appId, IFenbetoConnection connection)
        {
            try
            {
                return _dataAccess.GetIdAndCodeByFilter(compId, ownerId, appId, 1, connection);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Fenbeto.CustomException.FenbetoCustomException.#ctor(System.String,System.String)")]
        public int Save(int? id, string code, string name, string alias, int ownerId, bool active, string description, bool versionControl, int applicationTypeId, bool fulltextEnable, int? idxInstructionsId, string picturePath, string propSource, string script, UserLoggedEntity currentUser, CommonLogInformation logInfo)
        {
            int result = 0;

            try
            {
                result = _dataAccess.Save(id, code, name, alias, ownerId, active, description, versionControl, applicationTypeId, fulltextEnable);

                if (!id.HasValue)
                {
                    OwnerDetailsEntity owner = null;
                    // Precondition: ownerId must resolve to an owner, because owner.CompanyId
                    // feeds the company lookup and owner.Id and owner.Alias feed the log.
                    owner = this._ownerBiz.Get<OwnerDetailsEntity>(owner, ownerId, currentUser.Id, null, null, ResultType.Details);
                    CompanyEntity company = null;
                    System.Nullable<int> companyCount = 0;
                    // Only Id and Alias are read from the company, for the log text.
                    company = this._companyBiz.Get<CompanyEntity>(company, owner.CompanyId, null, out companyCount, currentUser.Id, ResultType.TableBasic);

                    // Example: code "APP1", owner 5 with alias "L" and company 2 with alias "C"
                    // give <xmlLog><createdAppInfo><appCode>APP1</appCode>…<company>2 -
                    // C</company><owner>5 - L</owner></createdAppInfo></xmlLog>. Booleans are
                    // written as true or false, and a null description becomes an empty element.
                    XElement items = new XElement("xmlLog");

                    XElement createdAppInfo = new XElement("createdAppInfo");
                    createdAppInfo.Add(new XElement("appCode", code));
                    createdAppInfo.Add(new XElement("name", name));
                    createdAppInfo.Add(new XElement("alias", alias));
                    createdAppInfo.Add(new XElement("active", active));
                    createdAppInfo.Add(new XElement("description", description));
                    createdAppInfo.Add(new XElement("versionControl", versionControl));
                    createdAppInfo.Add(new XElement("applicationTypeId", applicationTypeId));
                    createdAppInfo.Add(new XElement("company", company.Id + " - " + company.Alias));
                    createdAppInfo.Add(new XElement("owner", owner.Id + " - " + owner.Alias));
                    items.Add(createdAppInfo);

                    // The current user is both the actor and the target of the CreateApplication
                    // entry; the XML is passed in its string form.
                    _userLogBiz.Save(currentUser.Id, currentUser.LogOn, UserLogTypes.CreateApplication, currentUser.Id, currentUser.LogOn, null, items.ToString(), logInfo);
                }



            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is converted; other failures from the data access or
                // logging calls propagate as they are.
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            return result;
        }

        #endregion

        #region Document Types

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Fenbeto.CustomException.FenbetoCustomException.#ctor(System.String,System.String)")]
        public void AddDocumentType(int applicationId, int documentTypeId, string userLogin)
        {
            try
            {
                _dataAccess.AddDocumentType(applicationId, documentTypeId, userLogin);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Fenbeto.CustomException.FenbetoCustomException.#ctor(System.String,System.String)")]
        public void AddDocumentTypeOfGroup(int applicationId, int documentGroupId, string userLogin)
        {
            try
            {
                _dataAccess.AddDocumentTypeOfGroup(applicationId, documentGroupId, userLogin);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Fenbeto.CustomException.FenbetoCustomException.#ctor(System.String,System.String)")]
        public void RemoveDocumentType(int applicationId, int documentTypeId)
        {
            try
            {
                _dataAccess.RemoveDocumentType(applicationId, documentTypeId);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Fenbeto.CustomException.FenbetoCustomException.#ctor(System.String,System.String)")]
        public void RemoveDocumentTypeOfGroup(int applicationId, int documentGroupId)
        {
            try
            {
                _dataAccess.RemoveDocumentTypeOfGroup(applicationId, documentGroupId);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Identifies the application by code rather than by id, unlike the add and remove methods.
        /// </summary>
        public bool HasDocumentToDocumentType(string applicationCode, int documentTypeId)
        {
            try
            {
                return _dataAccess.HasDocumentToDocumentType(applicationCode, documentTypeId);
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Every failure, including the missing-file case below, leaves as a FenbetoCustomException
        /// with code NotSpecified and the original message.
        /// </summary>
        public void ExecuteScript(string filePath)
        {
            try
            {
                // Existence and reading both go through _fileStorageBiz, so filePath is resolved
                // by that service rather than read directly from disk.
                if (!_fileStorageBiz.FileExists(filePath))
                {
                    // Only the file name, not the full path, goes into the message.
                    throw new Exception(string.Concat("Arquivo de script ", Path.GetFileName(filePath), " não encontrado!"));
                }

                // Disposing the reader also disposes the stream obtained from storage.
                using (var streamReader = new StreamReader(_fileStorageBiz.GetStream(filePath)))
                {
                    // Splits on the literal separator "GO --"; for example, "A GO -- B" gives "A "
                    // and " B". RemoveEmptyEntries drops only zero-length pieces, so a piece of
                    // just whitespace is still sent.
                    string[] scripts = streamReader.ReadToEnd().Split(new[] { "GO --" }, StringSplitOptions.RemoveEmptyEntries);

                    // Batches run one at a time in file order. The first failure stops the loop,
                    // and batches already run are not undone here.
                    foreach (string scriptLine in scripts)
                    {
                        this._dataAccess.ExecuteScript(scriptLine.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

        }

        #region Private

        /// <summary>
        /// Shared worker for the public Get overloads, which fill exactly one of id, code or uid.
        /// TResult must be ApplicationEntity or ApplicationDetailsEntity, and each branch asks the
        /// data access layer for the matching ResultType before binding.
        /// </summary>
        private TResult Get<TResult>(TResult result, int? id, string code, Guid uid, int currentUserId, string permissionName, bool? isSilent)
        {
            object erpResult;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ApplicationEntity":
                        erpResult = BindEntity(_dataAccess.Get(id, code, uid, currentUserId, permissionName, ResultType.ApplicationEntity, isSilent));
                        break;

                    case "ApplicationDetailsEntity":
                        erpResult = BindDetailsEntity(_dataAccess.Get(id, code, uid, currentUserId, permissionName, ResultType.ApplicationDetailsEntity, isSilent));
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)erpResult;
            return result;
        }

        /// <summary>
        /// Paged listing by application, company and owner aliases. It returns a bound
        /// ApplicationCollection or the raw DataTable depending on TResult, and count carries the
        /// data access layer's out value.
        /// </summary>
        public TResult GetPaged<TResult>(TResult result, string applicationAlias, string companyAlias, string ownerAlias, Filter filter, out int? count, int currentUserId, string orderBy, string sortDir, bool? active)
        {
            object erpResult = null;
            count = 0;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ApplicationCollection":
                        erpResult = BindCollection(_dataAccess.Get(applicationAlias, companyAlias, ownerAlias, filter, out count, currentUserId, orderBy, sortDir, active));
                        break;

                    case "DataTable":
                        erpResult = _dataAccess.Get(applicationAlias, companyAlias, ownerAlias, filter, out count, currentUserId, orderBy, sortDir, active);
                        break;

                    default:
                        throw new FenbetoCustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException.FenbetoCustomException ex)
            {
                throw new FenbetoCustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)erpResult;
            return result;
        }

        /// <summary>
        /// Maps only the first row. An empty table yields a default ApplicationEntity rather than
        /// null, so callers cannot test for null to detect "not found".
        /// </summary>
        private ApplicationEntity BindEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
                return new ApplicationEntity();

            Guid uid = Guid.Empty;
            // If APP_UID is missing, DBNull or malformed, TryParse leaves uid as Guid.Empty rather
            // than throwing.
            Guid.TryParse(data.Rows[0]["APP_UID"].ToString(), out uid);

            return new ApplicationEntity
                (
                ExtendsHelper.ToInt(data.Rows[0]["APP_ID"].ToString()),
                data.Rows[0]["APP_CODE"].ToString(),
                data.Rows[0]["APP_NAME"].ToString(),
                data.Rows[0]["APP_ALIAS"].ToString(),
                ExtendsHelper.ToInt(data.Rows[0]["OWNR_ID"].ToString()),
                ExtendsHelper.ToBoolean(data.Rows[0]["APP_ACTIVE"].ToString(), false),
                ExtendsHelper.ToBoolean(data.Rows[0]["APP_VERSIONCONTROL"].ToString(), false),
                ExtendsHelper.ToInt(data.Rows[0]["APPTYPE_ID"].ToString()),
                uid
                );
        }

        /// <summary>
        /// Same first-row rule as BindEntity. It also reads the joined owner and company alias
        /// columns, the description, the full-text flag and the insert and update dates, so the
        /// query for ApplicationDetailsEntity must return those columns.
        /// </summary>
        private ApplicationDetailsEntity BindDetailsEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
                return new ApplicationDetailsEntity();

            Guid uid = Guid.Empty;
            Guid.TryParse(data.Rows[0]["APP_UID"].ToString(), out uid);

            return new ApplicationDetailsEntity
                (
                ExtendsHelper.ToInt(data.Rows[0]["APP_ID"].ToString()),
                data.Rows[0]["APP_CODE"].ToString(),
                data.Rows[0]["APP_NAME"].ToString(),
                data.Rows[0]["APP_ALIAS"].ToString(),
                ExtendsHelper.ToInt(data.Rows[0]["OWNR_ID"].ToString()),
                data.Rows[0]["OWNR_ALIAS"].ToString(),
                ExtendsHelper.ToInt(data.Rows[0]["COMP_ID"].ToString()),
                data.Rows[0]["COMP_ALIAS"].ToString(),
                ExtendsHelper.ToBoolean(data.Rows[0]["APP_ACTIVE"].ToString(), false),
                ExtendsHelper.ToBoolean(data.Rows[0]["APP_VERSIONCONTROL"].ToString(), false),
                ExtendsHelper.ToInt(data.Rows[0]["APPTYPE_ID"].ToString()),
                data.Rows[0]["APP_DESCRIPTION"].ToString(),
                uid,
                ExtendsHelper.ToBoolean(data.Rows[0]["APP_FULLTEXT"].ToString(), false),
                ExtendsHelper.ToDateTime(data.Rows[0]["APP_INSERTDATE"].ToString()),
                ExtendsHelper.ToDateTime(data.Rows[0]["APP_UPDATEDATE"].ToString())
                );
        }

        /// <summary>
        /// Binds every row in table order into a new collection; zero rows give an empty
        /// collection, never null.
        /// </summary>
        private ApplicationCollection BindCollection(DataTable data)
        {
            ApplicationCollection result = new ApplicationCollection();

            if (data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    Guid uid = Guid.Empty;
                    // A bad or empty APP_UID gives Guid.Empty for that row only; the other rows
                    // are unaffected.
                    Guid.TryParse(row["APP_UID"].ToString(), out uid);

                    result.Add(
                        ExtendsHelper.ToInt(row["APP_ID"].ToString()),
                        row["APP_CODE"].ToString(),
                        row["APP_NAME"].ToString(),
                        row["APP_ALIAS"].ToString(),
                        ExtendsHelper.ToInt(row["OWNR_ID"].ToString()),
                        ExtendsHelper.ToBoolean(row["APP_ACTIVE"].ToString(), false),
                        ExtendsHelper.ToBoolean(row["APP_VERSIONCONTROL"].ToString(), false),
                        ExtendsHelper.ToInt(row["APPTYPE_ID"].ToString()),
                        uid);
                }
            }

            return result;
        }

        /// <summary>
        /// Row-by-row binding that adds owner and company names and aliases but reads no APP_UID or
        /// active flag.
        /// </summary>
        private ApplicationStructureCollection BindStructureCollection(DataTable data)
        {
            ApplicationStructureCollection result = new ApplicationStructureCollection();

            if (data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    result.Add(
                        ExtendsHelper.ToInt(row["APP_ID"].ToString()),
                        row["APP_CODE"].ToString(),
                        row["APP_NAME"].ToString(),
                        row["APP_ALIAS"].ToString(),
                        ExtendsHelper.ToInt(row["OWNR_ID"].ToString()),
                        row["OWNR_NAME"].ToString(),
                        row["OWNR_ALIAS"].ToString(),
                        ExtendsHelper.ToInt(row["COMP_ID"].ToString()),
                        row["COMP_NAME"].ToString(),
                        row["COMP_ALIAS"].ToString(),
                        ExtendsHelper.ToBoolean(row["APP_VERSIONCONTROL"].ToString(), false));
                }
            }

            return result;
        }

        /// <summary>
        /// Unpacks the archive next to itself, copies picklist XML files into
        /// contentPath\Picklist\XML, and copies application folders into contentPath\Application.
        /// The extracted folder is left in place afterwards.
        /// </summary>
        public void ApplyConfiguration(string appCodes, string filePath, string contentPath)
        {
            /// lista de apps
            /// Salvar arquivos e pastas temporariamente no mesmo local do arquivo, mas em um diretório nomeado com o nome do arquivo
            var appCodesList = string.IsNullOrEmpty(appCodes) ? new System.Collections.Generic.List<string>() : appCodes.Split(Convert.ToChar(",")).ToList();

            // For filePath C:\tmp\cfg.zip this gives C:\tmp\cfg, which also becomes the extraction
            // target.
            var directoryPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
            var xmlPath = Path.Combine(directoryPath, "Picklist", "XML");
            var appPath = Path.Combine(directoryPath, "Application");

            /// Descompacta Zip
            FilesHelper.ExtractZipFile(filePath, directoryPath);

            /// Colando XMLs na Picklist
            if (Directory.Exists(xmlPath))
            {
                // Only the files directly in the XML folder are taken, not those in its
                // subfolders.
                var xmlFilesPath = Directory.GetFiles(xmlPath);
                foreach (var xmlPathFile in xmlFilesPath)
                {
                    var fileName = Path.GetFileName(xmlPathFile);
                    // Existing files of the same name are overwritten. The destination folder is
                    // not created here, so File.Copy fails if contentPath\Picklist\XML does not
                    // already exist.
                    File.Copy(xmlPathFile, Path.Combine(contentPath, "Picklist", "XML", fileName), true);
                }
            }

            /// Colando pastões
            var directories = Directory.Exists(appPath) ? Directory.GetDirectories(appPath) : new string[0];
            // Each top-level subfolder of Application is treated as one application, named after
            // the folder.
            foreach (var directoryAppName in directories)
            {
                var app = Path.GetFileName(directoryAppName);
                // An empty or null appCodes copies every application folder. Otherwise the folder
                // name must equal a listed code exactly, with the case and spacing matching.
                if (appCodesList.Count == 0 || appCodesList.Contains(app))
                    FilesHelper.CopyDirectoryTree(directoryAppName, Path.Combine(contentPath, "Application", app));
            }
        }

        #endregion
    }

}
