/*
 * Builds SQL script text by concatenating template files from disk, fills their placeholder tokens
 * with column lists and clauses derived from an IndexFieldCollection, and saves the result through
 * the file storage service. Init or SetupTemplatesPath must run first so the SQL Server and Oracle
 * template folders are known. CreateIndexScript decides which sections to emit: table creation or
 * alteration, version-control tables, and full-text objects. It bases this on field-structure
 * lookups and direct catalog queries, then appends stored-procedure templates from several
 * folders. CreateWatcherProcedureScript fills a single SQL Server procedure template. Both write
 * the file and record its name in ScriptFileName, which persists on the instance between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Fenbeto.Connection;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Fenbeto.Connection.Builders;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using System.IO;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    /// <summary>
    /// Keeps its collaborators and template folders for the lifetime of the instance, and
    /// ScriptFileName reflects only the most recent call that changed it.
    /// </summary>
    public class IndexScriptHelpers : IIndexScriptHelpers
    {
        /// <summary>
        /// Its GetTableStructure results decide whether the _DATA and _FILES_VERSION tables need
        /// creating; a null result means the table is absent.
        /// </summary>
        private IFieldBiz _fieldBiz;
        /// <summary>
        /// Maps stored data type codes to DbType, which selects string fields for full-text and
        /// sizes parameter declarations.
        /// </summary>
        private IIndexDataAccess _indexDataAccess;
        private IConnectionHelper _connectionHelper;
        /// <summary>
        /// Creates the target directory, checks for and deletes an existing script file, and saves
        /// the new one from a stream.
        /// </summary>
        private IFileStorageBiz _fileStorageBiz;

        public IndexScriptHelpers(IFieldBiz fieldBiz, IIndexDataAccess indexDataAccess, IConnectionHelper connectionHelper, IFileStorageBiz fileStorageBiz)
        {
            this._fieldBiz = fieldBiz;
            this._indexDataAccess = indexDataAccess;
            this._connectionHelper = connectionHelper;
            this._fileStorageBiz = fileStorageBiz;
        }

        #region Private Methods

        /// <summary>
        /// Holds only the file name without its folder after a save. CreateIndexScript sets it to
        /// an empty string when nothing needs writing, and leaves it unchanged when no destination
        /// folder is given.
        /// </summary>
        public string ScriptFileName { get; private set; }
        private string SqlTemplatesPath { get; set; }
        private string OracleTemplatesPath { get; set; }
        /// <summary>
        /// Placeholders are folder, application code, date as yyyyMMdd and time as HHmm. Because
        /// the name resolves only to the minute, two runs for the same code in the same minute map
        /// to one file, and the later run replaces it.
        /// </summary>
        private string ScriptNameFormat
        {
            get
            {
                return "{0}/{1}_{2}_{3}_SQL_IndexScript.sql";
            }
        }

        /// <summary>
        /// The suffix is appended without a separator, so applicationContentPath needs a trailing
        /// slash: "C:/app/" gives "C:/app/Templates/SqlServer".
        /// </summary>
        public void Init(string applicationContentPath)
        {
            SqlTemplatesPath = applicationContentPath + "Templates/SqlServer";
            OracleTemplatesPath = applicationContentPath + "Templates/Oracle";
        }

        /// <summary>
        /// Sets both folders as given, with no suffix added, for callers that keep templates
        /// elsewhere.
        /// </summary>
        public void SetupTemplatesPath(string sqlTemplatePath, string oracleTemplatePath)
        {
            SqlTemplatesPath = sqlTemplatePath;
            OracleTemplatesPath = oracleTemplatePath;
        }

        /// <summary>
        /// Assembles a header, optional full-text drop statements, DDL for missing or changed
        /// tables, and optional full-text objects, then procedure templates. It returns early
        /// without a file when no DDL was added and forced is false. When destinyFolderPath is
        /// empty the script is built but not saved.
        /// </summary>
        public void CreateIndexScript(string applicationCode, string destinyFolderPath,
            IndexFieldCollection fields, bool forced, bool versionControl, bool fulltext, ApplicationType applicationType, bool hasToUpdateFulltextView)
        {
            // Starts empty so that VerifyCatalogCreatedAndView receives an empty alter script when
            // the data table is created from scratch.
            StringBuilder alterScript = new StringBuilder();
            StringBuilder script = new StringBuilder();
            // Becomes true once any DDL section is appended; together with forced it decides
            // whether procedures are generated at all.
            bool newElements = false;
            string commentText = @"
/*-- Zeev: Script generated automatically 
-- Application Code: {0} 
-- Creation Date: {1} 
--*/
";
            // Any provider other than SqlServer falls back to the Oracle template folder.
            string commonTemplatesPath = fields.DtProvider == DataProvider.SqlServer ? SqlTemplatesPath : OracleTemplatesPath;

            script.Append(string.Format(commentText, applicationCode, DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")));

            // Stays null unless full-text is requested; the later full-text branch checks it
            // before use.
            string[] fieldName = null;

            // Drop statements go first so existing full-text objects are removed before the same
            // script recreates them further down. All files in the Drop folder are concatenated in
            // the order Directory.GetFiles returns them, with {0} set to the application code.
            if (fulltext && hasToUpdateFulltextView)
            {
                var dropFullText = Directory.GetFiles(Path.Combine(commonTemplatesPath, "FulltextSearch/Drop/"));
                var dropText = ReadFiles(dropFullText);
                dropText = dropText.Replace("{0}", applicationCode);
                script.Append(dropText);
            }

            // A missing _DATA table gets the "tables" templates with the collection's column
            // definitions, minus the trailing comma. An existing one gets whatever AlterTable
            // returns, and an empty result counts as nothing new.
            if (_fieldBiz.GetTableStructure(applicationCode, "_DATA") == null)
            {
                script.Append(CreateIndexDataTable(
                       applicationCode,
                       Path.Combine(commonTemplatesPath, "tables"),
                       fields.CreateTable.ToString().TrimEnd(new char[] { ',' }), applicationType)
                       );

                newElements = true;
            }
            else
            {
                alterScript = fields.AlterTable(applicationCode, _fieldBiz, _indexDataAccess);
                if (alterScript.Length > 0)
                {
                    script.Append(alterScript.ToString());
                    newElements = true;
                }
            }

            // Version-control tables are added only when requested and their lookup returns null;
            // they receive the same column list as the data table.
            if (versionControl &&
                _fieldBiz.GetTableStructure(applicationCode, "_FILES_VERSION") == null)
            {
                script.Append(CreateIndexDataTable(
                     applicationCode,
                     Path.Combine(commonTemplatesPath,
                     "Version_Control"),
                     fields.CreateTable.ToString().TrimEnd(new char[] { ',' }), applicationType)
                     );

                if (script.Length > 0)
                {
                    newElements = true;
                }
            }

            if (fulltext)
            {
                // Names of string-typed, non-picklist fields, the set the full-text view is
                // expected to cover.
                fieldName = fields.Where(x => _indexDataAccess.GetDbType(x.DataType) == DbType.String && !x.Picklist)
                .Select(x => x.Name).ToArray();

                // Each field becomes a labelled, null-safe concatenation term with its single
                // quotes doubled, unlike the procedure version below. Name "F1" with alias "Title"
                // yields '' Title: '' + ISNULL(F1, '''').
                string[] igonedFields = fields.Where(x => _indexDataAccess.GetDbType(x.DataType) == DbType.String && !x.Picklist)
                .Select(x => "'' " + x.Alias + ": '' + ISNULL(" + x.Name + ", '''')").ToArray();

                // Terms are chained with " + "; with no qualifying fields the result is an empty
                // string.
                string igonedFieldsFinal = string.Join(" + ", igonedFields.ToArray());

                // With hasToUpdateFulltextView set, the catalog check is skipped by short-circuit.
                // Otherwise the check can drop an outdated view as a side effect and return false,
                // so the creation templates below rebuild it.
                if (hasToUpdateFulltextView || !VerifyCatalogCreatedAndView(applicationCode, fieldName, alterScript.ToString()))
                {
                    // Directory.GetFiles reads only the top level of the FulltextSearch folder, so
                    // the Drop and Procedures subfolders are not included here.
                    var fulltextFiles = Directory.GetFiles(Path.Combine(commonTemplatesPath, "FulltextSearch"));
                    var fullTextText = ReadFiles(fulltextFiles);
                    fullTextText = fullTextText.Replace("{0}", applicationCode)
                        .Replace("{FulltextFields}", igonedFieldsFinal);
                    script.Append(fullTextText.ToString());
                    if (script.Length > 0)
                    {
                        newElements = true;
                    }
                }
            }
            // Without new DDL and without forced, no procedures are regenerated and no file is
            // written.
            if (!newElements && !forced)
            {
                ScriptFileName = "";
                return;
            }

            script.Append(@"

/*-----------------------
-- STORED PROCEDURES --
-----------------------*/

");

            // Procedure templates are concatenated in this order: common Application folder,
            // type-specific folder, version control, then full-text.
            List<string> files = new List<string>();

            // These stay empty unless the application is a Pool, so their tokens are replaced with
            // empty text for other types.
            string DirectoryLevelParameters = string.Empty;
            string DirectoryLevelFields = string.Empty;
            string DirectoryLevelWhere = string.Empty;
            string DirectoryLevelOrderBy = string.Empty;
            string DirectoryLevelValues = string.Empty;
            string CheckLevelWhere = string.Empty;
            string IndexLogicalPath = string.Empty;
            string SetUpdateFields = string.Empty;
            string updateRenameParameters = string.Empty;
            string SetUpdateFieldsNull = string.Empty;

            files.AddRange(Directory.GetFiles(commonTemplatesPath + "/Procedures/Application/"));

            // ApplicationType values other than Default and Pool add no type-specific folder.
            switch (applicationType)
            {
                case ApplicationType.Default:
                    files.AddRange(Directory.GetFiles(commonTemplatesPath + "/Procedures/ApplicationDefault/"));
                    break;
                case ApplicationType.Pool:
                    files.AddRange(Directory.GetFiles(commonTemplatesPath + "/Procedures/ApplicationPool/"));
                    CreatePoolValue(ref DirectoryLevelParameters, ref DirectoryLevelFields, ref DirectoryLevelWhere, ref DirectoryLevelOrderBy, ref DirectoryLevelValues, ref CheckLevelWhere, ref IndexLogicalPath, ref SetUpdateFields, ref SetUpdateFieldsNull, ref updateRenameParameters, fields);
                    break;
            }

            if (versionControl)
            {
                files.AddRange(Directory.GetFiles(commonTemplatesPath + "/Version_Control/Procedures/"));
            }

            if (fulltext)
            {
                files.AddRange(Directory.GetFiles(commonTemplatesPath + "/FulltextSearch/Procedures/"));
            }
        
            // Matches the literal text ISNULL('\' + and replaces only its first occurrence, so the
            // logical path gets no leading backslash. Two levels turn into ISNULL(
            // DirectoryLevel_1, '') + ISNULL('\' + DirectoryLevel_2, ''), giving A\B rather than
            // \A\B.
            Regex replaceOnceLogicalPath = new Regex(Regex.Escape("ISNULL('\\' +"));
          
            var replacedLogicalPath = replaceOnceLogicalPath.Replace(IndexLogicalPath, "ISNULL(", 1);

            // The application code replaces {0} before the other tokens. The rename parameter list
            // loses its trailing comma and the null-update list loses its leading comma, both left
            // by CreatePoolValue.
            string procedures = ReadFiles(files.ToArray())
                .Replace("{0}", applicationCode)
                .Replace("{DirectoryLevelParameters}", DirectoryLevelParameters)
                .Replace("{DirectoryLevelFields}", DirectoryLevelFields)
                .Replace("{DirectoryLevelWhere}", DirectoryLevelWhere)
                .Replace("{DirectoryLevelOrderBy}", DirectoryLevelOrderBy)
                .Replace("{DirectoryLevelValues}", DirectoryLevelValues)
                .Replace("{CheckLevelWhere}", CheckLevelWhere)
                .Replace("{IndexLogicalPath}", replacedLogicalPath)
                .Replace("{Observation}", " Observação:")
                .Replace("{SetUpdateFields}", SetUpdateFields)
                .Replace("{SetDirectoryLevelParamters}", updateRenameParameters.TrimEnd(new char[] { ',' }))
                .Replace("{SetUpdateFieldsNull}", SetUpdateFieldsNull.TrimStart(new char[] { ',' }));


            // Field-derived tokens are filled after the pool and path tokens, over the whole
            // concatenated procedure text.
            procedures = IndexDataReplaces(procedures, fields);

            if (fulltext)
            {
                // Procedures get the undoubled quote form. With no string fields the token becomes
                // '' so the generated SQL still has an expression in that position.
                if (fieldName != null && fieldName.Length > 0)
                {
                    string[] igonedFields = fields.Where(x => _indexDataAccess.GetDbType(x.DataType) == DbType.String && !x.Picklist)
                        .Select(x => "' " + x.Alias + ": ' + ISNULL(" + x.Name + ", '')").ToArray();
                    string igonedFieldsFinal = string.Join(" + ", igonedFields.ToArray());
                    procedures = procedures.Replace("{FulltextFields}", igonedFieldsFinal);
                }
                else
                {
                    procedures = procedures.Replace("{FulltextFields}", "''");
                }
            }
            script.Append(procedures);

            // The directory is created before the existence check so the file path is valid even
            // on a first run.
            if (String.IsNullOrEmpty(destinyFolderPath) == false)
            {
                _fileStorageBiz.CreateDirectory(destinyFolderPath);
                // Trailing backslashes are trimmed because the name format inserts its own "/"
                // separator.
                string filePath = String.Format(ScriptNameFormat, destinyFolderPath.TrimEnd(new char[] { '\\' }), applicationCode, DateTime.Now.ToString("yyyyMMdd"), DateTime.Now.ToString("HHmm"));

                // An existing file with the same name is deleted first, so a rerun within the same
                // minute replaces it.
                if (_fileStorageBiz.FileExists(filePath))
                {
                    _fileStorageBiz.FileDelete(filePath);
                }

                // StreamWriter defaults to UTF-8 without a byte order mark; Flush pushes the
                // buffered text into the memory stream before it is handed to storage.
                using (Stream fileStream = new MemoryStream())
                {
                    using (StreamWriter streamWriter = new StreamWriter(fileStream))
                    {
                        streamWriter.Write(script.ToString());
                        streamWriter.Flush();
                        _fileStorageBiz.SaveFromStream(fileStream, filePath);
                    }
                }
                ScriptFileName = Path.GetFileName(filePath);
            }
        }

        /// <summary>
        /// Uses SQL Server templates regardless of provider. The template path is passed to
        /// ReadFiles as written, so the file on disk must carry the literal {0} and {procId} in its
        /// name. destinyFolderPath must not be null because TrimEnd is called on it directly, and
        /// the folder is not created here.
        /// </summary>
        public void CreateWatcherProcedureScript(string applicationCode, string destinyFolderPath, WatcherFieldCollection watcherField, int processId, int? top, string orderBy)
        {
            StringBuilder script = new StringBuilder();
            string commentText = @"
/*-- Zeev: Script generated automatically 
-- Application Code: {0} 
-- Processo ID: {1} 
-- Creation Date: {2} 
--*/
";
            string commonTemplatesPath = SqlTemplatesPath;

            script.Append(string.Format(commentText, applicationCode, processId, DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss")));

            List<string> files = new List<string>();
            files.Add(commonTemplatesPath + "/Procedures/Specific/spGet_{0}_Documents{procId}.sql");
            // A temporary collection built only from the watcher fields, used to fill the
            // field-derived tokens through IndexDataReplaces.
            IndexFieldCollection fields = new IndexFieldCollection(_connectionHelper);


            string whereDateFields = string.Empty;
            foreach (WatcherFieldEntity wf in watcherField)
            {
                // With ByDocType, the day count comes from the DOCTYPE.DOCTYPE_TEMPORALITY_DAY
                // column. Otherwise it comes from the parameter @p plus the field name, spliced
                // into dynamic SQL by closing and reopening the string literal around CONVERT.
                string replaceTarget = wf.ByDocType ? "DOCTYPE.DOCTYPE_TEMPORALITY_DAY" : " ' +CONVERT(VARCHAR(30),@p" + wf.FieldName + ") +N' ";

                // "=" matches the whole day lying N days before @currentDate, from 00:00:00 to
                // 23:59:59. Other operators compare against GETDATE() minus N days. Each condition
                // ends in " AND ", so the template must follow the token with another condition.
                // Field DUE, operator "<", by doc type gives DUE < DATEADD(dd, (-1 *
                // DOCTYPE.DOCTYPE_TEMPORALITY_DAY), GETDATE()) AND.
                if ("=".Equals(wf.Operator))
                {
                    whereDateFields += string.Format(" ({0} >= DATEADD(dd, (-1 * {1}), ' + CONVERT(VARCHAR(30),@currentDate) + N')  + '00:00:00' " +
                        "AND {0} <= DATEADD(dd, (-1 * {1}), ' + CONVERT(VARCHAR(30),@currentDate) + N') +'23:59:59') AND ", wf.FieldName, replaceTarget);
                }
                else
                {
                    whereDateFields += string.Format("{0} {1} DATEADD(dd, (-1 * {2}), GETDATE()) AND ", wf.FieldName, wf.Operator, replaceTarget);
                }

                // Only fields that supply their own day count become declared parameters, matching
                // the @p reference used in replaceTarget.
                if (!wf.ByDocType)
                {
                    fields.Add(wf.FieldName, wf.FieldAlias, 3, 8000, 0, 0, ComparisonOperatorTypes.equal, false, false, true, null, null, null, _indexDataAccess);
                }
            }
            // A top of 50 gives TOP(50) and a null top gives nothing. An orderBy of DESC gives
            // ORDER BY S.IND_INSERTDATE DESC, and an empty one drops the clause.
            string procedures = ReadFiles(files.ToArray())
                .Replace("{0}", applicationCode)
                .Replace("{procId}", processId.ToString())
                .Replace("{top}", !top.HasValue ? string.Empty : "TOP(" + top + ")")
                .Replace("{whereDateFields}", whereDateFields)
                .Replace("{orderBy}", string.IsNullOrEmpty(orderBy) ? string.Empty : "ORDER BY S.IND_INSERTDATE " + orderBy);

            procedures = IndexDataReplaces(procedures, fields);
            script.Append(procedures);

            // Uses the same name pattern as CreateIndexScript, so a watcher script and an index
            // script for the same code in the same minute resolve to the same file.
            string filePath = String.Format(ScriptNameFormat, destinyFolderPath.TrimEnd(new char[] { '\\' }), applicationCode, DateTime.Now.ToString("yyyyMMdd"), DateTime.Now.ToString("HHmm"));

            if (_fileStorageBiz.FileExists(filePath))
            {
                _fileStorageBiz.FileDelete(filePath);
            }

            using (Stream fileStream = new MemoryStream())
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.Write(script.ToString());
                    streamWriter.Flush();
                    _fileStorageBiz.SaveFromStream(fileStream, filePath);
                }
            }
            ScriptFileName = Path.GetFileName(filePath);
        }

        /// <summary>
        /// Column, constraint and index fragments are inserted before {0} is replaced, which is
        /// what lets their own {0} markers receive the application code. Pool adds no system
        /// indexes, and other types leave all three fragments empty.
        /// </summary>
        private string CreateIndexDataTable(string applicationCode, string tablesPath, string fields, ApplicationType applicationType)
        {
            string applicationTypeColumns = string.Empty;
            string applicationTypeContrainsts = string.Empty;
            string systemIndexes = string.Empty;

            switch (applicationType)
            {
                case ApplicationType.Default:
                    applicationTypeColumns = "[IDXQUEUE_ID] [int] NOT NULL, [IDXSITDOC_ID] [int] NOT NULL, [PNDRSN_ID] [int] NULL, [DOCTYPE_ID] [int] NULL,";
                    applicationTypeContrainsts = @"CONSTRAINT [FK_{0}_SYSTEM_IDXQUEUE] FOREIGN KEY ([IDXQUEUE_ID]) REFERENCES [IDXQUEUE]([IDXQUEUE_ID]), " +
                    @"CONSTRAINT [FK_{0}_SYSTEM_IDXSITUATIONDOC] FOREIGN KEY ([IDXSITDOC_ID]) REFERENCES [IDXSITUATIONDOC]([IDXSITDOC_ID])," +
                    @"CONSTRAINT [FK_{0}_SYSTEM_PENDREASON] FOREIGN KEY ([PNDRSN_ID]) REFERENCES [PENDREASON]([PNDRSN_ID])," +
                    @"CONSTRAINT [FK_{0}_SYSTEM_DOCTYPE] FOREIGN KEY ([DOCTYPE_ID]) REFERENCES [DOCTYPE]([DOCTYPE_ID])";
                    systemIndexes = "CREATE INDEX IX_{0}_SYSTEM_DOCTYPE ON {0}_SYSTEM (DOCTYPE_ID);" + Environment.NewLine +
                        "CREATE INDEX IX_{0}_SYSTEM_IDXQUEUE ON {0}_SYSTEM (IDXQUEUE_ID);" + Environment.NewLine +
                        "CREATE INDEX IX_{0}_SYSTEM_IDXSITUATIONDOC ON {0}_SYSTEM (IDXSITDOC_ID);" + Environment.NewLine +
                        "CREATE INDEX IX_{0}_SYSTEM_PENDREASON ON {0}_SYSTEM (PNDRSN_ID);" + Environment.NewLine;
                    break;
                case ApplicationType.Pool:
                    applicationTypeColumns = "[OWNER_ID] [int] NOT NULL, [USER_ID] [int] NOT NULL, [RECIVED] [BIT],";
                    applicationTypeContrainsts = @"CONSTRAINT [FK_{0}_OWNER_SYSTEM_USER] FOREIGN KEY ([OWNER_ID]) REFERENCES [USER]([USER_ID]), " +
               @"CONSTRAINT [FK_{0}_USER_SYSTEM_USER] FOREIGN KEY ([USER_ID]) REFERENCES [USER]([USER_ID])";
                    break;
            }

            // Every file in the folder is concatenated, so one folder can hold several table
            // definitions.
            string[] files = Directory.GetFiles(tablesPath);

            return ReadFiles(files).Replace("{applicationTypeColumns}", applicationTypeColumns)
                .Replace("{applicationTypeContrainsts}", applicationTypeContrainsts)
                .Replace("{systemIndexes}", systemIndexes)
                .Replace("{0}", applicationCode)
                .Replace("{1}", fields).ToString();
        }

        /// <summary>
        /// Comma-terminated lists are trimmed. When a list is empty, the NOFIELDUSER placeholders
        /// and the '' fallback keep the statement filled in. The remaining builders are inserted
        /// unchanged.
        /// </summary>
        private string IndexDataReplaces(string procedures, IndexFieldCollection fields)
        {
            procedures = procedures.Replace("{DeclareParameters}", fields.ProcParameters.ToString());
            procedures = procedures.Replace("{NameFields}", fields.InsertTo.Length > 0 ? fields.InsertTo.ToString().TrimEnd(new char[] { ',' }) : "NOFIELDUSER");
            procedures = procedures.Replace("{SelectNameFields}", fields.SelectNameFields.Length > 0 ? fields.SelectNameFields.ToString().TrimEnd(new char[] { ',' }) : "NOFIELDUSER");
            procedures = procedures.Replace("{WhereFields}", fields.WhereData.ToString());
            procedures = procedures.Replace("{DinamicWhereFields}", fields.DinamicWhereData.ToString());
            procedures = procedures.Replace("{DinamicInputParameters}", fields.DinamicInputData.ToString());
            procedures = procedures.Replace("{DinamicSetInputParametes}", fields.DinamicSetInputData.ToString());
            procedures = procedures.Replace("{UpdateSetFields}", fields.UpdateSet.Length > 0 ? fields.UpdateSet.ToString().TrimEnd(new char[] { ',' }) : "NOFIELDUSER = ''");
            procedures = procedures.Replace("{InsertValues}", fields.InsertValues.Length > 0 ? fields.InsertValues.ToString().TrimEnd(new char[] { ',' }) : "''");
            procedures = procedures.Replace("{Sort}", fields.Sort.ToString());
            procedures = procedures.Replace("{DeclareTuningParameters}", fields.TuningProcParameters.ToString());
            procedures = procedures.Replace("{ParmDefinition}", fields.ParmDefinition.ToString().TrimEnd(new char[] { ',' }));
            procedures = procedures.Replace("{WhereFieldTuning}", fields.WhereTuningData.ToString());
            procedures = procedures.Replace("{SortPickList}", fields.SortPickList.ToString());
            procedures = procedures.Replace("{JoinOrderPickList}", fields.JoinOrderPickList.ToString());
            procedures = procedures.Replace("{JoinPickList}", fields.JoinPickList.ToString());
            return procedures;
        }

        /// <summary>
        /// Returns true only when the catalog and the view exist, every expected field name appears
        /// in the view text, and the alter script has no VARCHAR change. When the fields differ or
        /// VARCHAR changed, the view is dropped before returning false. The queries target SQL
        /// Server system views.
        /// </summary>
        private bool VerifyCatalogCreatedAndView(string applicationCode, string[] fieldName, string alterScript)
        {
            // Single quotes are doubled for use inside the string literals below; a null code is
            // treated as empty.
            string quotedCode = (applicationCode ?? string.Empty).Replace("'", "''");
            string command = String.Format(@"SELECT TOP 1 COUNT(fulltext_catalog_id) AS HASCATALOG FROM SYS.FULLTEXT_CATALOGS WHERE name = '{0}_DATA_CATALOG'", quotedCode);

            DataTable fieldData = ExecuteCommand(command);

            // ExecuteCommand returns null for an empty result, so null and zero rows both mean the
            // check fails.
            if (fieldData == null || fieldData.Rows.Count <= 0)
            {
                return false;
            }

            // COUNT yields one row, and only a value of exactly 1 counts as the catalog being
            // present.
            if (!string.Equals(fieldData.Rows[0]["HASCATALOG"].ToString(), "1", StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            // VERIFY IF IS CREATED THE VIEW FOR FULLTEXT
            command = String.Format(@"SELECT 1 AS EXIST FROM  SYSOBJECTS AS TABELAS WHERE TABELAS.NAME = 'vw_{0}_FullText'", quotedCode);

            fieldData = this.ExecuteCommand(command);
            if (fieldData == null || fieldData.Rows.Count <= 0)
            {
                return false;
            }

            if (!string.Equals(fieldData.Rows[0]["EXIST"].ToString(), "1", StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            // VERIFY FIELDS TEXT, WHAT FIELDS IS DEFINED IN VIEW
            command = string.Format("sp_helptext 'vw_{0}_FullText'", quotedCode);

            // sp_helptext returns the view definition split across rows in a Text column, so every
            // row is searched.
            fieldData = ExecuteCommand(command);

            object[] results = fieldData.AsEnumerable().Select(row => row["Text"]).ToArray();

            // A field counts as present when any definition row contains its name as a substring,
            // so NAME is also found in text holding only NAME2.
            string[] selectFields = fieldName.Where(x => results.Where(y => y.ToString().Contains(x)).Count() > 0).ToArray<string>();

            // Any VARCHAR in the alter script, in any case, forces the view to be rebuilt, even
            // when all field names are present.
            var hasAltered = !string.IsNullOrEmpty(alterScript) && alterScript.ToUpperInvariant().Contains("VARCHAR");

            if (fieldName.Length != selectFields.Length || hasAltered)
            {
                // RE-CREATE VIEW
                command = string.Format("DROP VIEW [vw_{0}_FullText];", (applicationCode ?? string.Empty).Replace("]", "]]"));

                ExecuteCommand(command);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Concatenates files in array order, each followed by a newline, decoding them as UTF-8.
        /// FileShare.ReadWrite allows reading files that other processes hold open for writing. An
        /// empty array yields an empty string.
        /// </summary>
        private string ReadFiles(string[] files)
        {
            StringBuilder fileColumnsBuilder = new StringBuilder();

            foreach (string filePath in files)
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    StreamReader streamReader = new StreamReader(fs, System.Text.Encoding.UTF8);
                    fileColumnsBuilder.AppendLine(streamReader.ReadToEnd());
                    fs.Close();
                }
            }

            return fileColumnsBuilder.ToString();
        }

        /// <summary>
        /// Builds the Pool-type fragments from fields whose names start with DirectoryLevel_
        /// (case-insensitive), in collection order, accumulating into the caller's strings through
        /// ref.
        /// </summary>
        private void CreatePoolValue(ref string DirectoryLevelParameters, ref string DirectoryLevelFields,
            ref string DirectoryLevelWhere, ref string DirectoryLevelOrderBy, ref string DirectoryLevelValues, ref string CheckLevelWhere,
        ref string IndexLogicalPath, ref string SetUpdateFields, ref string SetUpdateFieldsNull, ref string updateRenameParameters, IndexFieldCollection fields)
        {
            string nulls = string.Empty;
            string @operatorLogic = string.Empty;
            Collection<string> alternativeWhereRow = new Collection<string>();

            foreach (IndexFieldEntity field in fields)
            {
                if (field.Name.StartsWith("DirectoryLevel_", StringComparison.CurrentCultureIgnoreCase))
                {
                    // For levels DirectoryLevel_1 and DirectoryLevel_2 this gives
                    // "DirectoryLevel_1, DirectoryLevel_2", and nulls gives "@pDirectoryLevel_1 IS
                    // NULL AND @pDirectoryLevel_2 IS NULL".
                    DirectoryLevelFields += (String.IsNullOrEmpty(DirectoryLevelFields) ? string.Empty : ", ") + field.Name;
                    nulls += (String.IsNullOrEmpty(nulls) ? string.Empty : " AND ") + "@p" + field.Name + " IS NULL";
                    CheckLevelWhere += (String.IsNullOrEmpty(CheckLevelWhere) ? string.Empty : " AND ") + "ISNULL(" + field.Name + ", 0) = ISNULL(@p" + field.Name + ", 0)";
                    DirectoryLevelParameters += MakeFields((String.IsNullOrEmpty(DirectoryLevelParameters) ? string.Empty : ", \r\n") + "@p{0} {1} {2} = NULL", field.Name, field.DataType, field.Length, field.Precision, field.Scale, false);
                    DirectoryLevelValues += (String.IsNullOrEmpty(DirectoryLevelValues) ? string.Empty : ", ") + "@p" + field.Name;

                    IndexLogicalPath += (String.IsNullOrEmpty(IndexLogicalPath) ? string.Empty : " + ") + "ISNULL('\\' + " + field.Name + ", '')";

                    SetUpdateFields += (String.IsNullOrEmpty(SetUpdateFields) ? string.Empty : ", ") + "DATA." + field.Name + " = @p" + field.Name;
                    // The separator test reads SetUpdateFields, which already holds the current
                    // field, so even the first entry gets a leading ", "; the caller's TrimStart
                    // removes it.
                    SetUpdateFieldsNull += (String.IsNullOrEmpty(SetUpdateFields) ? string.Empty : ", ") + "DATA." + field.Name + " = NULL";
                    // Every entry ends with "\n ," and the caller trims the final comma.
                    updateRenameParameters += string.Format("{0} = ISNULL(@p{0}, {0}) \n ,", field.Name);
                }
            }

            DirectoryLevelOrderBy = DirectoryLevelFields;

            // fields[0] and fields[1] are read by position, so the collection needs at least two
            // fields. For levels 1 and 2 in front, this yields DirectoryLevel_1 IS NULL OR
            // (DirectoryLevel_1 IS NOT NULL AND DirectoryLevel_2 IS NULL AND IDXIMG_ALIASFILE IS
            // NULL).
            if (fields[0].Name.StartsWith("DirectoryLevel_", StringComparison.CurrentCultureIgnoreCase))
            {
                @operatorLogic = fields[0].Name + " IS NULL OR (" + (fields[1].Name.StartsWith("DirectoryLevel_", StringComparison.CurrentCultureIgnoreCase) ? fields[0].Name + " IS NOT NULL AND " + fields[1].Name + " IS NULL " : string.Empty) + "AND IDXIMG_ALIASFILE IS NULL)";
            }

            const string FORMAT_STRING = "(({0}) AND ({1}))";
            // Counts level fields from 1 and also serves as a position in fields, so it points at
            // the next level only when level fields lead the collection.
            int index = 1;

            foreach (IndexFieldEntity field in fields)
            {
                int row = 1;
                if (field.Name.StartsWith("DirectoryLevel_", StringComparison.CurrentCultureIgnoreCase))
                {
                    string firstPart = string.Empty, firstPartOperator = string.Empty;

                    foreach (IndexFieldEntity fieldL in fields)
                    {
                        if (fieldL.Name.StartsWith("DirectoryLevel_", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Prepends one term per level. Levels up to index must equal their
                            // parameters, and later levels require a null parameter. For index 1
                            // with two levels, the result is @pDirectoryLevel_2 IS NULL AND
                            // DirectoryLevel_1 = @pDirectoryLevel_1.
                            firstPart = (row <= index ? fieldL.Name + " = @p" + fieldL.Name : "@p" + fieldL.Name + " IS NULL") + firstPartOperator + firstPart;
                            firstPartOperator = " AND ";
                            row++;
                        }
                    }

                    string secondPart = string.Empty;
                    // fields[index] is the level after the current one. A matching row is either a
                    // file at this level (next level null, alias file set) or a folder one level
                    // down. The check on fields[index + 1] is case-sensitive, unlike the other
                    // prefix checks. The last position accepts only files.
                    if (index < fields.Count - 1)
                    {
                        secondPart = "(" + fields[index].Name + " IS NULL AND IDXIMG_ALIASFILE IS NOT NULL) OR (" +
                            fields[index].Name + " IS NOT NULL AND " + (fields[index + 1].Name.StartsWith("DirectoryLevel_", StringComparison.CurrentCulture) ? fields[index + 1].Name + " IS NULL AND " : string.Empty)
                            + "IDXIMG_ALIASFILE IS NULL)";
                    }
                    else
                    {
                        secondPart = "(IDXIMG_ALIASFILE IS NOT NULL)";
                    }
                    alternativeWhereRow.Add(string.Format(FORMAT_STRING, firstPart, secondPart));
                    index++;
                }
            }

            // The base clause covers the case where all parameters are null, and each level's
            // alternative is then joined with OR.
            DirectoryLevelWhere = "((" + nulls + ") AND(" + @operatorLogic + "))";

            foreach (string alternativeRow in alternativeWhereRow)
            {
                DirectoryLevelWhere += " OR " + alternativeRow;
            }
        }

        private string MakeFields(string format, string name, int dataType, int lenght, int precision, int scale, bool allowNull)
        {
            DbType dbType = _indexDataAccess.GetDbType(dataType);
            string dbLenght = string.Empty;
            string dbPrecision = string.Empty;

            switch (dbType)
            {
                case DbType.Decimal:
                    dbLenght = "(" + precision.ToString() + "," + scale.ToString() + ")";
                    break;
                case DbType.String:
                    dbLenght = "(" + lenght.ToString() + ")";
                    break;
                case DbType.Double:
                    dbLenght = "(" + precision.ToString() + ")";
                    break;
            }

            var dbType1 = new SqlBuilder(String.Empty).GetDBType(dbType);
            var dbTypes = dbType1.ToString();

            return string.Format(format, name, dbTypes, dbLenght, dbPrecision);
        }

        /// <summary>
        /// Opens the helper's connection and closes it in finally, even when execution fails.
        /// Errors are rethrown as a plain Exception carrying the original's full text. A result
        /// with no rows comes back as null, which callers read as "not found".
        /// </summary>
        private DataTable ExecuteCommand(string command)
        {
            System.Data.DataTable result = null;
            IFenbetoConnection connection = _connectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                result = connection.Execute<System.Data.DataTable>(result,command);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            finally
            {
                connection.Close();
            }

            return (result != null) && (result.Rows.Count > 0) ? result : null;
        }
      


        #endregion

    }
}
