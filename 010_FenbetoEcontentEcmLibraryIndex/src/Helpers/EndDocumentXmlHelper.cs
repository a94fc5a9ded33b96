/*
 * Keeps an in-memory XDocument that mirrors one document's capture XML on disk and carries it from
 * creation to closure. Setting PathXML either loads an existing file into the fields or, when none
 * exists, builds a new cvgwebscan/document tree from the current property values and saves it. For
 * a new file, the header properties must therefore be set before PathXML. setField and the
 * AttachAdd overloads then edit the fields and attachments sections, and only the
 * single-attachment overload saves. EndDocument writes the upload settings and a GUID protocol,
 * saves, writes a copy into the closure folder, and calls Delete, which removes the attachment
 * files and the XML and clears state through CloseXML.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using SolraFen;
using ZenleNia;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
	/// <summary>
	/// One instance handles one XML at a time. After EndDocument or CloseXML, objXMLDoc is null, so
	/// PathXML must be assigned again before any editing method is called.
	/// </summary>
	public class EndDocumentXmlHelper
	{
        /// <summary>
        /// Starts empty, so NewDocument writes "0" for indid unless IndId was set first. Loading a
        /// file replaces it with the file's indid attribute.
        /// </summary>
        private string strIndId = "";
        /// <summary>
        /// The working copy of the XML. Edits made by setField and the list AttachAdd overloads
        /// live only here until something calls Save on it.
        /// </summary>
        private XDocument objXMLDoc;
        private XElement objXMLWebScan;
        /// <summary>
        /// Scratch element reused by NewDocument, setField and AttachAdd for whatever element is
        /// being built. It carries no meaning between calls.
        /// </summary>
        private XElement objXMLElement;
        private string strPathXML;
        /// <summary>
        /// Folder of PathXML with a separator at the end. Delete joins it directly to each
        /// attachment's path attribute, so attachments stored as bare file names are looked up next
        /// to the XML.
        /// </summary>
        private string strFolderXML;
        /// <summary>
        /// File name part of PathXML. EndDocument strips its extension to name the copy it writes
        /// into the closure folder.
        /// </summary>
        private string strFileXML;
        private string strId;
        private string strExistDocument;
        private string strIsCapture;
        private string strSource;
        private string strAppPool;
        private string strAttachMode;
        private string strAppCode;
        private string strAppAlias;
        private int intAppId;
        private string strUserName;
        private int intUserId;
        private string strUploadServer;
        private int intBufferSize;
        private int intThreads;
        private int intErrorAttempt;
        private bool boolBackupEnabled;
        private string strPathBackup;
        public string Id {
            get { return strId; }
            set { strId = value; }
        }        
        #region Propriedades
        public string ExistDocument
        {
            get {return strExistDocument;}
            set {strExistDocument = value;}
        }
        public string IsCapture
        {
            get { return strIsCapture; }
            set { strIsCapture = value; }
        }
        public string Source
        {
            get { return strSource; }
            set { strSource = value; }
        }
        public string AppPool
        {
            get { return strAppPool; }
            set { strAppPool = value; }
        }
        public string AttachMode
        {
            get { return strAttachMode; }
            set { strAttachMode = value; }
        }
        public string AppCode
        {
            get {return strAppCode;}
            set {strAppCode = value;}
        }
        public string AppAlias
        {
            get { return strAppAlias; }
            set { strAppAlias = value; }
        }
        public int AppId
        {
            get {return intAppId;}
            set {intAppId = value;}
        }
        public string UserName
        {
            get {return strUserName;}
            set {strUserName = value;}
        }
        public int UserId
        {
            get {return intUserId;}
            set {intUserId = value;}
        }
        public string UploadServer
        {
            get { return strUploadServer; }
            set { strUploadServer = value; }
        }
        public int BufferSize
        {
            get { return intBufferSize; }
            set { intBufferSize = value; }
        }
        public int ThreadsCount
        {
            get { return intThreads; }
            set { intThreads = value; }
        }
        public int ErrorAttempt
        {
            get { return intErrorAttempt; }
            set { intErrorAttempt = value; }
        }
        public bool BackupEnabled
        {
            get { return boolBackupEnabled; }
            set { boolBackupEnabled = value; }
        }
        public string UploadPathBackUp
        {
            get { return strPathBackup; }
            set { strPathBackup = value; }
        }        
		#endregion
		/// <summary>
		/// Assigning a path is what opens or creates the document, so this is not a plain setter.
		/// Assigning it again reloads from disk and discards any unsaved edits held in objXMLDoc.
		/// </summary>
		public string PathXML
		{
			get
			{
				return strPathXML;
			}
			set
			{
                try
                {
                    //Atualiza todas as propriedades
                    strPathXML = value;
                    objXMLDoc = new XDocument();                                     
                    //Recupera a pasta e o nome do arquivo
                    strFolderXML =  strPathXML.Substring(0, Math.Max(strPathXML.LastIndexOf("/"), strPathXML.LastIndexOf("\\")));
                    // Substring cuts off the separator it found, so one is added back here for
                    // Delete, which concatenates strFolderXML with each attachment path.
                    if (!strFolderXML.EndsWith("/") || !strPathXML.EndsWith("\\"))
                    {
                        strFolderXML = strFolderXML + Path.DirectorySeparatorChar;

                    }
                    strFileXML = strPathXML.Substring(Math.Max(strPathXML.LastIndexOf("/"), strPathXML.LastIndexOf("\\")) + 1);
                    //Se o arquivo existir, carrega o conteúdo do arquivo
                    if (File.Exists(strPathXML))
                    {
                        // Loading requires a root/document element with id, indid, appcode, an
                        // integer appid and documentExist, plus an attachments child with
                        // attachMode. Any of these missing throws, and the catch below reports it.
                        objXMLDoc = XDocument.Load(strPathXML);
                        strId = objXMLDoc.Root.Element("document").Attribute("id").Value;
                        strIndId = objXMLDoc.Root.Element("document").Attribute("indid").Value;
                        strAppCode = objXMLDoc.Root.Element("document").Attribute("appcode").Value;
                        intAppId = Convert.ToInt32(objXMLDoc.Root.Element("document").Attribute("appid").Value);
                        strExistDocument = objXMLDoc.Root.Element("document").Attribute("documentExist").Value;                       
                        strAttachMode = objXMLDoc.Root.Element("document").Element("attachments").Attribute("attachMode").Value;
                        
                        // The following attributes are optional. When one is absent, its field
                        // keeps whatever value it held before PathXML was assigned.
                        if (objXMLDoc.Root.Element("document").Attribute("isCapture") != null)
                        {
                            strIsCapture = objXMLDoc.Root.Element("document").Attribute("isCapture").Value;
                        }
                        if (objXMLDoc.Root.Element("document").Attribute("appalias") != null)
                        {
                            strAppAlias = objXMLDoc.Root.Element("document").Attribute("appalias").Value;
                        }
                        if (objXMLDoc.Root.Element("document").Attribute("source") != null)
                        {
                            strSource = objXMLDoc.Root.Element("document").Attribute("source").Value;
                        }
                        if (objXMLDoc.Root.Element("document").Attribute("appPool") != null)
                        {
                            strAppPool = objXMLDoc.Root.Element("document").Attribute("appPool").Value;
                        }
                        // A protocol attribute is only added by EndDocument, so its presence marks
                        // a closed document and loading is refused. The fields read above stay
                        // set, and objXMLDoc keeps the loaded tree.
                        if (objXMLDoc.Root.Element("document").Attribute("protocol") != null)
                        {
                            throw (new Exception("Arquivo já foi encerrado."));
                        }
                    }
                    else
                    {
                        //Cria um novo arquivo XML e salva no disco
                        this.NewDocument();
                    }
                }
                catch (Exception err)
                {
                    // Wrapping with err.ToString() keeps the inner message and stack text in the
                    // new message, but callers only see the type Exception.
                    throw (new Exception(err.ToString()));
                }
			}
		}

        public string IndId
        {
            get
            {
                return strIndId;
            }
            // Changes the field in every case. The loaded XML is updated only when a document with
            // an indid attribute exists and PathXML is set. Any exception is swallowed.
            set
            {
                try
                {
                    strIndId = value;
                    // The null chain lets IndId be set before PathXML, while objXMLDoc is still
                    // null. The XML change stays in memory until a later Save.
                    if  ( objXMLDoc != null && objXMLDoc.Root != null && objXMLDoc.Root.Element("document") != null && objXMLDoc.Root.Element("document").Attribute("indid") != null)
                    {
                        if (!String.IsNullOrEmpty(strPathXML))
                        {
                            objXMLDoc.Root.Element("document").Attribute("indid").Value = strIndId;
                        }
                    }
                }
                catch (Exception)
                {                    
                }
            }
        }

        /// <summary>
		/// Cria um novo documento no XML
		/// </summary>
		private void NewDocument()
		{
            // XAttribute rejects null values, so id, source, appPool, documentExist, appcode and
            // appalias must be non-null. An empty IndId is written as "0", and any isCapture other
            // than a case-insensitive "true", including null, is written as "false".
            objXMLElement = new XElement("document",
								 new XAttribute("id", strId),
                                 new XAttribute("source", strSource),
                                 new XAttribute("appPool", strAppPool),
                                 new XAttribute("documentExist", strExistDocument),
                                 new XAttribute("indid", strIndId == "" ? "0" : strIndId),
                                 new XAttribute("appcode", strAppCode),
                                 new XAttribute("appalias", strAppAlias),
                                 new XAttribute("appid", Convert.ToString(intAppId)),
                                 new XAttribute("restructure", "0"),
                                 new XAttribute("isCapture", String.Equals(strIsCapture, "true", StringComparison.CurrentCultureIgnoreCase) ? "true" : "false"));

            // The system-info element is parsed once and put into both creation and closure. new
            // XElement(other) copies the node, so the two stay independent.
            XElement objXMLElementSystemInfo = XElement.Parse(new FileManager().SystemInfo());

			objXMLElement.Add(new XElement("creation",
                                new XAttribute("date", DateTime.Now.GetDateTimeFormats()[48].ToString()),
								new XAttribute("userid", Convert.ToString(intUserId)),
								new XAttribute("username", strUserName),
                                new XElement(objXMLElementSystemInfo)
							));

            // closure starts with the same user data and with upload settings taken from the
            // properties. EndDocument later replaces the upload children with its own arguments.
            // username must be non-null here as well.
            objXMLElement.Add(new XElement("closure",
                                new XAttribute("date", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")),
								new XAttribute("userid", Convert.ToString(intUserId)),
								new XAttribute("username", strUserName),
                                new XElement(objXMLElementSystemInfo),
                                new XElement("upload",                                    
                                    new XElement("server", UploadServer),
                                    new XElement("bufferSize", BufferSize.ToString()),
                                    new XElement("threads", ThreadsCount.ToString()),
                                    new XElement("backup", new XAttribute("enabled", (BackupEnabled ? "1" : "0")), UploadPathBackUp),
                                    new XElement("error", new XAttribute("attempt", ErrorAttempt.ToString()))
                                    )
							));
			
			XElement objXMLElementFields = new XElement("fields");
			objXMLElement.Add(objXMLElementFields);

			// The same variable is reused for the attachments element. Its attachMode comes from
			// AttachMode, which must be non-null.
			objXMLElementFields = new XElement("attachments", new XAttribute("attachMode", strAttachMode));
			objXMLElement.Add(objXMLElementFields);

			// Wrapping document in cvgwebscan makes it the child of the root, which is the
			// Root.Element("document") path used by every other method.
			objXMLWebScan = new XElement("cvgwebscan", objXMLElement);
			objXMLDoc = new XDocument(
					new XDeclaration("1.0","UTF-8",null),
					objXMLWebScan
			);			

			// Saving at once means a successful PathXML assignment for a missing file always
			// leaves the new file on disk.
			objXMLDoc.Save(strPathXML);
		}

        /// <summary>
		/// Atualiza a coleção de campos no XML
		/// </summary>
		/// <param name="fieldDataCollection">Coleção de campos a ser atualizado no XML</param>
		public void setField(IndexFieldDataCollection fieldDataCollection)
		{
			try
			{
				// Each incoming field is matched by name, ignoring case. A match gets its value
				// and display overwritten, and a miss appends a new field with nulls written as
				// empty strings. Duplicate names in the collection hit the same element, so the
				// last one wins. Nothing is saved here.
				foreach(IndexFieldDataEntity fieldData in fieldDataCollection)
				{
					//--> Procura a informação do campo
					var objXMLElementArray = from XElement x in objXMLDoc.Root.Element("document").Element("fields").Elements("field")
											 where string.Equals(x.Attribute("name").Value, fieldData.Name,StringComparison.CurrentCultureIgnoreCase)
											 select x;

                    // When the XML already holds several fields with the same name, only the first
                    // of them is updated.
                    XElement objXMLElementFieldAux = objXMLElementArray.Select(x => x).FirstOrDefault();

					//--> Se não existir a informação no XML
					if(objXMLElementFieldAux == null)
					{
						objXMLElement = new XElement("field",
												new XAttribute("name", fieldData.Name == null ? "" : fieldData.Name),
												new XAttribute("value", fieldData.Value == null ? "" : fieldData.Value),
                                                new XAttribute("display", fieldData.Display == null ? "" : fieldData.Display));
						objXMLDoc.Root.Element("document").Element("fields").Add(objXMLElement);
					}
					else//--> Se existir a informação no XML
					{
						objXMLElementFieldAux.Attribute("value").Value = fieldData.Value == null ? "" : fieldData.Value;
                        objXMLElementFieldAux.Attribute("display").Value = fieldData.Display == null ? "" : fieldData.Display;
					}
				}
			}
			catch(Exception err)
			{
                throw (new Exception(err.ToString()));
			}
		}
				
        /// <summary>
        /// For each file, picks a name not yet used in pathDocument, copies the file through
        /// connectUsers, then appends an attach element. xmlBarcode entries pair with files by
        /// position, and missing or empty entries add no barcode. The copy runs before the XML
        /// edit. The XML is not saved here.
        /// </summary>
        public void AttachAdd(string[] files, string pathDocument, ConnectUsers connectUsers, string[] xmlBarcode)
        {
            int intId;
            int intAlias;
            for (int i = 0; i < files.Length; i++)
            {
                String strFilePath = files[i];

                String strNewFileNameWithoutPath = EndDocumentHelper.GetFileUniqueFileName(strFilePath, pathDocument);
                String strNewFilePath = Path.Combine(pathDocument, strNewFileNameWithoutPath);

                string strOriginalFileNameWithoutPath = Path.GetFileName(strFilePath);

                connectUsers.FileCopy(strFilePath, strNewFilePath);

                string _xmlBarcode = null;

                if ((xmlBarcode != null) && (i < xmlBarcode.Length))
                {
                    _xmlBarcode = xmlBarcode[i];
                }

                try
                {
                    // With no attachments, the first entry gets index 0 and alias 1. Otherwise
                    // each is one more than the current maximum: indexes 0,1,4 and aliases 1,2,5
                    // give index 5 and alias 6, so gaps below the maximum are not refilled. A
                    // non-integer attribute throws.
                    if (!objXMLDoc.Root.Element("document").Element("attachments").HasElements)
                    {
                        intId = -1;
                        intAlias = 0;
                    }
                    else
                    {
                        intId = (from x in objXMLDoc.Root.Element("document").Element("attachments").Elements("attach") select int.Parse(x.Attribute("index").Value)).Max();

                        intAlias = (from x in objXMLDoc.Root.Element("document").Element("attachments").Elements("attach") select int.Parse(x.Attribute("alias").Value)).Max();
                    }

                    intAlias += 1; intId += 1;

                    // The recorded name is the source file name. The unique copy name is used only
                    // when the source path yields none; for example, "C:\in\" gives "".
                    objXMLElement = new XElement("attach",
                            new XAttribute("index", Convert.ToString(intId)),
                            new XAttribute("alias", Convert.ToString(intAlias)),
                            new XAttribute("path", strNewFileNameWithoutPath),
                            new XAttribute("scanner", String.Empty),
                            new XAttribute("name", String.IsNullOrEmpty(strOriginalFileNameWithoutPath) ? Path.GetFileName(strNewFileNameWithoutPath) : strOriginalFileNameWithoutPath)
                        );

                    // The barcode text must be a single well-formed XML element, or XElement.Parse
                    // throws.
                    if (!String.IsNullOrEmpty(_xmlBarcode))
                    {
                        objXMLElement.Add(XElement.Parse(_xmlBarcode));
                    }

                    objXMLDoc.Root.Element("document").Element("attachments").Add(objXMLElement);
                }
                catch (Exception err)
                {
                    throw (new Exception(err.ToString()));
                }
            }
        }

        /// <summary>
        /// Same steps as the array overload, except that each tuple's Item2 is stored as the
        /// scanner attribute; a null Item2 makes XAttribute throw.
        /// </summary>
        public void AttachAdd(List<Tuple<string, string>> files, string pathDocument, ConnectUsers connectUsers, string[] xmlBarcode)
        {
            int intId;
            int intAlias;
            for (int i = 0; i < files.Count; i++)
            {
                String strFilePath = files[i].Item1;
                String strScanner = files[i].Item2;

                String strNewFileNameWithoutPath = EndDocumentHelper.GetFileUniqueFileName(strFilePath, pathDocument);
                String strNewFilePath = Path.Combine(pathDocument, strNewFileNameWithoutPath);

                string strOriginalFileNameWithoutPath = Path.GetFileName(strFilePath);

                connectUsers.FileCopy(strFilePath, strNewFilePath);

                string _xmlBarcode = null;

                if ((xmlBarcode != null) && (i < xmlBarcode.Length))
                {
                    _xmlBarcode = xmlBarcode[i];
                }

                try
                {
                    if (!objXMLDoc.Root.Element("document").Element("attachments").HasElements)
                    {
                        intId = -1;
                        intAlias = 0;
                    }
                    else
                    {
                        intId = (from x in objXMLDoc.Root.Element("document").Element("attachments").Elements("attach") select int.Parse(x.Attribute("index").Value)).Max();

                        intAlias = (from x in objXMLDoc.Root.Element("document").Element("attachments").Elements("attach") select int.Parse(x.Attribute("alias").Value)).Max();
                    }

                    intAlias += 1; intId += 1;

                    objXMLElement = new XElement("attach",
                            new XAttribute("index", Convert.ToString(intId)),
                            new XAttribute("alias", Convert.ToString(intAlias)),
                            new XAttribute("path", strNewFileNameWithoutPath),
                            new XAttribute("scanner", strScanner),
                            new XAttribute("name", String.IsNullOrEmpty(strOriginalFileNameWithoutPath) ? Path.GetFileName(strNewFileNameWithoutPath) : strOriginalFileNameWithoutPath)
                        );

                    if (!String.IsNullOrEmpty(_xmlBarcode))
                    {
                        objXMLElement.Add(XElement.Parse(_xmlBarcode));
                    }

                    objXMLDoc.Root.Element("document").Element("attachments").Add(objXMLElement);
                }
                catch (Exception err)
                {
                    throw (new Exception(err.ToString()));
                }
            }
        }

        /// <summary>
        /// Records a file that is already in place, without copying it. path is stored as given,
        /// and Delete later joins it to the XML folder. Unlike the list overloads, this one saves
        /// the XML and returns the new index, for example 0 for the first attachment.
        /// </summary>
        public int AttachAdd(string path, string scanner, string name, string xmlBarcode = null)
        {
            int intId;
            int intAlias;
            try
            {
                if (!objXMLDoc.Root.Element("document").Element("attachments").HasElements)
                {
                    intId = -1;
                    intAlias = 0;
                }
                else
                {
                    intId = (from x in objXMLDoc.Root.Element("document").Element("attachments").Elements("attach") select int.Parse(x.Attribute("index").Value)).Max();

                    intAlias = (from x in objXMLDoc.Root.Element("document").Element("attachments").Elements("attach") select int.Parse(x.Attribute("alias").Value)).Max();
                }

                intAlias += 1; intId += 1;
                                
                objXMLElement = new XElement("attach",
                        new XAttribute("index", Convert.ToString(intId)),
                        new XAttribute("alias", Convert.ToString(intAlias)),
                        new XAttribute("path", path),
                        new XAttribute("scanner", scanner),
                        new XAttribute("name", String.IsNullOrEmpty(name) ? Path.GetFileName(path) : name)
                    );

                if (!String.IsNullOrEmpty(xmlBarcode))
                {
                    objXMLElement.Add(XElement.Parse(xmlBarcode));
                }

                objXMLDoc.Root.Element("document").Element("attachments").Add(objXMLElement);

                objXMLDoc.Save(strPathXML);
            }
            catch (Exception err)
            {
                throw (new Exception(err.ToString()));
            }
            return intId;
		}

		/// <summary>
		/// Gera o protocolo (um GUID) e salva o XML na pasta de encerramento
		/// </summary>
		/// <returns>Retorna o protocolo gerado ref.</returns>
		public string EndDocument(string pathEndBatch, string serverUpload, int bufferSize, bool backupEnabled, string backupPath, int errorAttempt, int threads)
		{
			int i = 0;
			string strExtensao, filePathToSave;
 			// The protocol is a new lowercase GUID. It is returned to the caller and stored as the
 			// attribute that makes PathXML refuse the saved file.
 			string strGuid = Guid.NewGuid().ToString().ToLowerInvariant();

			try
			{
				// Pasta para colocar as imagens do documento
				if(!pathEndBatch.EndsWith(@"/") && !pathEndBatch.EndsWith(@"\"))
				{
					pathEndBatch = pathEndBatch + @"//";
				}

				// The upload settings now come from the arguments and replace what NewDocument
				// wrote from the properties.
				objXMLDoc.Root.Element("document").Element("closure").Element("upload").ReplaceNodes(
					new XElement("server", serverUpload),
					new XElement("bufferSize", bufferSize.ToString()),
					new XElement("threads", threads.ToString()),
					new XElement("backup", new XAttribute("enabled", (backupEnabled ? "1" : "0")), backupPath),
					new XElement("error", new XAttribute("attempt", errorAttempt.ToString())));
				objXMLDoc.Root.Element("document").Add(new XAttribute("protocol", strGuid));
				// Saves to the cached path first, so the protocol is on disk before the closure
				// copy is attempted.
				objXMLDoc.Save(PathXML);
			}
			catch(Exception err)
			{
				// On failure the in-memory document is dropped, so the instance needs a new
				// PathXML before it can be reused.
				objXMLDoc = null;
				GC.Collect();
				throw (new Exception(err.ToString()));
			}

			try
			{
				i = 0;
				strExtensao = ".xml";				

				// Strips the extension, so "doc1.xml" becomes "doc1". A name with no dot makes
				// LastIndexOf return -1, and Substring throws.
				strFileXML = strFileXML.Substring(0, strFileXML.LastIndexOf("."));
				
				//Move o arquivo XML para a pasta protocolo
				//Checa se não existe arquivo com esse nome
                filePathToSave = pathEndBatch + strFileXML + strExtensao;
                // If "doc1.xml" already exists, the next try is "doc1(0).xml", then "doc1(1).xml",
                // and so on until a free name is found.
                while (File.Exists(filePathToSave))
				{
                    filePathToSave = pathEndBatch + strFileXML + "(" + Convert.ToString(i) + ")" + strExtensao;
					i++;
				}
                // The XDocument is copied into an XmlDocument through its reader and handed to
                // WelvoRia.BinaryFile.RewriteXML with the chosen path. Delete runs only after that
                // call returns.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(objXMLDoc.CreateReader());
                WelvoRia.BinaryFile.RewriteXML(xmlDoc, filePathToSave);

				//Deleta o arquivo XML do cache
				Delete();
			}
			catch(Exception err)
			{
				throw (new Exception(err.ToString()));
			}
			finally
			{
				// Runs on success as well, so after EndDocument the instance holds no document.
				objXMLDoc = null;
				GC.Collect();
			}
			return (strGuid);
		}

		/// <summary>
		/// Deletes each attachment file and then the XML itself. File.Delete does not throw for a
		/// missing file in an existing folder, so files already removed are passed over.
		/// </summary>
		public void Delete()
		{
			try
			{
				foreach (XElement x in objXMLDoc.Root.Element("document").Element("attachments").Elements("attach"))
				{
					File.Delete(strFolderXML + x.Attribute("path").Value);
				}
                // The path is kept here because CloseXML empties strPathXML and drops objXMLDoc
                // before the XML file is deleted.
                string strXmlPath = strPathXML;
				CloseXML();
				File.Delete(strXmlPath);
			}
			catch(Exception err)
			{
				throw (new Exception(err.ToString()));
			}
		}
		
		/// <summary>
		/// Resets the document fields to empty values and drops objXMLDoc. The user, upload and
		/// backup settings and strFolderXML are kept for the next document.
		/// </summary>
		public void CloseXML()
		{
			try
			{
				strPathXML = "";
				strFileXML = "";
                strId = "";
                strIndId = "";
                strAppCode = "";
                strAppAlias = "";
                intAppId = 0;
                strExistDocument = "";
                strIsCapture = "";
                strSource = "";
                strAttachMode = "";
                strAppPool = "";
			}
			catch(Exception err)
			{
				throw (new Exception(err.ToString()));
			}
			finally
			{
				if(objXMLDoc != null)
				{
					objXMLDoc = null;
				}
				GC.Collect();
			}
		}
	}
}
