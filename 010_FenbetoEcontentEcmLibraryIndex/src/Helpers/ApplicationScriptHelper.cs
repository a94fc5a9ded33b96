/*
 * Builds a SQL Server script that copies one application's configuration under a new application
 * code. It covers the application row, fields with their pick lists, storage, document groups and
 * types, queues, situations, pendencies, processes with profiles, and one access group, each made
 * by filling placeholder tokens in .sql template files read from disk. Load must run first: it
 * sets the codes, ids and paths and empties the id-to-variable dictionaries.
 * CreateApplicationMigrateScript then finds the source application, builds the migrate text
 * section by section, asks the index script helper for a structure script, writes the combined
 * text to files and can execute both. Each copied row gets a T-SQL variable name such as
 * @queue_id_01, and later sections use these names to refer to rows the script inserts, so the
 * section order matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    /// <summary>
    ///  Helper to generate create application script
    /// </summary>
    public class ApplicationScriptHelper: IApplicationScriptHelper
    {
        #region | Private Fields |

        /// <summary>
        /// Business services that read the source application's entities; each Get call receives an
        /// empty entity or collection and returns the filled one, which replaces the local
        /// variable.
        /// </summary>
        private readonly IApplicationBiz _applicationBiz;
        private readonly IStorageBiz _storageBiz;
        private readonly IPickListAutoFilterBiz _pickListAutoFilterBiz;
        private readonly IPickListQueryFieldBiz _pickListQueryFieldBiz;
        private readonly IPickListQueryBiz _pickListQueryBiz;
        private readonly IDocumentGroupBiz _documentGroupBiz;
        private readonly IDocumentTypeBiz _documentTypeBiz;
        private readonly IQueueBiz _queueBiz;
        private readonly ISituationDocumentBiz _situationDocumentBiz;
        private readonly IPendencyBiz _pendencyBiz;
        private readonly IProcessBiz _processBiz;
        private readonly IProcessProfileBiz _processProfileBiz;
        private readonly IProfileBiz _profileBiz;
        private readonly IAccessGroupBiz _accessGroupBiz;
        /// <summary>
        /// Supplies the database connection used by ExecuteCommand and ExecuteScript, and is passed
        /// to the IndexFieldCollection built in GetFieldScript.
        /// </summary>
        private readonly IConnectionHelper _connectionHelper;
        /// <summary>
        /// Handed to each IndexFieldCollection.Add call in GetFieldScript; an exception thrown
        /// there marks the field as invalid.
        /// </summary>
        private readonly IIndexDataAccess _indexDataAccess;
        /// <summary>
        /// Generates the physical structure script for the new application; CreateStructureScript
        /// reads its ScriptFileName after CreateIndexScript has run.
        /// </summary>
        private readonly IIndexScriptHelpers _indexScriptHelpers;
        private readonly IParameterHelper _parameterHelper;

        #endregion

        #region | Constructor |

        /// <summary>
        /// All dependencies arrive by injection; the per-copy state is not set here but in Load.
        /// </summary>
        public ApplicationScriptHelper(IApplicationBiz applicationBiz, IStorageBiz storageBiz, IPickListAutoFilterBiz pickListAutoFilterBiz, IPickListQueryFieldBiz pickListQueryFieldBiz, IPickListQueryBiz pickListQueryBiz, IDocumentGroupBiz documentGroupBiz, IDocumentTypeBiz documentTypeBiz, IQueueBiz queueBiz, ISituationDocumentBiz situationDocumentBiz, IPendencyBiz pendencyBiz, IProcessBiz processBiz, IProcessProfileBiz processProfileBiz, IProfileBiz profileBiz, IAccessGroupBiz accessGroupBiz, IConnectionHelper connectionHelper, IIndexDataAccess indexDataAccess, IIndexScriptHelpers indexScriptHelpers, IParameterHelper parameterHelper)
        {
            _applicationBiz = applicationBiz;
            _storageBiz = storageBiz;
            _pickListAutoFilterBiz = pickListAutoFilterBiz;
            _pickListQueryFieldBiz = pickListQueryFieldBiz;
            _pickListQueryBiz = pickListQueryBiz;
            _documentGroupBiz = documentGroupBiz;
            _documentTypeBiz = documentTypeBiz;
            _queueBiz = queueBiz;
            _situationDocumentBiz = situationDocumentBiz;
            _pendencyBiz = pendencyBiz;
            _processBiz = processBiz;
            _processProfileBiz = processProfileBiz;
            _profileBiz = profileBiz;
            _accessGroupBiz = accessGroupBiz;
            _connectionHelper = connectionHelper;
            _indexDataAccess = indexDataAccess;
            _indexScriptHelpers = indexScriptHelpers;
            _parameterHelper = parameterHelper;
        }


        #endregion

        #region | Private Properties |

        /// <summary>
        /// Root folder for templates and generated scripts; other paths are built by plain string
        /// concatenation, so it is expected to end with a separator.
        /// </summary>
        private string ApplicationContentPath { get; set; }

        /// <summary>
        /// Folder of the numbered .sql templates, derived from ApplicationContentPath in Load.
        /// </summary>
        private string SqlTemplatesPath { get; set; }

        private string ScriptNameFormat => "{0}\\{1}_{2}_{3}_SQL_CopyApplicationScript.sql";

        /// <summary>
        /// Database id of the source application, set by CreateApplicationMigrateScript before any
        /// section is built; most queries filter on it.
        /// </summary>
        private int SourceAppId { get; set; }

        private string SourceAppCode { get; set; }

        /// <summary>
        /// Version-control flag of the source application, set by GetApplicationScript and later
        /// passed to the structure script generator.
        /// </summary>
        private bool SourceAppVersion { get; set; }

        /// <summary>
        /// Application type id set by GetApplicationScript; CreateStructureScript casts it to
        /// ApplicationType.
        /// </summary>
        private int SourceAppType { get; set; }

        /// <summary>
        /// Full-text flag set by GetApplicationScript and passed on to the structure script
        /// generator.
        /// </summary>
        private bool SourceFullText { get; set; }

        /// <summary>
        /// Fields of the source application rebuilt by GetFieldScript; adding them also checks that
        /// each field definition is valid, and CreateStructureScript uses the collection.
        /// </summary>
        private IndexFieldCollection SourceField { get; set; }

        /// <summary>
        /// Code of the application the script creates; it also replaces the source code inside
        /// storage names and paths and forms the output folder name.
        /// </summary>
        private string NewAppCode { get; set; }

        /// <summary>
        /// Company id written into the copy wherever a source row has a company; rows without one
        /// get NULL.
        /// </summary>
        private int CompanyId { get; set; }

        /// <summary>
        /// Owner id used for the header token and for access group rows that had an owner.
        /// </summary>
        private int OwnerId { get; set; }

        /// <summary>
        /// Id of the access group copied by GetAccessGroupScript; it is chosen by the caller, not
        /// read from the source application.
        /// </summary>
        private int AccessGroupId { get; set; }

        private int UserId { get; set; }

        /// <summary>
        /// Login stamped into the USER_LOGIN token of most inserts, with quotes escaped.
        /// </summary>
        private string UserLogin { get; set; }

        /// <summary>
        /// Pick list inserts collected by GetFieldScript; CreateMigrateScript puts them at
        /// {PickListScript}, so it must be set before the final replacement.
        /// </summary>
        private string ContainerScriptPicklist { get; set; }

        /// <summary>
        /// Maps a source queue id to the T-SQL variable that holds the copied queue's id; processes
        /// and access group rows look up their queue here.
        /// </summary>
        private Dictionary<int, string> QueueVariables { get; set; }

        /// <summary>
        /// Maps a source situation id to its variable; filled by GetSituationScript and read by
        /// GetProcessScript.
        /// </summary>
        private Dictionary<int, string> SituationVariables { get; set; }

        /// <summary>
        /// Maps a source pendency id to its variable; filled by GetPendencyScript and read by
        /// GetProcessScript.
        /// </summary>
        private Dictionary<int, string> PendencyVariables { get; set; }

        /// <summary>
        /// Maps a source document group id to its variable; filled by GetDocGroupAndDocTypeScript.
        /// </summary>
        private Dictionary<int, string> DocGroupVariables { get; set; }

        /// <summary>
        /// Maps a source document type id to its variable; processes and access group document type
        /// rows use it.
        /// </summary>
        private Dictionary<int, string> DocTypeVariables { get; set; }

        #endregion

        #region | ApplicationScriptHelper Implementation |
        /// <summary>
        /// Stores the copy parameters and starts new empty variable dictionaries. It must run
        /// before each CreateApplicationMigrateScript call, because the sections use
        /// Dictionary.Add, which throws when an id is added a second time.
        /// </summary>
        public void Load(string sourceApplicationCode, string newApplicationCode, int companyId,
            int ownerId, int accessGroupId, int userId, string userLogin, string applicationContentPath)
        {

            SourceAppCode = sourceApplicationCode;
            NewAppCode = newApplicationCode;
            CompanyId = companyId;
            OwnerId = ownerId;
            AccessGroupId = accessGroupId;
            UserId = userId;
            UserLogin = userLogin;
            QueueVariables = new Dictionary<int, string>();
            SituationVariables = new Dictionary<int, string>();
            PendencyVariables = new Dictionary<int, string>();
            DocGroupVariables = new Dictionary<int, string>();
            DocTypeVariables = new Dictionary<int, string>();
            ApplicationContentPath = applicationContentPath;
            // No separator is inserted: a content path of "C:/content/" gives
            // "C:/content/Templates/SqlServer/ApplicationMigrate".
            SqlTemplatesPath = applicationContentPath + "Templates/SqlServer/ApplicationMigrate";
        }
        /// <summary>
        /// Returns null when the source code matches no application; otherwise returns the migrate
        /// script plus the structure script text. It writes both copies to disk and, when
        /// executeScript is true, runs the migrate script and then the structure script.
        /// </summary>
        public string CreateApplicationMigrateScript(bool executeScript)
        {
            // Load Application
            var copyApplication = new ApplicationEntity();
            // Looks up the source application by code for the current user; a null result or an id
            // of 0 both mean it was not found.
            copyApplication = _applicationBiz.Get(copyApplication, SourceAppCode, UserId, null);
            if (copyApplication == null || copyApplication.Id == 0)
            {
                return null;
            }
            // Must be set before CreateMigrateScript, because every section query and lookup
            // filters on SourceAppId.
            SourceAppId = copyApplication.Id;

            // Create copy
            var copyScript = CreateMigrateScript();
            // Read structure
            var structureScript = CreateStructureScript();
            // structureScript is a full file path. When that path is rooted, Path.Combine inside
            // ReadFileTemplate returns it unchanged, so the generated structure file is read back
            // instead of a template.
            var structureCopyScript = ReadFileTemplate(structureScript);

            // Script Location
            var location = ApplicationContentPath + "Application/" + NewAppCode + "/ScriptDB/Copy/";
            var scriptCopy = copyScript + structureCopyScript;

            // The file name holds the new code and the current date and time to the minute
            // (yyyyMMdd_HHmm), so two runs in the same minute produce the same name.
            var onlyCopyName = $@"{location.TrimEnd('/')}/{NewAppCode}_{DateTime.Now:yyyyMMdd}_{DateTime.Now:HHmm}_SQL_only_migrate_script.sql";
            // Creates the folder tree on first use; Directory.CreateDirectory also makes any
            // missing parent folders.
            if (!Directory.Exists(location))
            {
                Directory.CreateDirectory(location);
            }
            // A file left by an earlier run in the same minute is deleted first, so the new text
            // replaces it instead of mixing with it.
            if (File.Exists(onlyCopyName))
            {
                File.Delete(onlyCopyName);
            }
            // The using block closes the writer even if Write throws.
            using (var copyFile = new StreamWriter(onlyCopyName))
            {
                copyFile.Write(scriptCopy);
                copyFile.Dispose();
                copyFile.Close();
            }

            // Only structure copy - if needs to execute it 
            // Execute Create Migrate
            if (executeScript)
            {
                this.ExecuteScript(copyScript);
            }

            // Execute Create Structure
            if (executeScript)
            {
                _applicationBiz.ExecuteScript(structureScript);
            }

            // full structure copy
            string fullCopyName = $@"{location.TrimEnd('/')}/{NewAppCode}_{DateTime.Now:yyyyMMdd}_{DateTime.Now:HHmm}_SQL_full_migrate_script.sql";
            if (File.Exists(fullCopyName))
            {
                File.Delete(fullCopyName);
            }
            using (var copyFile = new StreamWriter(fullCopyName))
            {
                // The same combined text is written under the full-migrate name.
                copyFile.Write(scriptCopy);
                copyFile.Dispose();
                copyFile.Close();
            }

            return scriptCopy;
        }

        #endregion

        #region | Create Template Methods |

        #region | Copy Script |

        /// <summary>
        /// Reads the main template, fills its header tokens, then builds each section and puts it
        /// in place of its token. The order of the section calls matters: GetFieldScript sets
        /// ContainerScriptPicklist; the document type, queue, situation and pendency sections fill
        /// the dictionaries that GetProcessScript and GetAccessGroupScript read.
        /// </summary>
        private string CreateMigrateScript()
        {
            // Read mainScript Template
            const string copyTemplate = @"ApplicationMigrateTemplate.sql";
            // The main template holds one placeholder per section, replaced in the return
            // statement below.
            var scriptCopy = ReadFileTemplate(copyTemplate);

            // get header script
            scriptCopy = GetHeaderScript(scriptCopy);
            // Get application script
            var resultApplicationScript = GetApplicationScript();

            // Get field script
            var resultFieldScript = GetFieldScript();

            // Get Storage Script
            var resultStorageScript = GetStorageScript();

            //Get Group Document and Document Type Script
            var resultDocGroupDoctTypeScript = this.GetDocGroupAndDocTypeScript();

            //Get Queue Script
            var resultQueueScript = this.GetQueueScript();

            //Get Situation Script
            var resultSituationScript = this.GetSituationScript();

            //Get Pendency Script
            var resultPendencyScript = this.GetPendencyScript();

            //Get Process Script
            var resultProcessScript = this.GetProcessScript();

            //Get Access Group Script
            var resultAccessGroupScript = this.GetAccessGroupScript();

            // String.Replace changes every occurrence of each token, and a token missing from the
            // template is simply left out. ContainerScriptPicklist is only assigned by
            // GetFieldScript, which must already have run.
            return scriptCopy.Replace("{ApplicationScript}", resultApplicationScript)
                             .Replace("{PickListScript}", ContainerScriptPicklist)
                             .Replace("{FieldScript}", resultFieldScript)
                             .Replace("{StorageScript}", resultStorageScript)
                             .Replace("{DocumentGroupDocumentTypeScript}", resultDocGroupDoctTypeScript)
                             .Replace("{QueueScript}", resultQueueScript)
                             .Replace("{SituationScript}", resultSituationScript)
                             .Replace("{PendencyScript}", resultPendencyScript)
                             .Replace("{ProcessScript}", resultProcessScript)
                             .Replace("{AccessGroupScript}", resultAccessGroupScript);
        }

        #endregion

        #region | Structure Script |

        /// <summary>
        /// Produces the structure script with the index script helper, using the field collection
        /// and flags gathered during the migrate sections, and returns that script's full path.
        /// </summary>
        private string CreateStructureScript()
        {
            // Written to the ScriptDB folder of the new application; the copy files go to its Copy
            // subfolder.
            var location = ApplicationContentPath + "Application/" + NewAppCode + "/ScriptDB/";

            // Init is called with the content root before CreateIndexScript so the helper knows
            // where to work.
            _indexScriptHelpers.Init(ApplicationContentPath);
            _indexScriptHelpers.CreateIndexScript(NewAppCode, location, SourceField, true, SourceAppVersion, SourceFullText,
                                                  (ApplicationType)SourceAppType, false);

            // ScriptFileName is read after CreateIndexScript, which is when the helper has
            // produced the file.
            return location + _indexScriptHelpers.ScriptFileName;
        }

        #endregion

        #endregion

        #region | Main Script|

        /// <summary>
        /// Puts a SQL block comment with both codes and the creation time in front of the template,
        /// then replaces the header tokens. Codes go through EscapeSqlText because they sit inside
        /// quoted literals; ids are numbers and are inserted as they are.
        /// </summary>
        private string GetHeaderScript(string scriptCopy)
        {
            // Add comment header
            scriptCopy = String.Format(@"
/*--Dana: Script copy application 
-- Application Code: {0} 
-- New Application Code: {1} 
-- Creation Date: {2} 
--*/
", SourceAppCode, NewAppCode, DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")) + scriptCopy;

            // Replace variables values
            return scriptCopy.Replace("{copyAppId}", SourceAppId.ToString())
                             .Replace("{copyAppCode}", EscapeSqlText(SourceAppCode))
                             .Replace("{newAppCode}", EscapeSqlText(NewAppCode))
                             .Replace("{companyId}", CompanyId.ToString())
                             .Replace("{ownerId}", OwnerId.ToString());
        }

        #endregion

        #region | Application |

        /// <summary>
        /// Loads the source application's details, records its type, version-control and full-text
        /// flags for the structure script, and fills the application insert template, writing
        /// booleans as 1 or 0.
        /// </summary>
        private string GetApplicationScript()
        {
            var copyApplication = new ApplicationDetailsEntity();
            // Looked up by numeric id rather than code, using the id found in
            // CreateApplicationMigrateScript.
            copyApplication = _applicationBiz.Get(copyApplication, SourceAppId, UserId, null);

            const string appTemplate = "00-Insert_Application.sql";
            var appScript = ReadFileTemplate(appTemplate);

            // Side effect: these three properties are only set here, so CreateStructureScript must
            // run after this method.
            SourceAppType = copyApplication.ApplicationTypeId;
            SourceAppVersion = copyApplication.VersionControl;
            SourceFullText = copyApplication.Fulltext;

            return appScript.Replace("{APP_ACTIVE}",
                                     copyApplication.Active ? "1" : "0")
                            .Replace("{APP_NAME}",
                                     EscapeSqlText(copyApplication.Name))
                            .Replace("{APP_ALIAS}",
                                     EscapeSqlText(copyApplication.Alias))
                            .Replace("{APP_DESCRIPTION}",
                                     EscapeSqlText(copyApplication.Description))
                            .Replace("{APP_VERSIONCONTROL}",
                                     copyApplication.VersionControl ? "1" : "0")
                            .Replace("{APPTYPE_ID}",
                                     copyApplication.ApplicationTypeId.ToString())
                            .Replace("{APP_FULLTEXT}",
                                     copyApplication.Fulltext ? "1" : "0");
        }

        #endregion

        #region | Storage |

        /// <summary>
        /// Copies the source application's last storage. The source code is replaced by the new
        /// code in its name and parent path, for example a name "STOR_APP1" becomes "STOR_APP2"
        /// when copying APP1 to APP2; the replace is case-sensitive and affects every occurrence.
        /// The alias and the other values are copied unchanged.
        /// </summary>
        private string GetStorageScript()
        {
            // get last copy application storage
            var storage = new StorageDetailsEntity();
            storage = _storageBiz.GetLastStorageByApplication(storage, SourceAppId);
            if (storage != null)
            {
                string storagName = storage.Name.Replace(SourceAppCode, NewAppCode);
                string storagePath = storage.ParentPath.Replace(SourceAppCode, NewAppCode);

                return GetStorageTemplate(storagName,
                                          storage.Alias,
                                          storagePath,
                                          storage.ChildPath,
                                          storage.ChildLevel.ToString(),
                                          storage.FolderLimit.ToString(),
                                          storage.GroupDate ? "1" : "0",
                                          storage.MirrorPath,
                                          storage.Description);
            }

            // Used when no last storage is returned.
            return CreateDefaultStorage();
        }

        /// <summary>
        /// Builds a storage for the new application when none was found directly. It takes the name
        /// and path of the highest-id application storage, or, if there is none, uses the
        /// configured default path plus the new code. It always uses a fixed child path, level,
        /// folder limit and group date.
        /// </summary>
        private string CreateDefaultStorage()
        {
            var storageName = string.Empty;
            var storagePath = string.Empty;
            var storageAlias = string.Empty;

            // Get another storage in application
            var storages = new StorageCollection();
            storages = _storageBiz.GetByApplication(storages, SourceAppId, StorageType.Application);
            if (storages != null && storages.Count > 0)
            {
                // Select last inserted storage
                var source = storages.Where(x => x.Id == storages.Max(y => y.Id)).SingleOrDefault();
                // The alias is always rebuilt from the new code, e.g. STOR_APP2, instead of
                // copying the source alias.
                storageAlias = $"STOR_{NewAppCode}";
                storagePath = source.ParentPath.Replace(SourceAppCode, NewAppCode);
                storageName = source.Name.Replace(SourceAppCode, NewAppCode);
            }
            else
            {
                // Backslashes are doubled, so "D:\Storage" becomes "D:\\Storage" before it goes
                // into the script.
                string ecmStoragePath = _parameterHelper.StorageDefaultPath.ToString().Replace(@"\", @"\\");

                storageName = NewAppCode;
                // Path.Combine adds a separator only if ecmStoragePath does not already end with
                // one.
                storagePath = Path.Combine(ecmStoragePath, NewAppCode);
                storageAlias = $"STOR_{NewAppCode}";
            }

            // Fixed layout: five nested "0001" child folders, child level 5, folder limit 500,
            // grouping by date on, and empty mirror path and description.
            return GetStorageTemplate(storageName,
                                      storageAlias,
                                      storagePath,
                                      "0001\\0001\\0001\\0001\\0001",
                                      "5",
                                      "500",
                                      "1",
                                      string.Empty,
                                      string.Empty);
        }

        /// <summary>
        /// Fills the storage insert template. Text values have their quotes doubled; level, limit
        /// and group date are put in as they are, so callers must pass numeric text.
        /// </summary>
        private string GetStorageTemplate(string storName, string storAlias, string storPath, string storChildPath,
            string storChildLevel, string storFolderLimit, string storGroupDate, string storMirrorPath,
            string storDescription)
        {
            const string storageTemplate = "06-Insert_Storage.sql";
            var storScript = ReadFileTemplate(storageTemplate);

            return storScript.Replace("{STR_NAME}", EscapeSqlText(storName))
                .Replace("{STR_ALIAS}", EscapeSqlText(storAlias))
                .Replace("{STR_PARENTPATH}", EscapeSqlText(storPath))
                .Replace("{STR_CHILDPATH}", EscapeSqlText(storChildPath))
                .Replace("{STR_CHILDLEVELS}", storChildLevel)
                .Replace("{STR_FOLDERLIMIT}", storFolderLimit)
                .Replace("{STR_GROUPDATE}", storGroupDate)
                .Replace("{STR_MIRRORPATH}", EscapeSqlText(storMirrorPath))
                .Replace("{STR_DESCRIPTION}", EscapeSqlText(storDescription));
        }

        #endregion

        #region | Field |

        /// <summary>
        /// Reads the source application's fields joined with their pick lists and builds one field
        /// insert per row. When a field has a pick list, the pick list script goes into a separate
        /// buffer under a numbered variable. Each field is also added to SourceField as a check;
        /// every failing field adds a message and, if any failed, one exception with all messages
        /// is thrown. On success ContainerScriptPicklist is set and the field inserts are returned.
        /// </summary>
        private string GetFieldScript()
        {
            // SourceAppId is an int, so putting it directly into the query text yields a plain
            // number.
            DataTable dtField = ExecuteCommand($@"SELECT FLD_ID, FLD_NAME, FLD_ALIAS, FLD_DESCRIPTION, FLD_DATATYPE, 
                                                    FLD_LENGTH, FLD_PRECISION, FLD_SERIALIZEFILE, FLD_SCALE, FLD_ZOOMACTIVATED, FLD_POSITION_BOTTOM, FLD_POSITION_TOP, FLD_POSITION_LEFT, FLD_POSITION_RIGHT, FLD_ORDER, PICKLIST_ID, FLD_MASK, FLD_SAVEMASK, FLD_WIDTH, FLD_OPERATOR, FLD_IGNORESYMBOLS, PICK_IDFIELD, PICK_DISPFIELD, PICK_SELECTSTRING, PICK_SELECTTYPE FROM FIELD LEFT JOIN PICKLIST ON FIELD.PICKLIST_ID = [PICKLIST].[PICK_ID] 
                                                    WHERE APP_ID = {SourceAppId}");

            // A new collection is made on every call, so fields from an earlier run do not carry
            // over.
            SourceField = new IndexFieldCollection(_connectionHelper);

            const string fieldTemplate = "01-Insert_Field.sql";
            var fieldScript = ReadFileTemplate(fieldTemplate);
            var scriptBuild = new StringBuilder();
            var scriptKeys = new StringBuilder();
            var scriptValidationBuild = new StringBuilder();
            var countPickIdVariable = 0;
            string pickIdVariable = string.Empty;
            // ExecuteCommand returns null when there are no rows; an empty DataTable stands in so
            // the loop simply does not run.
            foreach (DataRow item in (dtField ?? new DataTable()).Rows)
            {
                // A missing, DBNull or non-positive PICKLIST_ID means the field has no pick list
                // and its insert gets NULL.
                if (item["PICKLIST_ID"] != null && ExtendsHelper.ToInt(item["PICKLIST_ID"].ToString()) > 0)
                {
                    countPickIdVariable++;
                    // The counter follows a literal 0: the third pick list gives @pick_id_03 and
                    // the twelfth gives @pick_id_012. Each field with a pick list gets its own
                    // copy and variable, even when several fields share the same pick list id.
                    pickIdVariable = $@"@pick_id_0{countPickIdVariable}";
                    scriptKeys.Append(GetPicklistScript(Convert.ToInt32(item["PICKLIST_ID"].ToString(), CultureInfo.CurrentCulture),
                                                        pickIdVariable, countPickIdVariable));
                }
                else
                {
                    pickIdVariable = null;
                }

                // GetRowValue returns null for DBNull, and String.Replace with a null value
                // removes the token, so a NULL column leaves its placeholder empty.
                scriptBuild.Append(fieldScript.Replace("{PICKLIST_ID}", string.IsNullOrEmpty(pickIdVariable) ? "NULL" : pickIdVariable)
                                              .Replace("{FLD_NAME}", EscapeSqlText(GetRowValue(item["FLD_NAME"])))
                                              .Replace("{FLD_ALIAS}", EscapeSqlText(GetRowValue(item["FLD_ALIAS"])))
                                              .Replace("{FLD_DESCRIPTION}", EscapeSqlText(GetRowValue(item["FLD_DESCRIPTION"])))
                                              .Replace("{FLD_DATATYPE}", GetRowValue(item["FLD_DATATYPE"]))
                                              .Replace("{FLD_ORDER}", GetRowValue(item["FLD_ORDER"]))
                                              .Replace("{FLD_LENGTH}", GetRowValue(item["FLD_LENGTH"]))
                                              .Replace("{FLD_ZOOMACTIVATED}", GetRowValue(item["FLD_ZOOMACTIVATED"], 1))
                                              .Replace("{FLD_POSITION_LEFT}", GetRowValue(item["FLD_POSITION_LEFT"]))
                                              .Replace("{FLD_POSITION_RIGHT}", GetRowValue(item["FLD_POSITION_RIGHT"]))
                                              .Replace("{FLD_POSITION_TOP}", GetRowValue(item["FLD_POSITION_TOP"]))
                                              .Replace("{FLD_POSITION_BOTTOM}", GetRowValue(item["FLD_POSITION_BOTTOM"]))
                                              .Replace("{FLD_SERIALIZEFILE}", GetRowValue(item["FLD_SERIALIZEFILE"]))
                                              .Replace("{FLD_PRECISION}", GetRowValue(item["FLD_PRECISION"]))
                                              .Replace("{FLD_SCALE}", GetRowValue(item["FLD_SCALE"]))
                                              .Replace("{FLD_MASK}", EscapeSqlText(GetRowValue(item["FLD_MASK"])))
                                              .Replace("{FLD_SAVEMASK}", GetRowValue(item["FLD_SAVEMASK"], 1))
                                              .Replace("{FLD_WIDTH}", GetRowValue(item["FLD_WIDTH"]))
                                              .Replace("{FLD_OPERATOR}", GetRowValue(item["FLD_OPERATOR"]))
                                              .Replace("{FLD_IGNORESYMBOLS}", GetRowValue(item["FLD_IGNORESYMBOLS"], 1)));

                var selectString = GetRowValue(item["PICK_SELECTSTRING"]);

                // Limpo o Script de quaq fonte - desta forma valido na copia se o comando é valido
                try
                {
                    // When PICK_SELECTTYPE reads as true, the id field, display field and select
                    // string are passed as null instead of the row values.
                    SourceField.Add(GetRowValue(item["FLD_NAME"]),
                                    GetRowValue(item["FLD_ALIAS"]),
                                    ExtendsHelper.ToInt(GetRowValue(item["FLD_DATATYPE"])),
                                    ExtendsHelper.ToInt(GetRowValue(item["FLD_LENGTH"])),
                                    ExtendsHelper.ToInt(GetRowValue(item["FLD_PRECISION"])),
                                    ExtendsHelper.ToInt(GetRowValue(item["FLD_SCALE"])),
                                    (ComparisonOperatorTypes)ExtendsHelper.ToInt(GetRowValue(item["FLD_OPERATOR"])),
                                    true,
                                    string.IsNullOrEmpty(pickIdVariable) ? false : true,
                                    !string.IsNullOrEmpty(GetRowValue(item["FLD_IGNORESYMBOLS"])) && item["FLD_IGNORESYMBOLS"].ToString().ToBoolean(),
                                    (item["PICK_SELECTTYPE"].ToString().ToBoolean()) ? null : GetRowValue(item["PICK_IDFIELD"]),
                                    (item["PICK_SELECTTYPE"].ToString().ToBoolean()) ? null : GetRowValue(item["PICK_DISPFIELD"]),
                                    (item["PICK_SELECTTYPE"].ToString().ToBoolean()) ? null : selectString,
                                    _indexDataAccess);
                }
                catch
                {
                    // The message names the field and the source application code; messages are
                    // collected so all invalid fields show up in one error.
                    scriptValidationBuild.Append("O campo '" + item["FLD_NAME"]?.ToString() + "' da aplicação " + SourceAppCode + " é inválido. Verifique a configuração da aplicação.\r\n");
                }
            }

            // Throwing here stops CreateApplicationMigrateScript before any file is written or any
            // script is executed.
            if (scriptValidationBuild.Length == 0)
            {
                ContainerScriptPicklist = scriptKeys.ToString();
                return scriptBuild.ToString();
            }
            else
            {
                throw new Exception(scriptValidationBuild.ToString());
            }
        }

        /// <summary>
        /// Produces the insert for one pick list under the given variable, then one insert per auto
        /// filter, then each advanced query with its fields. The queries get their own variables
        /// built from the pick list counter and the query counter.
        /// </summary>
        private string GetPicklistScript(int picklistId, string pickIdVariable, int countPickId)
        {
            var scriptBuild = new StringBuilder();
            // Reads the pick list row directly from the PICKLIST table by id.
            DataRow rowPicklist = this.GetPickList(picklistId);

            const string picklistTemplate = "02-Insert_Picklist.sql";
            var picklistScript = ReadFileTemplate(picklistTemplate);
            var pickSelect = GetRowValue(rowPicklist["PICK_SELECTSTRING"]);

            scriptBuild.Append(picklistScript.Replace("{pickIdVariable}", pickIdVariable)
                                             .Replace("{PICK_NAME}", EscapeSqlText(GetRowValue(rowPicklist["PICK_NAME"])))
                                             .Replace("{PICK_ALIAS}", EscapeSqlText(GetRowValue(rowPicklist["PICK_ALIAS"])))
                                             .Replace("{PICK_DETAILS}", EscapeSqlText(GetRowValue(rowPicklist["PICK_DETAILS"])))
                                             .Replace("{PICK_CONNECTIONSTRING}", EscapeSqlText(GetRowValue(rowPicklist["PICK_CONNECTIONSTRING"])))
                                             .Replace("{PICK_DATABASETYPE}", GetRowValue(rowPicklist["PICK_DATABASETYPE"]))
                                             .Replace("{PICK_SELECTSTRING}", string.IsNullOrEmpty(pickSelect) ? pickSelect : pickSelect.Replace("'", "''"))
                                             .Replace("{PICK_CONVERGECONNECTION}", GetRowValue(rowPicklist["PICK_CONVERGECONNECTION"], 1))
                                             .Replace("{PICK_MULTISELECT}", GetRowValue(rowPicklist["PICK_MULTISELECT"], 1))
                                             .Replace("{PICK_SELECTTYPE}", GetRowValue(rowPicklist["PICK_SELECTTYPE"]))
                                             .Replace("{PICK_CONTROLTYPE}", GetRowValue(rowPicklist["PICK_CONTROLTYPE"]))
                                             .Replace("{PICK_IDFIELD}", EscapeSqlText(GetRowValue(rowPicklist["PICK_IDFIELD"])))
                                             .Replace("{PICK_DISPFIELD}", EscapeSqlText(GetRowValue(rowPicklist["PICK_DISPFIELD"])))
                                             .Replace("{PICK_USERNAME}", EscapeSqlText(GetRowValue(rowPicklist["PICK_USERNAME"])))
                                             .Replace("{PICK_PASSWORD}", EscapeSqlText(GetRowValue(rowPicklist["PICK_PASSWORD"])))
                                             .Replace("{PICK_PACKAGE}", EscapeSqlText(GetRowValue(rowPicklist["PICK_PACKAGE"])))
                                             .Replace("{COMP_ID}", GetRowValue(rowPicklist["COMP_ID"]) != null ? $@"'{CompanyId}'" : "NULL")
                                             .Replace("{PICK_ACTIVE}", rowPicklist["PICK_ACTIVE"].ToString().ToBoolean() ? "1" : "0")
            );

            // Insert PickListAutoFilter
            var pickAutoFilterCollection = new PickListAutoFilterCollection();
            // Auto filters are written with the pick list's variable so they attach to the newly
            // inserted pick list.
            pickAutoFilterCollection = _pickListAutoFilterBiz.Get(pickAutoFilterCollection, picklistId);

            const string pickAutoTemplate = "03-Insert_Picklist_Auto.sql";
            var pickAutoScript = ReadFileTemplate(pickAutoTemplate);

            foreach (var autofilter in pickAutoFilterCollection)
            {
                scriptBuild.Append(pickAutoScript.Replace("{pickIdVariable}", pickIdVariable)
                                                 .Replace("{PICKFLT_FIELDNAME}", EscapeSqlText(autofilter.FieldName))
                                                 .Replace("{PICKFLT_DATANAME}", EscapeSqlText(autofilter.DataName))
                                                 .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                );
            }

            // Insert PickListQuery
            var queryCollection = new PickListQueryCollection();
            // ResultType.IncludeChildren is requested for the queries; their fields are still
            // fetched separately below.
            queryCollection = _pickListQueryBiz.GetByPickList(queryCollection, picklistId, ResultType.IncludeChildren);

            const string pickQueryTemplate = "04-Insert_Picklist_AdvancedQuery.sql";
            var pickQueryScript = ReadFileTemplate(pickQueryTemplate);

            const string pickQueryFieldTemplate = "05-Insert_Picklist_AdvancedQuery_Fields.sql";
            var pickQueryFieldScript = ReadFileTemplate(pickQueryFieldTemplate);
            int countPickAdvId = 0;
            var pickAdvId = string.Empty;
            foreach (PickListQueryDetailsEntity query in queryCollection)
            {
                countPickAdvId++;
                // For the second query of the first pick list this gives @pick_adv_id_01_02; the
                // counter restarts for each pick list, while countPickId keeps the names distinct
                // across pick lists.
                pickAdvId = $@"@pick_adv_id_0{countPickId}_0{countPickAdvId}";
                scriptBuild.Append(pickQueryScript.Replace("{pickIdVariable}", pickIdVariable)
                                                  .Replace("{ADVQUERY_NAME}", EscapeSqlText(query.Name))
                                                  .Replace("{ADVQUERY_ALIAS}", EscapeSqlText(query.Alias))
                                                  .Replace("{ADVQUERY_DETAILS}", EscapeSqlText(query.Details))
                                                  .Replace("{pickIdAdvVariable}", pickAdvId)
                );

                // Query Fields
                var pickQueryFieldCollection = new PickListQueryFieldCollection();
                // Fields are loaded per query id and written against that query's variable.
                pickQueryFieldCollection = _pickListQueryFieldBiz.GetByPickListQuery(pickQueryFieldCollection, query.Id);
                foreach (var queryField in pickQueryFieldCollection)
                {
                    scriptBuild.Append(pickQueryFieldScript.Replace("{pickIdAdvVariable}", pickAdvId)
                                                           .Replace("{AQF_FIELD}", EscapeSqlText(queryField.Name))
                                                           .Replace("{AQF_OPERATOR}", EscapeSqlText(queryField.OperatorType))
                                                           .Replace("{AQF_CRITERIATYPE}", ((int)queryField.CriteriaType).ToString())
                                                           .Replace("{AQF_CRITERIA}", EscapeSqlText(queryField.Criteria))
                                                           .Replace("{AQF_SORTTYPE}", ((int)queryField.SortType).ToString())
                                                           .Replace("{AQF_UNION}", ((int)queryField.Union).ToString())
                                                           .Replace("{AQF_MASK}", EscapeSqlText(queryField.Mask))
                                                           .Replace("{AQF_REQUERID}", queryField.Required ? "1" : "0")
                                                           .Replace("{AQF_VISIBLE}", queryField.Visible ? "1" : "0")
                                                           .Replace("{AQF_ORDER}", queryField.Order.ToString())
                    );
                }
            }

            return scriptBuild.ToString();
        }

        #endregion

        #region | DocumentGroup and DocumentType |

        /// <summary>
        /// Writes each source document group, then the document types of that group. Each group and
        /// each type gets a numbered variable, and source ids are recorded in DocGroupVariables and
        /// DocTypeVariables for the process and access group sections.
        /// </summary>
        private string GetDocGroupAndDocTypeScript()
        {
            // Get Document Group
            var collectionDocGroup = new DocumentGroupCollection();
            var collectionDocType = new DocumentTypeCollection();

            // Groups are requested for the source application and current user with children
            // included; the other filters are left null.
            collectionDocGroup = _documentGroupBiz.Get(collectionDocGroup, null, null, null, null, null, null,
                                                       SourceAppId, UserId, ResultType.IncludeChildren, null, null, true, null, null);

            const string docGroupTemplate = "07-Insert_GroupDocument.sql";
            var docGroupScript = ReadFileTemplate(docGroupTemplate);

            const string docTypeTemplate = "08-Insert_TypeDocument.sql";
            var docTypeScript = ReadFileTemplate(docTypeTemplate);

            var scriptBuild = new StringBuilder();
            string docGroupVar = string.Empty;
            int countDocGroup = 0;
            int countDocType = 0;
            foreach (DocumentGroupDetailsEntity docGroup in collectionDocGroup)
            {
                // The type counter is not reset per group, so group 1 with two types and group 2
                // with one give @type_id_01, @type_id_02 and @type_id_03, all unique in the
                // script.
                countDocGroup++;
                docGroupVar = $@"@group_id_0{countDocGroup}";
                scriptBuild.Append(docGroupScript.Replace("{docGroupIdVariable}", docGroupVar)
                                                 .Replace("{GROUPDOC_NAME}", EscapeSqlText(docGroup.Name))
                                                 .Replace("{GROUPDOC_DESC}", EscapeSqlText(docGroup.Description))
                                                 .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                                 .Replace("{COMP_ID}", docGroup.CompId != null ? $@"'{CompanyId}'" : "NULL"));

                // Dictionary.Add throws if the same group id shows up twice in the collection.
                DocGroupVariables.Add(docGroup.Id, docGroupVar);

                // Get document type
                collectionDocType = _documentTypeBiz.Get(collectionDocType, docGroup.Id, SourceAppId, UserId, 
                                                         ResultType.IncludeChildren);
                foreach (DocumentTypeDetailsEntity docType in collectionDocType)
                {
                    countDocType++;
                    scriptBuild.Append(docTypeScript.Replace("{docTypeIdVariable}", $@"@type_id_0{countDocType}")
                                                    .Replace("{DOCTYPE_NAME}", EscapeSqlText(docType.Name))
                                                    .Replace("{DOCTYPE_DESC}", EscapeSqlText(docType.Description))
                                                    .Replace("{DOCTYPE_COMMAND}", EscapeSqlText(docType.Command))
                                                    .Replace("{DOCTYPE_TEMPORALITY_DAY}", $@"{docType.TemporalityDay}")
                                                    .Replace("{docGroupIdVariable}", docGroupVar)
                                                    .Replace("{COMP_ID}", docType.CompId != null ? $@"'{CompanyId}'" : "NULL")
                                                    .Replace("{COMP_ID_EXEC}", docType.CompId != null ? $@"''{CompanyId}''" : "NULL")
                                                    .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                                    .Replace("{docTypeIdTempTable}", $@"#type_id_0{countDocType}")
                    );

                    // Recorded so processes and access group rows can refer to the copied type.
                    DocTypeVariables.Add(docType.Id, $@"@type_id_0{countDocType}");
                }
            }

            return scriptBuild.ToString();
        }

        #endregion

        #region | Queue |

        /// <summary>
        /// Writes one insert per source queue with a numbered variable and records source id to
        /// variable in QueueVariables; the total row count returned by the query is not used.
        /// </summary>
        private string GetQueueScript()
        {
            // Get queue
            int? totalRow = 0;

            var collectionQueue = new QueueCollection();
            collectionQueue = _queueBiz.Get(collectionQueue, null, SourceAppId, out totalRow, null, true, UserId, null, null, ResultType.IncludeChildren);

            const string queueTemplate = "09-Insert_Queue.sql";
            var queueScript = ReadFileTemplate(queueTemplate);

            var scriptBuild = new StringBuilder();
            string queueVar = string.Empty;
            int countQueue = 0;
            foreach (QueueDetailsEntity queue in collectionQueue)
            {
                countQueue++;
                // First queue is @queue_id_01, the second @queue_id_02, and so on.
                queueVar = $@"@queue_id_0{countQueue}";
                scriptBuild.Append(queueScript.Replace("{queueIdVariable}", queueVar)
                                              .Replace("{IDXQUEUE_NAME}", EscapeSqlText(queue.Name))
                                              .Replace("{IDXQUEUE_ALIAS}", EscapeSqlText(queue.Alias))
                                              .Replace("{IDXQUEUE_DESC}", EscapeSqlText(queue.Description))
                                              .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                              .Replace("{COMP_ID}", queue.CompId != null ? $@"'{CompanyId}'" : "NULL"));

                // Processes and access group rows only point at queues recorded here; any other
                // queue id becomes NULL or is skipped.
                QueueVariables.Add(queue.Id, queueVar);
            }

            return scriptBuild.ToString();
        }

        #endregion

        #region | Situation |

        /// <summary>
        /// Same pattern as the queues for situations: one insert per situation, a numbered
        /// variable, and the mapping stored for GetProcessScript.
        /// </summary>
        private string GetSituationScript()
        {
            // Get situation
            int? totalRow = 0;

            var collectionSituation = new SituationDocumentCollection();
            collectionSituation = _situationDocumentBiz.Get(collectionSituation, null, SourceAppId, out totalRow, null, true, UserId, null, null, ResultType.IncludeChildren);
            const string situationTemplate = "10-Insert_Situation.sql";
            var situationScript = ReadFileTemplate(situationTemplate);

            var scriptBuild = new StringBuilder();
            string situationVar = string.Empty;
            int countSituation = 0;
            foreach (SituationDocumentDetailsEntity situation in collectionSituation)
            {
                countSituation++;
                situationVar = $@"@situation_id_0{countSituation}";
                scriptBuild.Append(situationScript.Replace("{situationIdVariable}", situationVar)
                                                  .Replace("{IDXSITDOC_NAME}", EscapeSqlText(situation.Name))
                                                  .Replace("{IDXSITDOC_ALIAS}", EscapeSqlText(situation.Alias))
                                                  .Replace("{IDXSITDOC_DESC}", EscapeSqlText(situation.Description))
                                                  .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                                  .Replace("{COMP_ID}", situation.CompId != null ? $@"'{CompanyId}'" : "NULL"));

                // GetSituatuionVariable reads this map when filling process references.
                SituationVariables.Add(situation.Id, situationVar);
            }

            return scriptBuild.ToString();
        }

        #endregion

        #region | Pendency |

        /// <summary>
        /// Same pattern for pendencies: one insert per pendency, a numbered variable, and the
        /// source id mapped for the process section.
        /// </summary>
        private string GetPendencyScript()
        {
            // Get Pendency
            int? totalRow = 0;

            var collectionPendency = new PendencyCollection();
            collectionPendency = _pendencyBiz.Get(collectionPendency, null, SourceAppId, out totalRow, null, true, UserId, null, null, ResultType.IncludeChildren);
            const string pendencyTemplate = "11-Insert_Pendency.sql";
            var pendencyScript = ReadFileTemplate(pendencyTemplate);

            var scriptBuild = new StringBuilder();
            string pendencyVar = string.Empty;
            int countPendency = 0;
            foreach (PendencyDetailsEntity pendency in collectionPendency)
            {
                countPendency++;
                pendencyVar = $@"@pendency_id_0{countPendency}";
                scriptBuild.Append(pendencyScript.Replace("{pendencyIdVariable}", pendencyVar)
                                                 .Replace("{PNDRSN_NAME}", EscapeSqlText(pendency.Name))
                                                 .Replace("{PNDRSN_ALIAS}", EscapeSqlText(pendency.Alias))
                                                 .Replace("{PNDRSN_DESC}", EscapeSqlText(pendency.Description))
                                                 .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                                 .Replace("{COMP_ID}", pendency.CompId != null ? $@"'{CompanyId}'" : "NULL"));

                // Read by GetPendencyVariable while building process inserts.
                PendencyVariables.Add(pendency.Id, pendencyVar);
            }

            return scriptBuild.ToString();
        }

        #endregion

        #region | Process |

        /// <summary>
        /// Writes each process of the source application and, for each process, its profile links.
        /// References to queues, situations, pendencies, document types and groups are turned into
        /// the variables recorded by the earlier sections. Profiles are written once each:
        /// profileVariables remembers which profile ids already have an insert and a variable.
        /// </summary>
        private string GetProcessScript()
        {
            // Get Process
            var collectionProcess = new ProcessCollection();
            var processProfileCollection = new ProcessProfileCollection();
            var profile = new ProfileEntity();
            const string processTemplate = "14-Insert_Process.sql";
            var processScript = ReadFileTemplate(processTemplate);

            const string profileTemplate = "15-Insert_Profile.sql";
            var profileScript = ReadFileTemplate(profileTemplate);

            const string processProfileTemplate = "16-Insert_Process_Profile.sql";
            var processProfileScript = ReadFileTemplate(processProfileTemplate);

            var scriptBuild = new StringBuilder();
            int countProcess = 0;
            int countProfile = 0;
            string processVariable = string.Empty;
            // Local to this call, so profile numbering starts again at @profile_id_01 for each
            // script.
            var profileVariables = new Dictionary<int, string>();

            // get process
            collectionProcess = _processBiz.GetByApplication(collectionProcess, SourceAppId, null, null, ResultType.IncludeChildren);
            foreach (ProcessDetailsEntity process in collectionProcess)
            {
                countProcess++;
                processVariable = $@"@process_id_0{countProcess}";

                // Setting, published file and hash code are already quoted or NULL here, so the
                // template uses those tokens without quotes of its own.
                scriptBuild.Append(processScript.Replace("{processIdVariable}", processVariable)
                                                .Replace("{SRVWS_ID}",
                                                         (process.ServerWinServiceId == null || process.ServerWinServiceId <= 0)
                                                             ? "NULL"
                                                             : process.ServerWinServiceId.ToString())
                                                .Replace("{PROC_NAME}", EscapeSqlText(process.Name))
                                                .Replace("{PROC_ALIAS}", EscapeSqlText(process.Alias))
                                                .Replace("{PROC_DESCRIPTION}", EscapeSqlText(process.Description))
                                                .Replace("{PROC_ORDER}", process.Order.ToString())
                                                .Replace("{PROC_ACTIVE}", process.Active ? "1" : "0")
                                                .Replace("{PROC_PRIORITY}", process.Priority.ToString())
                                                .Replace("{PROC_SETTING}", string.IsNullOrEmpty(process.Setting) ? "NULL" : $@"'{process.Setting.Replace("'", "''")}'")
                                                .Replace("{EVENT_ID}", process.EventId.ToString())
                                                .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                                .Replace("{PROC_PUBLISHEDFILE}",
                                                         string.IsNullOrEmpty(process.PublishedFile)
                                                             ? "NULL"
                                                             : $@"'{EscapeSqlText(process.PublishedFile)}'")
                                                .Replace("{PROC_HASHCODE}",
                                                         (process.HashCode == null || process.HashCode == 0)
                                                             ? "NULL"
                                                             : $@"'{process.HashCode}'")
                                                .Replace("{IDXQUEUE_ID}", GetQueueVariable(process.QueueId))
                                                .Replace("{IDXSITDOC_ID}", GetSituatuionVariable(process.SituationDocumentId))
                                                .Replace("{PNDRSN_ID}", GetPendencyVariable(process.PendencyId))
                                                .Replace("{DOCTYPE_ID}", GetDocTypeVariable(process.DocumentTypeId))
                                                .Replace("{GROUPDOC_ID}", GetDocGroupVariable(process.GroupDocId))
                                                .Replace("{OKIDXQUEUE_ID}", GetQueueVariable(process.NextQueueId))
                                                .Replace("{OKIDXSITDOC_ID}", GetSituatuionVariable(process.NextSituationDocumentId))
                                                .Replace("{OKPNDRSN_ID}", GetPendencyVariable(process.NextPendencyId))
                                                .Replace("{ERRIDXQUEUE_ID}", GetQueueVariable(process.ErrorQueueId))
                                                .Replace("{ERRIDXSITDOC_ID}", GetSituatuionVariable(process.ErrorSituationDocumentId))
                                                .Replace("{ERRPNDRSN_ID}", GetPendencyVariable(process.ErrorPendencyId))
                );

                // Get Process_Profile
                processProfileCollection = _processProfileBiz.Get(processProfileCollection, null, process.Id);

                foreach (var processProfile in processProfileCollection)
                {
                    // A profile shared by two processes gets one insert and one variable; both
                    // link inserts use that variable.
                    if (!profileVariables.ContainsKey(processProfile.ProfileId))
                    {
                        countProfile++;
                        profileVariables.Add(processProfile.ProfileId, $@"@profile_id_0{countProfile}");

                        // The profile object from the previous lookup is passed in and replaced by
                        // the result.
                        profile = _profileBiz.Get(profile, processProfile.ProfileId);

                        scriptBuild.Append(profileScript.Replace("{profileIdVariable}", profileVariables[processProfile.ProfileId])
                                                        .Replace("{PRF_NAME}", EscapeSqlText(profile.Name))
                                                        .Replace("{PRF_DESCRIPTION}", EscapeSqlText(profile.Description))
                                                        .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                                        .Replace("{PRF_DISABLED}", profile.Disabled ? "1" : "0")
                                                        .Replace("{COMP_ID}", profile.CompanyId == 0 ? "NULL" : CompanyId.ToString()));
                    }

                    // The link row is written for every process-profile pair, whether or not the
                    // profile insert was just added.
                    scriptBuild.Append(
                        processProfileScript.Replace("{processIdVariable}", processVariable)
                                            .Replace("{profileIdVariable}", profileVariables[processProfile.ProfileId])
                                            .Replace("{PROCPRF_SETTING}", string.IsNullOrEmpty(processProfile.Setting) ? "NULL" : $@"'{processProfile.Setting.Replace("'", "''")}'")
                                            .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                            .Replace("{PROCPRF_PUBLISHEDFILE}",
                                                    string.IsNullOrEmpty(processProfile.PublishedFile)
                                                        ? "NULL"
                                                        : $@"'{EscapeSqlText(processProfile.PublishedFile)}'")
                                            .Replace("{PROCPRF_HASHCODE}",
                                                     (processProfile.HashCode == null || processProfile.HashCode == 0)
                                                         ? "NULL"
                                                         : $@"'{processProfile.HashCode}'"));
                }
            }

            return scriptBuild.ToString();
        }

        #endregion

        #region | AccessGroup |

        private string GetAccessGroupScript()
        {
            // Get AccessGroup - imported previous
            const string accessGroupTemplate = "17-Insert_AccessGroup.sql";
            const string accessGroupPermissionTemplate = "18-Insert_AccessGroup_Permission.sql";
            const string accessGroupQueueTemplate = "19-Insert_AccessGroup_Queue.sql";
            const string accessGroupDocTypeemplate = "20-Insert_AccessGroup_DocumentType.sql";
            var accessGroupScript = ReadFileTemplate(accessGroupTemplate);

            var permissionGroupScript = ReadFileTemplate(accessGroupPermissionTemplate);

            var queueGroupScript = ReadFileTemplate(accessGroupQueueTemplate);

            var docTypeGroupScript = ReadFileTemplate(accessGroupDocTypeemplate);

            var scriptBuild = new StringBuilder();

            // get access group
            var filter = new Filter(false);
            // Filters the access group lookup by the id passed to Load.
            filter.Add("groupId", AccessGroupId.ToString());
            int? totalRow = 0;
            var collectionAccessGroup = new AccessGroupCollection();
            collectionAccessGroup = _accessGroupBiz.Get(collectionAccessGroup, null, null, null,
                                                        filter, out totalRow, null, null);
            if (collectionAccessGroup.Count <= 0)
            {
                return string.Empty;
            }

            // Exactly one access group is written, so one fixed variable name is enough.
            string accessGroupIdVariable = $@"@accessGRoupId_01";// Only one access group

            scriptBuild.Append(accessGroupScript.Replace("{accessGroupIdVariable}", accessGroupIdVariable)
                                                .Replace("{ACCGRP_NAME}", EscapeSqlText(collectionAccessGroup[0].Name))
                                                .Replace("{ACCGRP_DESCRIPTION}", EscapeSqlText(collectionAccessGroup[0].Description))
                                                .Replace("{USER_LOGIN}", EscapeSqlText(UserLogin))
                                                .Replace("{ACCGRP_DISABLED}", collectionAccessGroup[0].Disabled ? "1" : "0")
                                                .Replace("{COMP_ID}", collectionAccessGroup[0].CompanyId == null ? "NULL" : CompanyId.ToString()));

            // AccessGroupPermission
            var permissionCommand = $@"SELECT ACCGRP_ID, COMP_ID, OWNR_ID, APP_ID, PRM_ID FROM ACCGRP_PERMISSION WHERE ACCGRP_ID = {collectionAccessGroup[0].Id}";
            // Permissions are read straight from ACCGRP_PERMISSION for the source group id, which
            // is an int, so the interpolated query holds a plain number.
            DataTable dtGroupPermission = ExecuteCommand(permissionCommand);
            if (dtGroupPermission != null && dtGroupPermission.Rows.Count > 0)
            {
                foreach (DataRow item in dtGroupPermission.Rows)
                {
                    scriptBuild.Append(permissionGroupScript.Replace("{accessGroupIdVariable}", accessGroupIdVariable)
                                                            .Replace("{COMP_ID}", !string.IsNullOrEmpty(GetRowValue(item["COMP_ID"])) ? CompanyId.ToString() : "NULL")
                                                            .Replace("{OWNR_ID}", !string.IsNullOrEmpty(GetRowValue(item["OWNR_ID"])) ? OwnerId.ToString() : "NULL")
                                                            .Replace("{APP_ID}", string.IsNullOrEmpty(GetRowValue(item["APP_ID"])) ? "NULL" : "@newAppId")
                                                            .Replace("{PRM_ID}", ExtendsHelper.ToInt(item["PRM_ID"].ToString()) == 0 ? "NULL" : GetRowValue(item["PRM_ID"]))
                    );
                }
            }

            // AccessGroupQueue
            var queueCommand = $@"SELECT ACCGRP_ID, COMP_ID, OWNR_ID, APP_ID, IDXQUEUE_ID FROM ACCGRP_QUEUE WHERE ACCGRP_ID = {collectionAccessGroup[0].Id}";
            DataTable dtQueue = ExecuteCommand(queueCommand);
            if (dtQueue != null && dtQueue.Rows.Count > 0)
            {
                foreach (DataRow item in dtQueue.Rows)
                {
                    // A queue row is written only when its queue was copied or its id is 0; e.g.
                    // queue 15 of another application is not in QueueVariables, so its row is
                    // skipped.
                    if (QueueVariables.ContainsKey(ExtendsHelper.ToInt(item["IDXQUEUE_ID"].ToString())) ||
                        ExtendsHelper.ToInt(item["IDXQUEUE_ID"].ToString()) == 0)
                    {
                        scriptBuild.Append(queueGroupScript.Replace("{accessGroupIdVariable}", accessGroupIdVariable)
                                                                .Replace("{COMP_ID}", !string.IsNullOrEmpty(GetRowValue(item["COMP_ID"])) ? CompanyId.ToString() : "NULL")
                                                               .Replace("{OWNR_ID}", !string.IsNullOrEmpty(GetRowValue(item["OWNR_ID"])) ? OwnerId.ToString() : "NULL")
                                                               .Replace("{APP_ID}", string.IsNullOrEmpty(GetRowValue(item["APP_ID"])) ? "NULL" : "@newAppId")
                                                               .Replace("{IDXQUEUE_ID}", ExtendsHelper.ToInt(item["IDXQUEUE_ID"].ToString()) == 0 ? "NULL" : QueueVariables[ExtendsHelper.ToInt(item["IDXQUEUE_ID"].ToString())])
                        );
                    }
                }
            }

            // AccessGroupDocTypeQueue
            var docTypeCommand = $@"SELECT ACCGRP_ID, COMP_ID, OWNR_ID, APP_ID, DOCTYPE_ID FROM ACCGRP_DOCTYPE WHERE ACCGRP_ID = {collectionAccessGroup[0].Id}";
            DataTable dtDocType = ExecuteCommand(docTypeCommand);
            if (dtDocType != null && dtDocType.Rows.Count > 0)
            {
                foreach (DataRow item in dtDocType.Rows)
                {
                    // Same rule for document types: only types copied in this script, or id 0, are
                    // written.
                    if (DocTypeVariables.ContainsKey(ExtendsHelper.ToInt(item["DOCTYPE_ID"].ToString())) ||
                        ExtendsHelper.ToInt(item["DOCTYPE_ID"].ToString()) == 0)
                    {
                        scriptBuild.Append(docTypeGroupScript.Replace("{accessGroupIdVariable}", accessGroupIdVariable)
                                                                  .Replace("{COMP_ID}", !string.IsNullOrEmpty(GetRowValue(item["COMP_ID"])) ? CompanyId.ToString() : "NULL")
                                                                  .Replace("{OWNR_ID}", !string.IsNullOrEmpty(GetRowValue(item["OWNR_ID"])) ? OwnerId.ToString() : "NULL")
                                                                  .Replace("{APP_ID}", string.IsNullOrEmpty(GetRowValue(item["APP_ID"])) ? "NULL" : "@newAppId")
                                                                  .Replace("{DOCTYPE_ID}", ExtendsHelper.ToInt(item["DOCTYPE_ID"].ToString()) == 0 ? "NULL" : DocTypeVariables[ExtendsHelper.ToInt(item["DOCTYPE_ID"].ToString())])
                        );
                    }
                }
            }

            return scriptBuild.ToString();
        }

        #endregion

        #region | Other Methods |

        /// <summary>
        /// Loads one pick list row by id with string.Format; the id is an int, so the query holds a
        /// plain number. Returns null when no row matches.
        /// </summary>
        private DataRow GetPickList(int pickListId)
        {
            const string sqlCommand = @"SELECT [PICK_ID]
                                              ,[PICK_NAME]
                                              ,[PICK_ALIAS]
                                              ,[PICK_DETAILS]
                                              ,[PICK_IDFIELD]
                                              ,[PICK_DISPFIELD]
                                              ,[PICK_IDFIELD_DATAGROUP]
                                              ,[PICK_CONTROLTYPE]
                                              ,[PICK_CONNECTIONSTRING]
                                              ,[PICK_DATABASETYPE]
                                              ,[PICK_USERNAME]
                                              ,[PICK_PASSWORD]
                                              ,[PICK_SELECTTYPE]
                                              ,[PICK_SELECTSTRING]
                                              ,[PICK_MULTISELECT]
                                              ,[PICK_INSERTDATE]
                                              ,[PICK_UPDATEDATE]
                                              ,[PICK_CONVERGECONNECTION]
                                              ,[PICK_PACKAGE]
                                              ,[COMP_ID]
                                              ,[PICK_ACTIVE]
                                        FROM PICKLIST WHERE PICK_ID = {0}";

            DataTable dtPickList = ExecuteCommand(string.Format(sqlCommand, pickListId));
            // ExecuteCommand already returns null for an empty result, so the null check covers
            // both cases.
            return (dtPickList == null || dtPickList.Rows.Count <= 0) ? null : dtPickList.Rows[0];
        }

        /// <summary>
        /// Reads a template from SqlTemplatesPath as UTF-8 text. A missing file makes FileStream
        /// throw, which ends the whole script build.
        /// </summary>
        private string ReadFileTemplate(string fileName)
        {
            var fullFileName = Path.Combine(SqlTemplatesPath, fileName);
            var resultText = string.Empty;
            // FileShare.ReadWrite lets the template be read while another process has it open for
            // writing.
            using (var fileContent = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                resultText = new StreamReader(fileContent, Encoding.UTF8).ReadToEnd();
                fileContent.Flush();
                fileContent.Close();
            }

            return resultText;
        }

        /// <summary>
        /// Text value of a data cell, or null for a null reference or DBNull.
        /// </summary>
        private string GetRowValue(object row)
        {
            return GetRowValue(row, 0);
        }

        /// <summary>
        /// With returnType 1 the value is passed through ToBoolean and written as "1" or "0"; any
        /// other returnType gives the plain ToString text. Null and DBNull give null in both modes.
        /// </summary>
        private string GetRowValue(object row, int returnType)
        {
            if (row == null || row == DBNull.Value) return null;
            return returnType != 1 ? row.ToString() : (row.ToString().ToBoolean() ? "1" : "0");
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal: it's becomes
        /// it''s. Null and empty are returned as they are, and a null result later removes the
        /// placeholder it replaces.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return string.IsNullOrEmpty(value) ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs a query on a connection from the connection helper, always closing it in finally.
        /// Errors are rethrown as a plain Exception whose message holds the full text of the
        /// original exception. An empty result comes back as null, so callers must check for null
        /// before reading rows.
        /// </summary>
        private DataTable ExecuteCommand(string command)
        {
            DataTable dt = null;
            var conn = _connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                dt = conn.Execute(dt, command);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            finally
            {
                conn.Close();
            }

            // Both "no table" and "zero rows" give null.
            return (dt == null || dt.Rows.Count <= 0) ? null : dt;
        }

        /// <summary>
        /// Executes the whole generated migrate script as one command on a connection from the
        /// connection helper, closing it whether it succeeds or fails; errors are rethrown as a
        /// plain Exception with the original text.
        /// </summary>
        public void ExecuteScript(string script)
        {
            int result = 0;
            var conn = _connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.Execute(result, script);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the SQL literal NULL for id 0 or for a queue not copied by GetQueueScript;
        /// otherwise the queue's variable name.
        /// </summary>
        private string GetQueueVariable(int key)
        {
            if (!QueueVariables.ContainsKey(key) || key == 0) return "NULL";
            return QueueVariables[key];
        }

        /// <summary>
        /// Situation lookup for process inserts; unknown or 0 ids give NULL.
        /// </summary>
        private string GetSituatuionVariable(int key)
        {
            if (!SituationVariables.ContainsKey(key) || key == 0) return "NULL";
            return SituationVariables[key];
        }

        /// <summary>
        /// Pendency lookup for process inserts; unknown or 0 ids give NULL.
        /// </summary>
        private string GetPendencyVariable(int key)
        {
            if (!PendencyVariables.ContainsKey(key) || key == 0) return "NULL";
            return PendencyVariables[key];
        }

        /// <summary>
        /// Document group lookup for process inserts; unknown or 0 ids give NULL.
        /// </summary>
        private string GetDocGroupVariable(int key)
        {
            if (!DocGroupVariables.ContainsKey(key) || key == 0) return "NULL";
            return DocGroupVariables[key];
        }

        /// <summary>
        /// Document type lookup for process inserts; unknown or 0 ids give NULL.
        /// </summary>
        private string GetDocTypeVariable(int key)
        {
            if (!DocTypeVariables.ContainsKey(key) || key == 0) return "NULL";
            return DocTypeVariables[key];
        }

        #endregion

    }
}
