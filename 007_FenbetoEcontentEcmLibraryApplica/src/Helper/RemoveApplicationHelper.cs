/*
 * Deletes an application and the data tied to it, first its storage folders on disk and then its
 * database objects and rows, and records the deletion in the user log. Remove looks up the
 * application, optionally deletes storage directories, then builds one SQL script from three parts
 * before sending it through the application data access layer in a single ExecuteScript call. Two
 * of those parts are themselves generated by querying the database through ExecuteCommand, which
 * uses the connection supplied by the base class. The order matters because the script deletes the
 * APP and STORAGE rows that those earlier lookups read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Application.Helper
{
    /// <summary>
    /// Implementa métodos para execução de comandos auxiliares
    /// </summary>
    public class RemoveApplicationHelper : BaseDataAccess, IRemoveApplicationHelper
    {
        /// <summary>
        /// Used by Remove to resolve the application code into an entity whose Id keys every
        /// reference deletion.
        /// </summary>
        private readonly IApplicationBiz _applicationBiz;

        private readonly IApplicationDataAccess _applicationDataAccess;

        private readonly IStorageBiz _storageBiz;

        private readonly IUserBiz _userBiz;

        private readonly IUserLogBiz _userLogBiz;


        /// <summary>
        /// The connection helper goes to the base class, which exposes it as ConnectionHelper for
        /// ExecuteCommand; the other services are kept for Remove and RemoveStorage.
        /// </summary>
        public RemoveApplicationHelper(IConnectionHelper connectionHelper, IApplicationBiz applicationBiz, IApplicationDataAccess applicationDataAccess, IStorageBiz storageBiz, IUserBiz userBiz, IUserLogBiz userLogBiz)
            : base(connectionHelper)
        {
            _applicationBiz = applicationBiz;
            _applicationDataAccess = applicationDataAccess;
            _storageBiz = storageBiz;
            _userBiz = userBiz;
            _userLogBiz = userLogBiz;
        }

        /// <summary>
        /// Remove uma determinada aplicacao junto com todas as suas tabelas, views, procedures e functions.
        /// </summary>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="accessGroupId">The access group id.</param>
        /// <param name="companyId">The company id.</param>
        /// <param name="userId"></param>
        /// <param name="logInfo"></param>
        /// <returns></returns>
        public bool Remove(string applicationCode, int? accessGroupId, int? companyId, int userId, CommonLogInformation logInfo)
        {
            var application = new ApplicationEntity();
            // The lookup runs before anything is removed, because every later step needs the
            // numeric Id and the script built below deletes the APP row itself.
            application = _applicationBiz.Get<ApplicationEntity>(application, applicationCode, userId, null);
            // An unknown code, or an entity returned with the default Id of 0, stops the process
            // with false before any folder or row is touched.
            if (application == null || application.Id == 0)
            {
                return false;
            }

            // Storage is read through the storage service while the STORAGE rows still exist, so
            // this must come before ExecuteScript, which deletes them. Folders removed here stay
            // removed even if the script later fails.
            RemoveStorage(application.Id, _storageBiz);

            // The three fragments are concatenated in order: drop procedures, delete rows, then
            // drop the view and tables. Rows are deleted before their tables are dropped.
            var script = new StringBuilder();

            //Remove Procedures
            script.Append(RemoveProcedures(applicationCode));

            //Remove Referencias
            script.Append(RemoveReferences(application.Id, applicationCode, accessGroupId, companyId));

            //Remove Estrutura
            script.Append(RemoveEstructure(applicationCode));

            //Executa os comando
            _applicationDataAccess.ExecuteScript(script.ToString());

            //Loga acão de exclusão da aplicação
            UserEntity user = null;
            // The user who requested the removal is loaded only to supply the Id and LogOn written
            // to the log entry.
            user = _userBiz.Get(user, userId, null, null);

            // For an application with Id 7 and code ABC this produces xmlLog containing a
            // deletedAppInfo element with Id 7, Code ABC and the Name and Alias of the entity
            // loaded earlier.
            var xml = new XElement("xmlLog");

            var deletedAppElement = new XElement("deletedAppInfo");
            deletedAppElement.Add(new XElement("Id", application.Id));
            deletedAppElement.Add(new XElement("Code", application.Code));
            deletedAppElement.Add(new XElement("Name", application.Name));
            deletedAppElement.Add(new XElement("Alias", application.Alias));

            xml.Add(deletedAppElement);

            // The same user is passed as both subject and author of the DeleteApplication entry.
            // This runs only after ExecuteScript returns, so if the script throws, no log is
            // written and the exception propagates instead of a return value.
            _userLogBiz.Save(user.Id, user.LogOn, UserLogTypes.DeleteApplication, user.Id, user.LogOn, null, xml: xml.ToString(), logInfo: logInfo);

            return true;
        }

        #region Métodos Privados

        /// <summary>
        /// Remove Procedures
        /// </summary>
        /// <param name="applicationCode"></param>
        /// <returns></returns>
        private string RemoveProcedures(string applicationCode)
        {
            //Procedures
            var commandProcedures = string.Format("SELECT 'IF (OBJECT_ID(''[' + NAME + ']'') IS NOT NULL) DROP PROC [' + NAME + ']' + CHAR(13) + CHAR(10) AS SCRIPT FROM APP INNER JOIN SYS.PROCEDURES ON NAME LIKE '%[_]{0}[_]%'", EscapeSqlLiteral(applicationCode));
            // The query returns one ready-made DROP PROC line per matching row. The pattern wraps
            // the code in literal underscores, since [_] in LIKE matches only an underscore: code
            // ABC matches sp_ABC_Insert but not sp_ABCD_Insert.
            var resultProcedures = ExecuteCommand(commandProcedures);
            if (resultProcedures != null && resultProcedures.Rows.Count > 0)
            {
                var script = new StringBuilder();
                foreach (System.Data.DataRow row in resultProcedures.Rows)
                {
                    // Each generated line is followed by a space and newline so the statements
                    // stay separate in the combined script.
                    script.AppendFormat("{0} \n", row["SCRIPT"].ToString());
                }
                return script.ToString();
            }
            // ExecuteCommand returns null when no rows come back, so an application without
            // matching procedures contributes nothing here.
            return string.Empty;
        }

        /// <summary>
        /// Remove References
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <param name="accessGroupId"></param>
        /// <param name="companyId"></param>
        /// <returns></returns>
        private string RemoveReferences(int applicationId, string applicationCode, int? accessGroupId, int? companyId)
        {
            //Estrutura de referencias à aplicação
            var script = new StringBuilder();
            // Each statement is guarded by OBJECT_ID so a missing per-application table is skipped
            // rather than failing the script. Child tables such as the _FILES_* variants are
            // listed before _FILES.
            var structureRefereces = new List<string>
            {
                "IF (OBJECT_ID('[{APP_CODE}_DATA]') IS NOT NULL) DELETE [{APP_CODE}_DATA]",
                "IF (OBJECT_ID('[{APP_CODE}_FILES_CONTENT]') IS NOT NULL) DELETE [{APP_CODE}_FILES_CONTENT]",
                "IF (OBJECT_ID('[{APP_CODE}_FILES_RELATED_VERSION]') IS NOT NULL) DELETE [{APP_CODE}_FILES_RELATED_VERSION]",
                "IF (OBJECT_ID('[{APP_CODE}_FILES_VERSION]') IS NOT NULL) DELETE [{APP_CODE}_FILES_VERSION]",
                "IF (OBJECT_ID('[{APP_CODE}_FILES_COVER]') IS NOT NULL) DELETE [{APP_CODE}_FILES_COVER]",
                "IF (OBJECT_ID('[{APP_CODE}_FILES]') IS NOT NULL) DELETE [{APP_CODE}_FILES]",
                "IF (OBJECT_ID('[{APP_CODE}_LOCKED]') IS NOT NULL) DELETE [{APP_CODE}_LOCKED]",
                "IF (OBJECT_ID('[{APP_CODE}_LOGDETAIL]') IS NOT NULL) DELETE [{APP_CODE}_LOGDETAIL]",
                "IF (OBJECT_ID('[{APP_CODE}_LOG]') IS NOT NULL) DELETE [{APP_CODE}_LOG]",
                "IF (OBJECT_ID('[{APP_CODE}_FLOW]') IS NOT NULL) DELETE [{APP_CODE}_FLOW]",
                "IF (OBJECT_ID('[{APP_CODE}_SYSTEM]') IS NOT NULL) DELETE [{APP_CODE}_SYSTEM]  \n "
            };

            // The token is replaced textually, so code ABC yields statements on [ABC_DATA],
            // [ABC_FILES] and so on. The trailing newline on the last item separates this block
            // from the next.
            script.Append(string.Join(" \n ", structureRefereces.ToArray()).Replace("{APP_CODE}", applicationCode));

            // Dependent rows are removed before the rows they reference: process children before
            // PROCESS, transmission history before TRANSMISSIONLOG, and the APP row last. USER
            // rows pointing at the application are cleared to NULL rather than deleted.
            var applicationReferences = new List<string>
            {
                "DELETE STORAGE WHERE APP_ID = {appId}",
                "DELETE FIELD WHERE APP_ID = {appId}",
                "DELETE PROCESSCONFIGURATIONLOG FROM PROCESSCONFIGURATIONLOG INNER JOIN PROCESS ON PROCESSCONFIGURATIONLOG.PROC_ID = PROCESS.PROC_ID WHERE PROCESS.APP_ID = {appId}",
                "DELETE PROCESS_PROFILE FROM PROCESS_PROFILE INNER JOIN PROCESS ON PROCESS_PROFILE.PROC_ID = PROCESS.PROC_ID WHERE PROCESS.APP_ID = {appId}",
                "DELETE PROCESS_SNAPSHOT FROM PROCESS_SNAPSHOT INNER JOIN PROCESS WITH (NOLOCK) ON PROCESS_SNAPSHOT.PROC_ID = PROCESS.PROC_ID WHERE PROCESS.APP_ID = {appId}",
                "DELETE PROCESS WHERE APP_ID = {appId}",
                "DELETE APP_DOCTYPE WHERE APP_ID = {appId}",
                "DELETE APP_IDXQUEUE WHERE APP_ID = {appId}",
                "DELETE APP_IDXSITUATIONDOC WHERE APP_ID = {appId}",
                "DELETE APP_PENDREASON WHERE APP_ID = {appId}",
                "DELETE DBSCRIPTLOG WHERE APP_ID = {appId}",
                "DELETE TRANSMISSIONLOG_HISTORY FROM TRANSMISSIONLOG_HISTORY INNER JOIN TRANSMISSIONLOG ON TRANSMISSIONLOG_HISTORY.TRNLOG_ID = TRANSMISSIONLOG.TRNLOG_ID WHERE TRANSMISSIONLOG.APP_ID = {appId}",
                "DELETE TRANSMISSIONLOG WHERE APP_ID = {appId}",
                "DELETE ACCGRP_DOCTYPE WHERE APP_ID = {appId}",
                "DELETE ACCGRP_QUEUE WHERE APP_ID = {appId}",
                "DELETE ACCGRP_PERMISSION WHERE APP_ID = {appId}",
                "DELETE SERVICEWATCHER_LOG WHERE SRVWTC_APP_ID = {appId}",
                "DELETE USERTOKEN WHERE APP_ID = {appId}",
                "UPDATE [USER] SET APPPOOL_ID = NULL WHERE APPPOOL_ID = {appId}",
                "DELETE APP WHERE APP_ID = {appId}  \n "
            };

            // For application Id 12 the last statement becomes DELETE APP WHERE APP_ID = 12.
            script.Append(string.Join(" \n ", applicationReferences.ToArray()).Replace("{appId}", applicationId.ToString()));

            // Access group rows are removed only when an id is supplied. Links, permissions and
            // members go before the ACCESSGROUP row itself.
            if (accessGroupId.HasValue)
            {
                var accessGroupReferences = new List<string>
                {
                    "DELETE ACCGRP_DOCTYPE WHERE ACCGRP_ID = {accessGroupId}",
                    "DELETE ACCGRP_QUEUE WHERE ACCGRP_ID = {accessGroupId}",
                    "DELETE ACCGRP_PERMISSION WHERE ACCGRP_ID = {accessGroupId}",
                    "DELETE ACCESSGROUP_USERS WHERE ACCGRP_ID = {accessGroupId}",
                    "DELETE ACCESSGROUP WHERE ACCGRP_ID = {accessGroupId}  \n "
                };

                // With accessGroupId 5 this appends five statements ending with DELETE ACCESSGROUP
                // WHERE ACCGRP_ID = 5.
                script.Append(string.Join(" \n ", accessGroupReferences.ToArray()).Replace("{accessGroupId}", accessGroupId.Value.ToString()));
            }

            // With a company id, owners and profiles of that company are removed before the
            // COMPANY row, followed by its tokens.
            if (companyId.HasValue)
            {
                var companyReferences = new List<string>
                {
                    "DELETE [OWNER] WHERE COMP_ID = {companyId}",
                    "DELETE PROFILE WHERE COMP_ID = {companyId}",
                    "DELETE COMPANY WHERE COMP_ID = {companyId}",
                    "DELETE USERTOKEN WHERE COMP_ID = {companyId}  \n "
                };

                script.Append(string.Join(" \n ", companyReferences.ToArray()).Replace("{companyId}", companyId.Value.ToString()));
            }

            // The result always contains the per-application table and APP reference statements;
            // the access group and company blocks appear only for non-null arguments.
            return script.ToString();
        }

        /// <summary>
        /// Remove Estructure
        /// </summary>
        /// <param name="applicationCode"></param>
        /// <returns></returns>
        private string RemoveEstructure(string applicationCode)
        {
            //Estrutura propriamente dita
            var commandEstrutura =
                string.Format(
                    "SELECT 'IF(SELECT TOP 1 COUNT(OBJECT_ID) FROM SYS.views WHERE OBJECT_NAME(OBJECT_ID) = ''vw_' + APP_CODE + '_FullText'' and type = ''V'') = 1 DROP VIEW vw_' + APP_CODE + '_FullText'   + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_DATA]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_DATA]'  + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_FILES_CONTENT]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_FILES_CONTENT]' + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_FILES_RELATED_VERSION]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_FILES_RELATED_VERSION]' + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_FILES_VERSION]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_FILES_VERSION]' + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_FILES_COVER]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_FILES_COVER]' + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_FILES_DATA]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_FILES_DATA]' + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_FILES]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_FILES]' + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_LOCKED]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_LOCKED]' + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_LOGDETAIL]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_LOGDETAIL]' + CHAR(13) + CHAR(10) + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_LOG]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_LOG]' + CHAR(13) + CHAR(10) + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_FLOW]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_FLOW]' + CHAR(13) + CHAR(10) + CHAR(13) + CHAR(10) " +
                    "+'IF (OBJECT_ID(''[' + APP_CODE + '_SYSTEM]'') IS NOT NULL) DROP TABLE [' + APP_CODE + '_SYSTEM]' + CHAR(13) + CHAR(10) AS SCRIPT " +
                    " FROM APP WHERE APP_CODE = '{0}'", EscapeSqlLiteral(applicationCode));

            // The query selects from APP, so it finds the row only because it runs while the
            // script is still being built. It returns one text value per matching APP row, built
            // from that row's APP_CODE: the full-text view drop first, then a guarded DROP TABLE
            // for each per-application table.
            var resultEstructure = ExecuteCommand(commandEstrutura);
            if (resultEstructure != null && resultEstructure.Rows.Count > 0)
            {
                var script = new StringBuilder();
                foreach (System.Data.DataRow row in resultEstructure.Rows)
                {
                    // Generated lines are appended the same way as the procedure drops, and null
                    // from ExecuteCommand again yields an empty fragment.
                    script.AppendFormat("{0} \n", row["SCRIPT"].ToString());
                }
                return script.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Remove Storage
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="storageBiz"></param>
        private void RemoveStorage(int applicationId, IStorageBiz storageBiz)
        {
            // Folder deletion is opt-in: it happens only when RemoveStorageIsPermited is present,
            // non-empty and converts to true; otherwise storage on disk is left untouched.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["RemoveStorageIsPermited"])
                && ExtendsHelper.ToBoolean(ConfigurationManager.AppSettings["RemoveStorageIsPermited"]))
            {
                var storages = new StorageCollection();
                // Only storages of type Basic for this application are fetched, and only their
                // ParentPath directories are considered.
                storages = storageBiz.GetByApplication(storages, applicationId, StorageType.Basic);
                foreach (StorageEntity storage in storages)
                {
                    if (Directory.Exists(storage.ParentPath))
                    {
                        // A recursive delete removes the folder with all files and subfolders. The
                        // Exists check skips paths already gone, so a missing folder does not
                        // interrupt the loop.
                        Directory.Delete(storage.ParentPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Executa um comando Sql dentro da base
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private System.Data.DataTable ExecuteCommand(string command)
        {
            System.Data.DataTable result = null;
            // The connection comes from the helper given to the base class and is opened and
            // closed around each query, so ExecuteCommand holds no connection between calls.
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                result = connection.Execute<System.Data.DataTable>(result, command);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message is the full text of
                // the original, including its stack trace.
                throw new Exception(ex.ToString());
            }
            finally
            {
                // Closing in finally releases the connection whether the query succeeded or threw.
                connection.Close();
            }

            // An empty result is reported as null, matching a query that produced nothing, so
            // callers only need one null-or-empty check.
            if (result == null || result.Rows.Count <= 0)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Escapa aspas simples de um valor usado em literal Sql
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps the value inside the SQL string literal it is
            // formatted into: O'Neil becomes O''Neil. Null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }
}
