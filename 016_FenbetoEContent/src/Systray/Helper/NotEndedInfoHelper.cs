/*
 * Keeps a record of each unfinished capture on disk: a folder named after its identifier under a
 * base path, holding an <identifier>.xml whose econtent/info layout GetXmlRestore builds and
 * NotEndedInfoCollection.Add parses back, so both must keep the same element and attribute names.
 * CreateAndSaveXml writes the record, replacing any earlier one; it can later be edited in place
 * to take a new identifier or new limits, and is read back singly or by scanning the base path, a
 * scan that also deletes folders holding nothing but their XML.
 */
using Fenbeto.EContent.Systray.Entities;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Fenbeto.EContent.Systray.Helper
{
    /// <summary>
    /// Class com método de apoio para manipular não finalizadas
    /// </summary>
    public static class NotEndedInfoHelper
    {
        /// <summary>
        /// Create and save xml from restore file
        /// </summary>
        /// <param name="identification"></param>
        /// <param name="type"></param>
        /// <param name="server"></param>
        /// <param name="appId"></param>
        /// <param name="appCode"></param>
        /// <param name="appAlias"></param>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="documentLimits"></param>
        /// <param name="fileKindLimit"></param>
        /// <param name="filesLimit"></param>
        /// <param name="path"></param>
        public static void CreateAndSaveXml(string identification, string type, string server, int appId, string appCode, string appAlias,
                                            int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit, string path)
        {
            XElement xml = GetXmlRestore(identification, type, server, appId, appCode, appAlias, userId, userName, documentLimits, fileKindLimit, filesLimit);
            // Path now names the record's folder, created if missing so the save below has a
            // directory to write into.
            path = System.IO.Path.Combine(path, identification);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // For path C:\cap and identification B1 the record ends up at C:\cap\B1\B1.xml.
            path = System.IO.Path.Combine(path, $"{identification}.xml");
            // An earlier record for this identification is removed and replaced, so its
            // creationDate resets to now.
            if (File.Exists(path))
                File.Delete(path);
            xml.Save(path);
        }

        /// <summary>
        /// Criar informações xml para histórico 
        /// </summary>
        /// <param name="identification"></param>
        /// <param name="type"></param>
        /// <param name="server"></param>
        /// <param name="appId"></param>
        /// <param name="appCode"></param>
        /// <param name="appAlias"></param>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="documentLimits"></param>
        /// <param name="fileKindLimit"></param>
        /// <param name="filesLimit"></param>
        /// <returns></returns>
        public static XElement GetXmlRestore(string identification, string type, string server, int appId, string appCode, string appAlias,
                                             int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit)
        {
            XElement econtent = new XElement("econtent");
            XElement info = new XElement("info");
            // The day-first dd/MM/yyyy HH:mm:ss layout is what NotEndedInfoCollection.Add parses
            // with the pt-BR culture; changing either side alone breaks reading the date back.
            info.Add(new XAttribute("creationDate", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));
            info.Add(new XAttribute("identification", identification));
            info.Add(new XAttribute("type", type));
            info.Add(new XElement("server", server));

            // The alias is the element text while id and code are attributes, matching how Add
            // reads the application element; the user element below follows the same text-plus-id
            // pattern.
            XElement _tempApp = new XElement("application", appAlias);
            _tempApp.Add(new XAttribute("id", appId));
            _tempApp.Add(new XAttribute("code", appCode));
            info.Add(_tempApp);

            XElement _tempUser = new XElement("user", userName);
            _tempUser.Add(new XAttribute("id", userId));
            info.Add(_tempUser);

            XElement _limits = new XElement("limits");
            _limits.Add(new XElement("document", documentLimits));
            XElement _files = new XElement("files", filesLimit);
            _files.Add(new XAttribute("kind", fileKindLimit));
            _limits.Add(_files);

            info.Add(_limits);

            econtent.Add((info));
            return econtent;
        }

        /// <summary>
        /// Retorna não finalizadas
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static NotEndedInfoCollection GetNotEnded(string path)
        {
            // Starts empty, so a missing base path yields an empty list rather than null.
            NotEndedInfoCollection list = new NotEndedInfoCollection();
            try
            {
                if (Directory.Exists(path))
                {
                    var dirs = System.IO.Directory.GetDirectories(path);
                    foreach (var item in dirs)
                    {
                        // Folders containing lock.oqtecm are skipped entirely: they are neither
                        // listed nor deleted.
                        if (!File.Exists(System.IO.Path.Combine(item, "lock.oqtecm")))
                        {
                            // The record is expected at <folder>\<folder name>.xml, for example
                            // C:\cap\B1\B1.xml.
                            string xmlPath = System.IO.Path.Combine(item, $"{System.IO.Path.GetFileName(item)}.xml");
                            // Collects every file in the folder except the record itself;
                            // subfolders do not count because GetFiles returns files only.
                            var subDir = (from x in System.IO.Directory.GetFiles(item)
                                          where !x.Equals(xmlPath)
                                          select x).ToArray();

                            // A folder with at least one other file is listed; Add skips it
                            // silently if the record file is absent and throws if the XML lacks an
                            // element or attribute it reads.
                            if (subDir.Length > 0)
                                list.Add(xmlPath);
                            else
                                try
                                {
                                    // A folder holding only its record, or nothing, is deleted
                                    // with its contents; errors are swallowed so one undeletable
                                    // folder does not stop the scan.
                                    Directory.Delete(item, true);
                                }
                                catch
                                {
                                }
                        }
                    }

                    return list;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Reached only when the base path does not exist.
            return list;
        }

        /// <summary>
        /// Excluir pasta de não finalizadas
        /// </summary>
        /// <param name="identifiers"></param>
        /// <param name="path"></param>
        public static void DiscardIdentifiers(string[] identifiers, string path)
        {
            // Each identifier maps to <path>\<identifier>; missing folders are skipped and
            // existing ones are deleted recursively, record and files alike.
            foreach (var item in identifiers)
            {
                string folder = System.IO.Path.Combine(path, item);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        public static NotEndedInfoEntity RestoreIdentifiers(string identifier, string path)
        {
            // Reuses the collection's file-parsing Add to turn one record into an entity.
            NotEndedInfoCollection result = new NotEndedInfoCollection();

            string restoreFolder = System.IO.Path.Combine(path, identifier);
            // Returns null when either the folder or its record file is absent, so callers must
            // check for null.
            if (!Directory.Exists(restoreFolder))
            {
                return null;
            }

            restoreFolder = System.IO.Path.Combine(restoreFolder, $"{identifier}.xml");
            if (!File.Exists(restoreFolder))
            {
                return null;
            }

            // The file was just confirmed to exist, so Add parses it and index 0 is that entry;
            // malformed XML throws from Add instead.
            result.Add(restoreFolder);
            return result[0];
        }

        /// <summary>
        /// Replace Identifier Temp
        /// </summary>
        /// <param name="path"></param>
        /// <param name="oldIdentifier"></param>
        /// <param name="newIdentifier"></param>
        public static void ReplaceIdentifier(string path, string oldIdentifier, string newIdentifier)
        {
            // Null limits mean only the identifier changes, since the limits branch needs all
            // three values.
            ReplaceIdentifier(path, oldIdentifier, newIdentifier, null, null, null);

        }

        /// <summary>
        /// Replace Identifier Temp and Limits
        /// </summary>
        /// <param name="path"></param>
        /// <param name="oldIdentifier"></param>
        /// <param name="newIdentifier"></param>
        /// <param name="docLimit"></param>
        /// <param name="fileKindLimit"></param>
        /// <param name="fileLimit"></param>
        public static void ReplaceIdentifier(string path, string oldIdentifier, string newIdentifier, int? docLimit, string fileKindLimit, int? fileLimit)
        {

            // With a new identifier the folder is looked up under the new name but the file under
            // the old one: path C:\cap, old T1, new B9 reads C:\cap\B9\T1.xml; with no new
            // identifier it reads C:\cap\T1\T1.xml.
            string oldPath = System.IO.Path.Combine(path, string.IsNullOrEmpty(newIdentifier) ? oldIdentifier : newIdentifier, $"{oldIdentifier}.xml");
            // Target of the renamed file, C:\cap\B9\B9.xml in that example; used only when
            // newIdentifier is non-empty.
            string newPath = System.IO.Path.Combine(path, newIdentifier ?? string.Empty, $@"{newIdentifier}.xml");

            // When the file is absent or lacks econtent/info, nothing is changed and no error is
            // raised.
            if (File.Exists(oldPath))
            {

                var xml = XDocument.Load(oldPath);

                if (xml.Element("econtent") != null && xml.Element("econtent").Element("info") != null)
                {
                    if (!string.IsNullOrEmpty(newIdentifier))
                    {

                        // Requires info to carry an identification attribute, as records written
                        // by GetXmlRestore do.
                        xml.Element("econtent").Element("info").Attribute("identification").Value = newIdentifier;
                        // Only one replacedIdentifier/replaceDate pair is kept: the first rename
                        // adds it and later renames overwrite it, so after T1 to B9 to C4 it holds
                        // B9.
                        if (xml.Element("econtent").Element("info").Element("replacedIdentifier") == null)
                        {
                            xml.Element("econtent").Element("info").Add(new XElement("replacedIdentifier", oldIdentifier));
                            xml.Element("econtent").Element("info").Add(new XElement("replaceDate", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));
                        }
                        else
                        {
                            xml.Element("econtent").Element("info").Element("replacedIdentifier").Value = oldIdentifier;
                            xml.Element("econtent").Element("info").Element("replaceDate").Value = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        }


                    }

                    // Limits change only when docLimit, fileKindLimit and fileLimit are all
                    // supplied, and the limits, document and files elements must already exist.
                    if (docLimit != null && !string.IsNullOrEmpty(fileKindLimit) && fileLimit != null)
                    {
                        xml.Element("econtent").Element("info").Element("limits").Element("document").Value = docLimit.Value.ToString();
                        xml.Element("econtent").Element("info").Element("limits").Element("files").Attribute("kind").Value = fileKindLimit;
                        xml.Element("econtent").Element("info").Element("limits").Element("files").Value = fileLimit.Value.ToString();
                    }

                    if (!string.IsNullOrEmpty(newIdentifier))
                    {
                        // Saving under the new name happens before deleting the old file, so a
                        // failed save leaves the original in place.
                        xml.Save(newPath);
                        File.Delete(oldPath);
                    }
                    else
                    {
                        // Without a new identifier the file is rewritten in place, carrying any
                        // limit change.
                        xml.Save(oldPath);
                    }

                }
            }
        }

        /// <summary>
        /// Check exist
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CheckExists(string path)
        {

            bool result = false;
            try
            {
                // True only when path names an existing directory; a file at that path gives
                // false.
                if (Directory.Exists(path))
                    result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Update limite of document
        /// </summary>
        /// <param name="path"></param>
        /// <param name="identifier"></param>
        /// <param name="documentLimit"></param>
        /// <param name="filesLimit"></param>
        /// <param name="kindLimit"></param>
        public static void UpdateLimit(string path, string identifier, int documentLimit, int filesLimit, string kindLimit)
        {
            // Targets <path>\<identifier>\<identifier>.xml; if that file is missing nothing is
            // written.
            string xmlPath = System.IO.Path.Combine(path, identifier, $"{identifier}.xml");
            if (File.Exists(xmlPath))
            {
                var xml = XDocument.Load(xmlPath);
                // Builds a complete replacement in the shape GetXmlRestore writes; 5, 20 and tif
                // give document 5 and files 20 with kind tif.
                XElement limits = new XElement("limits");
                limits.Add(new XElement("document", documentLimit));
                limits.Add(new XElement("files", filesLimit, new XAttribute("kind", kindLimit)));

                if (xml.Element("econtent") != null && xml.Element("econtent").Element("info") != null)
                {
                    // Unlike ReplaceIdentifier, a record without limits gets the new element
                    // appended to info instead of failing.
                    if (xml.Element("econtent").Element("info").Element("limits") != null)
                    {
                        xml.Element("econtent").Element("info").Element("limits").ReplaceWith(limits);
                    }
                    else
                    {
                        xml.Element("econtent").Element("info").Add(limits);
                    }
                    // Saves only when econtent/info was present; otherwise the file is left
                    // untouched.
                    xml.Save(xmlPath);
                }
            }
        }
    }
}
