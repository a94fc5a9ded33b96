/*
 * Serializes records of index operations as small XML strings, each built with LINQ to XML and
 * returned through XElement.ToString(). Most methods take entities, collections or plain strings
 * and only map them to elements and attributes; they share no state apart from reading application
 * settings. GenerateXml is the involved one: outside the service mode it loads field definitions
 * from two XML files on disk, maps each input field to an alias and a data type, and prefixes "*"
 * to aliases whose value differs from the first row of a supplied table. Compare applies the same
 * "*" rule to the root attributes, and the settings helpers resolve the file paths.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Xml.XPath;
using System.IO;
using System.Web;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    public class IndexLogXmlHelper : IIndexLogXmlHelper
    {
        #region Properties

        /// <summary>
        /// True when the "token" app setting is non-blank. In that mode GenerateXml skips the
        /// field-definition files and both path properties return an empty string.
        /// </summary>
        private bool IsWindowsService
        {
            get { return !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["token"]); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes one filter element per entry. An empty collection yields "&lt;search /&gt;".
        /// </summary>
        public string GenerateSearchDocumentXml(IndexFieldDataCollection filters)
        {
            XElement xroot = new XElement("search");

            foreach (IndexFieldDataEntity item in filters)
            {
                XElement filter = new XElement("filter");
                filter.Add(new XAttribute("name", item.Name));
                // Display falls back to Value. If both are null, the XAttribute constructor throws
                // ArgumentNullException.
                filter.Add(new XAttribute("display", item.Display ?? item.Value));
                filter.Add(new XAttribute("multiSelect", item.MultiSelect));
                filter.Add(new XAttribute("value", item.Value));

                xroot.Add(filter);
            }

            return xroot.ToString();
        }

        /// <summary>
        /// titleLog sits on the files element, and each source file becomes a child.
        /// SetAttributeValue with a null value writes no attribute, so a file without a Path simply
        /// has no path attribute.
        /// </summary>
        public string GenerateDownloadFileXml(IndexSourceFileCollection sourceFile, string titleLog)
        {
            XElement xroot = new XElement("index");

            XElement files = new XElement("files");
            files.Add(new XAttribute("titleLog", titleLog));

            XElement file = null;
            foreach (AFileHelper item in sourceFile)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item.AliasFile);
                file.SetAttributeValue("path", item.Path);
                file.SetAttributeValue("fileSize", item.FileSize);

                files.Add(file);
            }

            xroot.Add(files);

            return xroot.ToString();
        }

        /// <summary>
        /// Each entry is expected as "name|size" and yields aliasFile and fileSize only; no path is
        /// written.
        /// </summary>
        public string GenerateDownloadMyDocumentFileXml(string[] downloadedFiles, string titleLog)
        {
            XElement xroot = new XElement("index");

            XElement files = new XElement("files");
            files.Add(new XAttribute("titleLog", titleLog));

            XElement file = null;
            foreach (string item in downloadedFiles)
            {
                // For example, "a.pdf|1024" gives aliasFile="a.pdf" and fileSize="1024". Text
                // after a second '|' is ignored, and an entry with no '|' throws
                // IndexOutOfRangeException at index 1.
                var fileNameSize = item.Split('|');

                file = new XElement("file");
                file.SetAttributeValue("aliasFile", fileNameSize[0]);
                file.SetAttributeValue("fileSize", fileNameSize[1]);

                files.Add(file);
            }

            xroot.Add(files);

            return xroot.ToString();
        }

        /// <summary>
        /// The discarded version's number, file id and name become attributes. xmlLogAdditional is
        /// nested inside; XContainer.Add ignores null, and it copies an element that already has a
        /// parent.
        /// </summary>
        public string GenerateDiscardVersionXml(int version, long fileId, string fileName, XElement xmlLogAdditional)
        {
            XElement xroot = new XElement("index");

            XElement discarded = new XElement("discardedVersion");
            discarded.SetAttributeValue("version", version);
            discarded.SetAttributeValue("fileId", fileId);
            discarded.SetAttributeValue("fileName", fileName);
            discarded.Add(xmlLogAdditional);

            xroot.Add(discarded);
            return xroot.ToString();
        }

        /// <summary>
        /// Both collections are written the same way, each file carrying its own version, under the
        /// sibling sections currentFiles and newFiles.
        /// </summary>
        public string GenerateVersionControlXml(IndexSourceFileCollection currentFiles, IndexSourceFileCollection newFiles)
        {
            XElement xroot = new XElement("index");

            XElement current = new XElement("currentFiles");
            XElement news = new XElement("newFiles");

            XElement file;
            foreach (IndexSourceFileEntity item in currentFiles)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item.AliasFile);
                file.SetAttributeValue("path", item.Path);
                file.SetAttributeValue("fileSize", item.FileSize);
                file.SetAttributeValue("version", item.Version);

                current.Add(file);
            }

            foreach (IndexSourceFileEntity item in newFiles)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item.AliasFile);
                file.SetAttributeValue("path", item.Path);
                file.SetAttributeValue("fileSize", item.FileSize);
                file.SetAttributeValue("version", item.Version);

                news.Add(file);
            }

            xroot.Add(current);
            xroot.Add(news);

            return xroot.ToString();
        }

        /// <summary>
        /// Replaced files come from a print collection and new files from a source-file collection.
        /// Both keep only alias and size, with no path.
        /// </summary>
        public string GenerateReplaceXml(IndexFilePrintCollection currentFiles, IndexSourceFileCollection newFiles)
        {
            XElement xroot = new XElement("index");
            XElement current = new XElement("replacedFiles");
            XElement news = new XElement("newFiles");

            XElement file;
            foreach (IndexFilePrintEntity item in currentFiles)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item.AliasFile);
                file.SetAttributeValue("fileSize", item.FileSize);

                current.Add(file);
            }

            foreach (AFileHelper item in newFiles)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item.AliasFile);
                file.SetAttributeValue("fileSize", item.FileSize);

                news.Add(file);
            }

            xroot.Add(current);
            xroot.Add(news);

            return xroot.ToString();
        }

        /// <summary>
        /// The single version argument is stamped as fileVersion on every returned file. The
        /// current files carry no version at all.
        /// </summary>
        public string GenerateVersionRollbackControlXml(IndexSourceFileCollection currentFiles, IndexSourceFileCollection returnedFiles, int version)
        {
            XElement xroot = new XElement("index");
            XElement current = new XElement("currentFiles");
            XElement returned = new XElement("returnedFiles");

            XElement file;
            foreach (AFileHelper item in currentFiles)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item.AliasFile);
                file.SetAttributeValue("path", item.Path);
                file.SetAttributeValue("fileSize", item.FileSize);

                current.Add(file);
            }

            foreach (AFileHelper item in returnedFiles)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item.AliasFile);
                file.SetAttributeValue("path", item.Path);
                file.SetAttributeValue("fileSize", item.FileSize);
                file.SetAttributeValue("fileVersion", version);

                returned.Add(file);
            }

            xroot.Add(current);
            xroot.Add(returned);

            return xroot.ToString();
        }

        /// <summary>
        /// Builds the index record: root attributes from indexEntity, then one field element per
        /// input field, the source files, and an optional message. Either entity may be null, in
        /// which case its part is left out. When fieldData has rows, its first row is the baseline,
        /// and any attribute or field whose value differs from it gets a "*" prefix on its name or
        /// alias.
        /// </summary>
        public string GenerateXml(AIndexEntity indexEntity, AIndexInputEntity indexInputEntity, DataTable fieldData, string singleMessageXml)
        {
            #region Construção do xml com campos da aplicação

            XElement fields = new XElement("fields");

            XElement field = null;

            // Field definitions are read only in the web-hosted mode. In service mode fields stays
            // empty, so every input field keeps its raw name and falls to the default comparison.
            if (!IsWindowsService)
            {
                string application = indexInputEntity != null ? indexInputEntity.ApplicationCode : null;

                // With the default setting and application "ABC", this resolves to the web root
                // plus Content\Application\ABC\XML\fenbetoGeneral.xml. A null application leaves
                // that path segment empty.
                string pathGeneral = string.Format(ApplicationXmlPath, application, "fenbetoGeneral.xml");
                string pathSystem = ApplicationContentPath + @"Templates\UI\XML\fenbetoSystem.xml";
                // A missing file is skipped without error. Fields then falls back to the raw name
                // and the "invalid" data type.
                if (File.Exists(pathGeneral))
                {
                    XDocument xmlGeneral = XDocument.Load(pathGeneral);
                    // The general definitions are added before the system ones. Because
                    // XPathSelectElement returns the first match in document order, the general
                    // definition wins when both files define the same name.
                    fields.Add(xmlGeneral.XPathSelectElements("./eContent/structure/fields/field"));
                }

                if (File.Exists(pathSystem))
                {
                    XDocument xmlSystem = XDocument.Load(pathSystem);
                    fields.Add(xmlSystem.XPathSelectElements("./eContent/structure/fields/field"));
                }
            }

            XElement xroot = new XElement("index");
            XElement xfields = new XElement("fields");
            XElement xfiles = new XElement("files");

            DataRow displayRow = null;

            // Only the first row is compared. A null or empty table disables every "*" mark and
            // also the bool display rewrite below.
            if (fieldData != null && fieldData.Rows.Count > 0)
                displayRow = fieldData.Rows[0];

            if (indexEntity != null)
            {
                // indexTypeId and applicationId are written as they are, never compared.
                xroot.SetAttributeValue("indexTypeId", indexEntity.IndexTypeId);
                // The attribute name comes from Compare. For example, QueueId 5 against an
                // IDXQUEUE_ID value of 7 gives "*queueId". The row must contain each named column,
                // or the DataRow indexer throws.
                xroot.SetAttributeValue(Compare("queueId", indexEntity.QueueId.ToString(), displayRow, "IDXQUEUE_ID"), indexEntity.QueueId);
                xroot.SetAttributeValue(Compare("situationId", indexEntity.SituationDocumentId.ToString(), displayRow, "IDXSITDOC_ID"), indexEntity.SituationDocumentId);
                xroot.SetAttributeValue(Compare("pendencyId", indexEntity.PendencyId.ToString(), displayRow, "PNDRSN_ID"), indexEntity.PendencyId);
                xroot.SetAttributeValue(Compare("docTypeId", indexEntity.DocumentTypeId.ToString(), displayRow, "DOCTYPE_ID"), indexEntity.DocumentTypeId);
                xroot.SetAttributeValue("applicationId", indexEntity.ApplicationId);
                xroot.SetAttributeValue(Compare("deleted", indexEntity.Deleted.ToString(), displayRow, "IND_DELETED"), indexEntity.Deleted);
                xroot.SetAttributeValue(Compare("usingDoc", indexEntity.UsingDoc.ToString(), displayRow, "IND_USINGDOC"), indexEntity.UsingDoc);
            }

            if (indexInputEntity != null)
            {
                if (indexInputEntity.GetFieldDataCollection != null)
                {
                    foreach (IndexFieldDataEntity item in indexInputEntity.GetFieldDataCollection)
                    {
                        // Finds the definition whose name attribute equals the input field's name.
                        field = fields.XPathSelectElement(string.Concat("field[@name='", item.Name, "']"));
                        // A matched definition must carry both alias and dataType attributes; a
                        // missing one makes .Value throw NullReferenceException.
                        string alias = field == null ? item.Name : field.Attribute("alias").Value;
                        var dataType = field == null ? "invalid" : field.Attribute("dataType").Value;

                        if (displayRow != null)
                        {
                            // Every item.Name must be a column of the baseline row, otherwise
                            // displayRow[item.Name] throws ArgumentException.
                            switch (dataType.ToLowerInvariant())
                            {
                                case "datetime":
                                    // item.Value is a string, so the format leaves it unchanged.
                                    // The row value is reformatted as dd/MM/yyyy only if it is a
                                    // DateTime, which drops any time part before the
                                    // case-insensitive comparison.
                                    if (string.Compare(string.Format("{0:dd/MM/yyyy}", item.Value), string.Format("{0:dd/MM/yyyy}", displayRow[item.Name]), StringComparison.CurrentCultureIgnoreCase) != 0)
                                        alias = "*" + alias;
                                    break;

                                case "bool":
                                    if (!string.IsNullOrEmpty(item.Value))
                                    {
                                        // "0" maps to "não" and any other non-empty value to
                                        // "sim", and the result is compared case-insensitively
                                        // with the row's text. An empty value is never marked.
                                        if (!(("0" == item.Value) ? "não" : "sim").Equals(displayRow[item.Name].ToString(), StringComparison.CurrentCultureIgnoreCase))
                                            alias = "*" + alias;
                                    }

                                    // Overwrites Display on the caller's own item, so the entity
                                    // keeps "Sim"/"Não" after this call. An empty value also
                                    // becomes "Sim".
                                    item.Display = ("0" == item.Value) ? "Não" : "Sim";

                                    break;

                                default:
                                    // Covers unknown types, including "invalid" when no definition
                                    // was found, using a plain case-insensitive text comparison.
                                    if (string.Compare(item.Value, displayRow[item.Name].ToString(), StringComparison.CurrentCultureIgnoreCase) != 0)
                                        alias = "*" + alias;

                                    break;
                            }
                        }

                        XElement xfield = new XElement("field");
                        xfield.SetAttributeValue("alias", alias);
                        // A non-empty Display (such as the bool text set above) takes precedence
                        // over the raw Value.
                        xfield.SetAttributeValue("value", string.IsNullOrEmpty(item.Display) ? item.Value : item.Display);

                        xfields.Add(xfield);
                    }
                }

                // Fields and files are added even when empty, but only when indexInputEntity is
                // non-null.
                xroot.Add(xfields);

                if (indexInputEntity.GetSourceFileCollection != null)
                {
                    foreach (AFileHelper item in indexInputEntity.GetSourceFileCollection)
                    {
                        XElement xfile = new XElement("file");

                        xfile.SetAttributeValue("aliasFile", item.AliasFile);
                        xfile.SetAttributeValue("path", item.Path);
                        xfile.SetAttributeValue("fileSize", item.FileSize);

                        xfiles.Add(xfile);
                    }
                }

                xroot.Add(xfiles);
            }

            if (!string.IsNullOrEmpty(singleMessageXml))
            {
                // The message is stored as text content, so LINQ to XML escapes any markup
                // characters in it.
                xroot.Add(new XElement("singleMessage", singleMessageXml));
            }

            #endregion

            return xroot.ToString();
        }

        /// <summary>
        /// Recipients in mailsTo are joined with ", "; a null mailsTo makes string.Join throw
        /// ArgumentNullException. A null mailsCc produces an empty cc element.
        /// </summary>
        public string GenerateSendMailXml(string[] mailsTo, string mailsCc, bool attachment, string[] fileName)
        {
            XElement xroot = new XElement("mail");
            xroot.Add(new XAttribute("attachment", (attachment ? "true" : "false")));
            xroot.Add(new XElement("to", string.Join(", ", mailsTo)));
            xroot.Add(new XElement("cc", mailsCc));

            XElement xmailfiles = new XElement("mailFiles");

            XElement xmail = null;

            // mailFiles is added only when fileName is non-null. An empty array still adds an
            // empty mailFiles element.
            if (fileName != null)
            {
                foreach (string name in fileName)
                {
                    xmail = new XElement("mailFile");
                    xmail.SetAttributeValue("aliasFile", name);
                    xmailfiles.Add(xmail);
                }

                xroot.Add(xmailfiles);
            }

            return xroot.ToString();
        }

        /// <summary>
        /// Returns alias with a "*" prefix when compareRow exists and its fieldName column, as
        /// text, differs case-insensitively from valueA; otherwise alias is returned unchanged. A
        /// null row never marks.
        /// </summary>
        public string Compare(string alias, string valueA, DataRow compareRow, string fieldName)
        {
            if (compareRow != null && string.Compare(valueA, compareRow[fieldName].ToString(), StringComparison.CurrentCultureIgnoreCase) != 0)
                return "*" + alias;

            return alias;
        }

        /// <summary>
        /// Both block messages are fixed text inside the same index/singleMessage shape that
        /// GenerateXml produces.
        /// </summary>
        public string GenerateBlockDocumentPreIndexXml()
        {
            XElement xroot = new XElement("index");
            xroot.Add(new XElement("singleMessage", "O documento foi bloqueado pelo módulo de digitalização."));

            return xroot.ToString();
        }

        public string GenerateBlockDocumentNewDocumentXml()
        {
            XElement xroot = new XElement("index");
            xroot.Add(new XElement("singleMessage", "O documento foi bloqueado pelo módulo de novo documento."));

            return xroot.ToString();
        }

        /// <summary>
        /// blockedTo is concatenated into the message as it is, so a null value leaves a blank in
        /// the sentence.
        /// </summary>
        public string GenerateServiceWatcherAdHocXml(string blockedTo)
        {
            XElement xroot = new XElement("index");
            xroot.Add(new XElement("singleMessage", "O Serviço de Observação bloqueou o documento para o(a) usuário(a) " + blockedTo + "."));

            return xroot.ToString();
        }

        /// <summary>
        /// userName and blockedTo are inserted in that order into one fixed sentence.
        /// </summary>
        public string GenerateBlockDocumentAdHocXml(string userName, string blockedTo)
        {
            XElement xroot = new XElement("index");
            xroot.Add(new XElement("singleMessage", "O(A) usuário(a) " + userName + " bloqueou o documento para o(a) usuário(a) " + blockedTo + "."));

            return xroot.ToString();
        }

        /// <summary>
        /// unblocked names the user who held the document before this call.
        /// </summary>
        public string GenerateUnBlockDocumentAdHocXml(string userName, string unblocked)
        {
            XElement xroot = new XElement("index");
            xroot.Add(new XElement("singleMessage", "O(A) usuário(a) " + userName + " desbloqueou o documento que estava bloqueado com o(a) usuário(a) " + unblocked + "."));

            return xroot.ToString();
        }

        /// <summary>
        /// Both aliases are element text, so a null alias yields an empty element.
        /// </summary>
        public string GenerateRenameFileAliasXml(string oldFileAlias, string newFileAlias)
        {
            XElement xroot = new XElement("file");
            XElement xolderAlias = new XElement("oldAlias", oldFileAlias);
            XElement xnewestAlias = new XElement("newAlias", newFileAlias);

            xroot.Add(xolderAlias);
            xroot.Add(xnewestAlias);

            return xroot.ToString();
        }

        /// <summary>
        /// The full folder path is the root's text content.
        /// </summary>
        public string GenerateCreateFolderXml(string folderFullPath)
        {
            XElement xroot = new XElement("folder", folderFullPath);

            return xroot.ToString();
        }

        public string GenerateImportFileXml(string fullPath)
        {
            var xroot = new XElement("importFile", fullPath);

            return xroot.ToString();
        }

        public string GenerateCoverFileXml(string fileName)
        {
            var xroot = new XElement("coverFile", fileName);

            return xroot.ToString();
        }

        public string GenerateChangeObservationXml(string filePath, string oldObservation, string newObservation)
        {
            var xroot = new XElement("observation");
            var xpath = new XElement("filePath", filePath);
            var xoldObs = new XElement("oldObservation", oldObservation);
            var xnewObs = new XElement("newObservation", newObservation);

            xroot.Add(xpath);
            xroot.Add(xoldObs);
            xroot.Add(xnewObs);

            return xroot.ToString();
        }

        /// <summary>
        /// When received is true, oldPath is omitted and only newPath is written.
        /// </summary>
        public string GenerateMoveXml(string oldPath, string newPath, bool received)
        {
            XElement xroot = new XElement("move");

            if (!received)
            {
                XElement xoldPath = new XElement("oldPath", oldPath);
                xroot.Add(xoldPath);
            }
            
            XElement xnewPath = new XElement("newPath", newPath);

            xroot.Add(xnewPath);

            return xroot.ToString();
        }

        /// <summary>
        /// user and newOwner must be non-null. Each is rendered as "Name (LogOn)", and isFolder
        /// chooses between folderName and fileName for the element name.
        /// </summary>
        public string GenerateMoveToUserXml(string fileName, UserLoggedEntity user, UserEntity newOwner, bool isFolder)
        {
            XElement xroot = new XElement("moveToUser");
            XElement xfileName = new XElement((isFolder ? "folderName" : "fileName"), fileName);
            XElement xuser = new XElement("user", user.Name + " (" + user.LogOn + ")");
            XElement xnewOwner = new XElement("newOwner", newOwner.Name + " (" + newOwner.LogOn + ")");

            xroot.Add(xfileName);
            xroot.Add(xuser);
            xroot.Add(xnewOwner);

            return xroot.ToString();
        }

        public string GenerateViewMyDocs(long indexId, string filePath)
        {
            // The id is appended with no separating space, for example "docs\a.pdf(ID: 42)".
            return new XElement("viewInfo", filePath + "(ID: " + indexId + ")").ToString();
        }

        public string GenerateMyDocumentCopy(string copyTo)
        {
            // copyTo becomes an attribute value; a null value makes the XAttribute constructor
            // throw.
            return new XElement("copyTo", new XAttribute("to", copyTo)).ToString();
        }

        #endregion

        #region Acessories (Methods/Properties)

        #region Settings

		 /// <summary>
		 /// Returns the setting only when the key exists and its value is non-blank; otherwise it
		 /// returns DefaultValue.
		 /// </summary>
		 private string GetAppSettingWithDefault(string Key, string DefaultValue)
		{
			if (ConfigurationManager.AppSettings.AllKeys.Contains(Key))
			{
				string val = ConfigurationManager.AppSettings[Key];
				if (!string.IsNullOrWhiteSpace(val))
					return val;
			}
			return DefaultValue;
		}
		
	    /// <summary>
	    /// The default ends in a backslash, because GenerateXml appends a relative template path to
	    /// it directly.
	    /// </summary>
	    private string ApplicationContentPath
        {
            get 
			{
                if (!IsWindowsService)
                    return GetAppSettingWithDefault("ApplicationContentPath", HttpRuntime.AppDomainAppPath + @"Content\");
				else
					return string.Empty;
			}
        }

        /// <summary>
        /// The value is a format string in which {0} receives the application code and {1} the file
        /// name, so a configured override must keep both placeholders.
        /// </summary>
        private string ApplicationXmlPath
        {
            get
            {
                if (!IsWindowsService)
                    return GetAppSettingWithDefault("ApplicationXmlPath", HttpRuntime.AppDomainAppPath + @"Content\Application\{0}\XML\{1}");
				else
					return string.Empty;
			}
        }
        #endregion

        #endregion
    }
}
