/*
 * Manages the in-memory list AllFiles of acquired image files and drives TWAIN scanner selection
 * and configuration. AllFiles entries are grouped by DocumentId, and their images live on disk
 * under PathToSaveTemporarily in a folder named after that identifier. The batch methods select
 * entries by identifier with a case-insensitive current-culture comparison, change them in place,
 * and return them as Newtonsoft JSON; a few return a bare status word instead. The scanner methods
 * share twainToolKit, sourceCapture, selectScanner and capabilityCollection. Snapshot XML is built
 * up in SnapShotXML by ConstructureSnapShot before LoadSnapShot or ConstructureDictionarySnapShot
 * uses and clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Text.RegularExpressions;




using Fenbeto.Econtent.Ecm.Library.Capture.Helpers;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using Newtonsoft.Json;
using DRARITEC.ImageMan.Codecs;
using TWAINWorkingGroup.TWAIN;
using TWAINWorkingGroupToolkit;
using Fenbeto.Security;
using System.Security.Permissions;
using System.Data.OleDb;
using System.Web.Configuration;
using System.Data;


namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    /// <summary>
    /// This class have the actions of Capture.
    /// </summary>
    public partial class CaptureActions : IDisposable
    {
        #region Methods



        /// <summary>
        /// Functions: GetArrayProcessedImage
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="index"></param>
        /// <returns></returns>

        public string GetArrayProcessedImage(String documentId, Int32 index)
        {
            // The position i in this Where is the entry's index in the whole AllFiles list, not
            // within the document, because the filter runs before any document selection. For
            // example, index 3 drops AllFiles[0..2] whatever their document. Only entries with a
            // filter applied and a non-empty FullPath are returned.
            List<AcquiredFileEntity> nFiles = (AllFiles
                                           .Where((x, i) => x.FilterApplied && i >= index && documentId.Equals(x.DocumentId, StringComparison.CurrentCultureIgnoreCase) && (!String.IsNullOrEmpty(x.FullPath)))
                                           .Select(x => x).ToList());
            // Returns a JSON array of the matching entities, or "[]" when none match.
            string jsonString = JsonConvert.SerializeObject(nFiles);

            return jsonString;
        }


        /// <summary>
        /// Functions: BreakToNewBatch.
        /// </summary>
        /// <param name="sourceIdentifierId"></param>
        /// <param name="newIdentifierId"></param>
        /// <param name="indexFile"></param>
        /// <returns></returns>

        public string BreakToNewBatch(String sourceIdentifierId, String newIdentifierId, Int32 indexFile)
        {
            // The first Where narrows to the source document, so the indexed second Where counts
            // positions within that document. With 5 files and indexFile 2, the third, fourth and
            // fifth files move to the new batch.
            List<AcquiredFileEntity> nFiles = (AllFiles
                                               .Where(x => sourceIdentifierId.Equals(x.DocumentId, StringComparison.CurrentCultureIgnoreCase))
                                               .Where((x, i) => i >= indexFile)
                                               .Select(x => x).ToList());

            // The new batch folder sits beside the other batch folders, named after the new
            // identifier.
            String newDirectory = Path.Combine(PathToSaveTemporarily, newIdentifierId);

            // An existing folder stops the split before any file is touched. The plain word
            // returned here is not JSON, so callers must check for it before parsing.
            if (Directory.Exists(newDirectory))
            {
                return "BatchAlreadyExists";
            }
            else
            {
                if (!Directory.Exists(newDirectory)) Directory.CreateDirectory(newDirectory);
            }

            // The entities are the same objects held in AllFiles. Changing them regroups them
            // under the new identifier without changing their positions in the list.
            foreach (var file in nFiles)
            {
                file.DocumentId = newIdentifierId;

                var newFilePath = Path.Combine(newDirectory, file.FileName);
                // The file on disk is moved first and FullPath is updated after, so the entity
                // keeps pointing at wherever the file now is. If a move throws, the files handled
                // before it stay in the new folder.
                File.Move(file.FullPath, newFilePath);
                file.FullPath = newFilePath;
            }

            // Only the files that moved are serialized, already carrying the new DocumentId and
            // FullPath.
            string jsonString = JsonConvert.SerializeObject(nFiles);

            return jsonString;
        }


        /// <summary>
        /// Functions: ReplaceIdentifierDocument
        /// </summary>
        /// <param name="sourceIdentifierId"></param>
        /// <param name="newIdentifierId"></param>
        /// <returns></returns>

        public string ReplaceIdentifierDocument(String sourceIdentifierId, String newIdentifierId)
        {
            string currentPath = Path.Combine(PathToSaveTemporarily, sourceIdentifierId);
            string newPath = Path.Combine(PathToSaveTemporarily, newIdentifierId);

            // Refuses to rename onto an existing batch folder and returns the bare word
            // "directoryexist" instead of JSON.
            if (Directory.Exists(newPath))
            {
                return "directoryexist";
            }

            // The whole folder is renamed before the entities change. If Directory.Move throws,
            // AllFiles keeps the old identifier and paths.
            Directory.Move(currentPath, newPath);

            List<AcquiredFileEntity> nFiles = (AllFiles
                                          .Where(x => sourceIdentifierId.Equals(x.DocumentId, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList());

            foreach (var file in nFiles)
            {
                file.DocumentId = newIdentifierId;
                // The path is rewritten by replacing the old folder path text with the new one.
                // This relies on FullPath having been built from the same PathToSaveTemporarily
                // value.
                file.FullPath = file.FullPath.Replace(currentPath, newPath);
            }

            return JsonConvert.SerializeObject(new { status = "success" });
        }


        /// <summary>
        /// Functions: BreakDocument.
        /// </summary>
        /// <param name="breakBarcode"></param>
        /// <param name="fileId"></param>

        public void BreakDocument(string breakBarcode, Guid fileId)
        {
            // If no entity has this ID, FirstOrDefault yields null and the assignment below throws
            // a NullReferenceException.
            AcquiredFileEntity file = AllFiles.Where(x => x.ID.Equals(fileId)).Select(x => x).FirstOrDefault();

            // A non-empty BreakByBarcode marks this file as a break point. GetBatchesToPreIndex
            // and GetInitialCountBreakFile look for this mark.
            file.BreakByBarcode = breakBarcode;
            // Replaces any detected barcode XML with a marker saying the break was set by hand.
            file.XmlBarcode = "<barcodes type=\"manual\" />";
        }


        /// <summary>
        /// Functions: AddFile.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="completeFilename"></param>
        /// <returns></returns>

        public string AddFile(String documentId, String completeFilename)
        {
            // With isCroped false and no afterFileId, the new file is always appended to the end
            // of AllFiles.
            return AddFile(documentId, completeFilename, false, null);
        }


        /// <summary>
        /// Functions: AddFile.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="completeFilename"></param>
        /// <param name="isCroped"></param>
        /// <param name="afterFileId"></param>
        /// <returns></returns>

        public string AddFile(String documentId, String completeFilename, bool isCroped, string afterFileId)
        {
            AcquiredFileCollection newFile = new AcquiredFileCollection();

            string mainBarcode = string.Empty;
            // The bitmap is opened only to read width, height and pixel format, and the using
            // block releases it. The file must be a readable image, or the constructor throws
            // before anything is added.
            using(Bitmap bmp = new Bitmap(completeFilename))
            {
                // mainBarcode and the break barcode are empty, so an added file never starts as a
                // break point. The crop flag is passed for both boolean slots.
                newFile.Add(documentId, completeFilename, Path.GetFileNameWithoutExtension(completeFilename), Path.GetExtension(completeFilename),
                    mainBarcode, new FileInfo(completeFilename).Length, bmp.Width, bmp.Height, "Recorte (Crop)", GetFileBit(bmp.PixelFormat), String.Empty, string.Empty, 0, isCroped, isCroped, string.Empty, true, InputOrder);
                // InputOrder is shared across adds and replaces, so each new entity gets the next
                // acquisition order number.
                InputOrder++;
                bmp.Dispose();
            }

            // Only a cropped file with a known predecessor is placed mid-list. Every other file
            // goes to the end.
            if (isCroped && !String.IsNullOrEmpty(afterFileId))
            {
                // new Guid throws a FormatException when afterFileId is not a GUID. If no entity
                // has that ID, FirstOrDefault gives 0, so the crop is inserted at position 1.
                int indexAfter = AllFiles.Select((acquiredFileEntity, index) => new
                {
                    acquiredFileEntity,
                    index
                }).Where(x => x.acquiredFileEntity.ID == new Guid(afterFileId)).Select(x => x.index).FirstOrDefault();
                // The collection holds exactly one entity here, so newFile[0] is the file just
                // built.
                AllFiles.Insert(indexAfter + 1, newFile[0]);
            }
            else
            {
                AllFiles.AddRange(newFile);
            }

            // Serializes the one-element collection, so callers receive an array.
            return JsonConvert.SerializeObject(newFile);
        }


        /// <summary>
        /// Functions: ReplaceFile.
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="completeFilename"></param>
        /// <returns></returns>

        public string ReplaceFile(String fileId, string completeFilename)
        {
            // Treats the replacement as not cropped.
            return ReplaceFile(fileId, completeFilename, false);
        }


        /// <summary>
        /// Functions: ReplaceFile.
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="completeFilename"></param>
        /// <param name="isCroped"></param>
        /// <returns></returns>

        public string ReplaceFile(String fileId, string completeFilename, bool isCroped)
        {
            // fileId must parse as a GUID, or the Guid constructor throws before anything changes.
            AcquiredFileEntity fileToReplace = this.GetFile(new Guid(fileId));

            AcquiredFileEntity newFile; int index;
            int filescount = 0;

            using (Image img = Image.FromFile(completeFilename))
            {
                string extension = Path.GetExtension(completeFilename);

                // Only .tif or .tiff files get a page count, read from the first frame dimension.
                // For other formats the count stays 0.
                if (extension.Equals(".tif", StringComparison.CurrentCultureIgnoreCase) || extension.Equals(".tiff", StringComparison.CurrentCultureIgnoreCase))
                {
                    filescount = img.GetFrameCount(new FrameDimension(img.FrameDimensionsList[0]));
                }

                // The replacement inherits the old file's DocumentId and BreakByBarcode, so it
                // stays in the same batch and keeps any break mark. Its barcode XML starts empty.
                newFile = new AcquiredFileEntity(fileToReplace.DocumentId, completeFilename, Path.GetFileNameWithoutExtension(completeFilename), extension,
                    String.Empty, new FileInfo(completeFilename).Length,  img.Width, img.Height, "Recorte (Crop)", GetFileBit(img.PixelFormat), fileToReplace.BreakByBarcode, string.Empty, filescount, isCroped, isCroped, string.Empty, true, InputOrder);
                InputOrder++;
                img.Dispose();
            }

            // Finds the old entry by reference and puts the new one in the same slot, so the order
            // of AllFiles is kept.
            index = AllFiles.FindIndex(x => x == fileToReplace);
            AllFiles.Remove(fileToReplace);
            AllFiles.Insert(index, newFile);

            try
            {
                // The old image is deleted only after the list is updated. A failed delete is
                // ignored, so the replacement still succeeds and the old file may stay on disk.
                if (File.Exists(fileToReplace.FullPath)) File.Delete(fileToReplace.FullPath);
            }
            catch { }

            return JsonConvert.SerializeObject(newFile);
        }


        /// <summary>
        /// Functions: GetBatchesToPreIndex.
        /// </summary>
        /// <param name="identifiers"></param>
        /// <returns></returns>

        public string GetBatchesToPreIndex(string[] identifiers)
        {
            // Each element added is an anonymous object with Identifier and Barcode, serialized
            // together below.
            List<Object> objList = new List<object>();

            for (int i = 0; i < identifiers.Length; i++)
            {
                // Empty or null identifiers are skipped rather than matched against entities with
                // no DocumentId.
                if (!String.IsNullOrEmpty(identifiers[i]))
                {
                    // Each file that has a break barcode becomes
                    // "barcode♥coverBatchId♥coverDocumentId", with an empty part when a cover ID
                    // has no value. For example, barcode A with cover batch 5 and no cover
                    // document gives "A♥5♥".
                    String[] cuts = AllFiles.Where(x => string.Equals(x.DocumentId, identifiers[i], StringComparison.CurrentCultureIgnoreCase) && !String.IsNullOrEmpty(x.BreakByBarcode))
                                            .Select(x => x.BreakByBarcode + "♥" + (x.CoverBatchId.HasValue ? x.CoverBatchId.Value.ToString() : String.Empty) + "♥" + (x.CoverDocucmentId.HasValue ? x.CoverDocucmentId.Value.ToString() : String.Empty)).ToArray();
                    // The pieces are joined with "☺". An identifier with no break barcodes is left
                    // out of the result entirely.
                    if (cuts != null && cuts.Length > 0) objList.Add(new { Identifier = identifiers[i], Barcode = String.Join("☺", cuts) });
                }
            }

            // Adds the local machine name next to the list, under machineId.
            return JsonConvert.SerializeObject(new { batchesToPreIndex = objList, machineId = Environment.MachineName.ToString() });
        }


        /// <summary>
        /// Functions: GetCoversToValidate.
        /// </summary>
        /// <param name="identifiers"></param>
        /// <returns></returns>

        public string GetCoversToValidate(string[] identifiers)
        {
            List<Object> objList = new List<object>();

            for (int i = 0; i < identifiers.Length; i++)
            {
                if (!String.IsNullOrEmpty(identifiers[i]))
                {
                    // Collects the CoverDetails of every file in the batch that has one. Files
                    // without cover details are ignored.
                    object[] objCoversArray = (AllFiles.Where(x => string.Equals(x.DocumentId, identifiers[i], StringComparison.CurrentCultureIgnoreCase) && x.CoverDetails != null).Select(x => x.CoverDetails).ToArray());
                    foreach (var objCover in objCoversArray)
                    {
                        // Each cover is serialized on its own, so Cover is a JSON string nested
                        // inside the outer JSON and must be parsed a second time by the reader.
                        objList.Add(new { Identifier = identifiers[i], Cover = JsonConvert.SerializeObject(objCover) });
                    }
                }
            }

            return JsonConvert.SerializeObject(objList);
        }

        /// <summary>
        /// Functions: ChooseScannerDriver.
        /// </summary>
        /// <returns></returns>

        public string ChooseScannerDriver()
        {
            string result = String.Empty;

            try
            {
                // A new selection form is created on every call and stored in selectScanner, where
                // CloseSelectScanner later finds it.
                selectScanner = new SelectScanner();
                selectScanner.TopMost = true;

                // Get Drivers
                string drivers = string.Empty;
                // The toolkit fills drivers and returns the parsed driver entries. Both are passed
                // to the selection dialog.
                string[] parsedDriver = twainToolKit.GetDrivers(ref drivers);

                // Open Select Source
                List<string> infoDriver = selectScanner.OpenSelectSource(twainToolKit, parsedDriver, drivers, sourceCapture);

                // Picking the scanner that is already in use changes nothing and just returns the
                // driver information.
                if (!string.Equals(selectScanner.ScannerSelected, sourceCapture, StringComparison.CurrentCultureIgnoreCase))
                {
                    // When the dialog was canceled, the current source and its capabilities are
                    // kept.
                    if (!string.Equals("canceled", selectScanner.StatusResult, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // SetScanner reports its outcome through StatusResult, which is checked
                        // right after.
                        selectScanner.SetScanner(selectScanner.ScannerSelected);
                        if (string.Equals("notconnectscanner", selectScanner.StatusResult, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // On "notconnectscanner", sourceCapture is left unchanged and only the
                            // status word is returned, JSON-encoded.
                            result = JsonConvert.SerializeObject(selectScanner.StatusResult);
                        }
                        else
                        {
                            // The new source is recorded before its capabilities are queried. The
                            // reload below must follow the switch, because the old capability
                            // values belong to the previous scanner.
                            sourceCapture = selectScanner.ScannerSelected;

                            // Load Capabilities
                            LoadCapabilities();

                            // Saved settings are applied again only when XmlSetting exists, so
                            // that they reach the new source.
                            if (XmlSetting != null)
                            {
                                // Load Settings
                                LoadSettings(XmlSetting.ToString());
                            }

                            result = JsonConvert.SerializeObject(infoDriver);
                        }
                    }
                    else
                    {
                        result = JsonConvert.SerializeObject(infoDriver);
                    }
                }
                else
                {
                    result = JsonConvert.SerializeObject(infoDriver);
                }
            }
            catch (Exception ex)
            {
                // Every exception is rethrown as a plain Exception whose message holds the full
                // text of the original, so callers cannot catch the original type.
                throw new Exception(ex.ToString());
            }

            return result;
        }



        /// <summary>
        /// Functions: GetDriverScanners.
        /// </summary>
        /// <returns></returns>

        public string GetDriverScanners()
        {
            string result = string.Empty;

            // Get Drivers
            string drivers = string.Empty;
            string[] scanners = null;
            string[] parsedDriver;
            List<string> sourceCollection = new List<string>();

            try
            {
                selectScanner = new SelectScanner();

                // Get Drivers
                parsedDriver = twainToolKit.GetDrivers(ref drivers);

                // Each driver entry is a CSV line. Field 11 of each entry is collected, so every
                // entry must have at least 12 fields or indexing throws.
                foreach (var scanner in parsedDriver)
                {
                    scanners = TWAINCSToolkit.CsvParse(scanner);
                    sourceCollection.Add(scanners[11].ToString());
                }

                // The result is a semicolon-separated string, not JSON, and it is empty when no
                // drivers are found.
                result = String.Join(";", sourceCollection);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return result;
        }


        /// <summary>
        /// Functions: OpenScannerConfig.
        /// </summary>
        /// <param name="scanner"></param>
        /// <returns></returns>

        public string OpenScannerConfig(string scanner)
        {
            string result = string.Empty;
            bool openConnect = false;

            // Sets the shared isSnapShot flag before the configuration dialog opens.
            isSnapShot = true;

            try
            {
                // A connection is opened only when the requested scanner is not the current
                // source.
                if (!string.Equals(sourceCapture, scanner, StringComparison.CurrentCultureIgnoreCase))
                {
                    openConnect = true;
                }

                selectScanner = new SelectScanner();

                string drivers = string.Empty;
                string[] parsedDriver = twainToolKit.GetDrivers(ref drivers);

                result = selectScanner.OpenScannerConfig(scanner, parsedDriver, twainToolKit, openConnect);

                // The requested scanner becomes the current source only when a new connection was
                // asked for and the result is neither "notconnectscanner" nor "operationerror".
                if (openConnect && !string.Equals("notconnectscanner", result, StringComparison.CurrentCultureIgnoreCase) && !string.Equals("operationerror", result, StringComparison.CurrentCultureIgnoreCase))
                {
                    sourceCapture = scanner;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return result;
        }


        /// <summary>
        /// Functions: SaveSnapShot.
        /// </summary>
        /// <returns></returns>

        public string SaveSnapShot()
        {
            string result = String.Empty;
            isSnapShot = true;

            try
            {
                selectScanner = new SelectScanner();

                // Returns whatever text SelectScanner.SaveSnapShot produces from the current
                // toolkit session.
                result = selectScanner.SaveSnapShot(twainToolKit);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return result;
        }


        /// <summary>
        /// Functions: LoadSnapShot.
        /// </summary>
        /// <param name="scanner"></param>
        /// <returns></returns>

        public string LoadSnapShot(string scanner)
        {
            string result = string.Empty;
            isSnapShot = true;
            bool openConnect = false;

            try
            {
                if (!string.Equals(sourceCapture, scanner, StringComparison.CurrentCultureIgnoreCase))
                {
                    openConnect = true;
                }

                // Unlike the other scanner methods, this reuses the existing selection form when
                // there is one.
                if (selectScanner == null)
                {
                    selectScanner = new SelectScanner();
                }

                // Get drivers
                string drivers = string.Empty;
                string[] parsedDriver = twainToolKit.GetDrivers(ref drivers);

                // The buffered snapshot is split at the first "<fenbetoPixelSnap>" marker. For
                // "<caps/><fenbetoPixelSnap>X</fenbetoPixelSnap>", the capabilities part is
                // "<caps/>" and the pixel part is the marked tail. Without the marker, the whole
                // text is capabilities and the pixel part is null.
                int index = string.IsNullOrEmpty(SnapShotXML) ? -1 : SnapShotXML.IndexOf("<fenbetoPixelSnap>");
                string xmlCapabilitiesCustom = index != -1 ? SnapShotXML.Substring(0, index) : SnapShotXML;
                string xmlPixelType = index != -1 ? SnapShotXML.Substring(index) : null;

                string status = selectScanner.LoadSnapShot(xmlCapabilitiesCustom, scanner, parsedDriver, openConnect, twainToolKit);

                // The pixel type is set and the configuration opened only when the snapshot loaded
                // with the exact status "SUCCESS". Any other status is returned as is.
                if (status == "SUCCESS")
                {
                    // Set Pixel Type
                    SetPixelType(xmlPixelType);

                    result = selectScanner.OpenScannerConfig(scanner, parsedDriver, twainToolKit, openConnect);

                    if (openConnect && !string.Equals("notconnectscanner", result, StringComparison.CurrentCultureIgnoreCase) && !string.Equals("operationerror", result, StringComparison.CurrentCultureIgnoreCase))
                    {
                        sourceCapture = scanner;
                    }
                }
                else
                {
                    result = status.ToString();
                }

                // The buffer is cleared after every completed attempt, so the next snapshot starts
                // empty. If an exception is thrown first, the buffer keeps its content.
                SnapShotXML = string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Functions: ConstructureSnapShot.
        /// </summary>
        /// <param name="xml"></param>

        public void ConstructureSnapShot(string xml)
        {
            try
            {
                // Appends one piece of snapshot XML. A caller can send a long snapshot in several
                // calls before LoadSnapShot or ConstructureDictionarySnapShot uses the whole text.
                this.SnapShotXML += xml;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }


        /// <summary>
        /// Functions: ConstructureDictionarySnapShot.
        /// </summary>
        /// <param name="id"></param>

        public void ConstructureDictionarySnapShot(int id)
        {
            try
            {
                // The dictionary is created on first use.
                if (DictionaySnapShotConfig == null)
                {
                    DictionaySnapShotConfig = new Dictionary<int, string>();
                }
                // A snapshot stored again under the same id replaces the earlier one.
                if (!DictionaySnapShotConfig.ContainsKey(id))
                {
                    DictionaySnapShotConfig.Add(id, SnapShotXML);
                }
                else
                {
                    DictionaySnapShotConfig[id] = SnapShotXML;
                }
                // Clears the buffer so the next snapshot's pieces do not join this one.
                SnapShotXML = string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }


        /// <summary>
        /// Functions: SetPixelType.
        /// </summary>
        /// <param name="xml"></param>

        private void SetPixelType(string xml)
        {
            try
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    // Strips the marker tags, leaving only the inner value. A null or empty value
                    // leaves the pixel type unchanged.
                    string xmlVerified = xml.Replace("<fenbetoPixelSnap>", "").Replace("</fenbetoPixelSnap>", "");

                    string value = string.Empty;
                    string outIndicator = string.Empty;

                    if (!string.IsNullOrEmpty(xmlVerified))
                    {
                        // Converts the value into a capability string using capabilityCollection,
                        // which LoadCapabilities must have filled for the current source. It is
                        // then sent with MSG_SET.
                        value = capabilityCollection.GetValueToSetCapability(CAP.ICAP_PIXELTYPE, xmlVerified, ref twainToolKit);
                        twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref value, ref outIndicator);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }


        /// <summary>
        /// Functions: SetAcquireLimit.
        /// </summary>
        /// <param name="quantityAcquire"></param>

        private void SetAcquireLimit(string quantityAcquire)
        {
            try
            {
                if (!string.IsNullOrEmpty(quantityAcquire))
                {
                    string valueInCap = string.Empty;
                    string outIndicator = string.Empty;

                    // "0" is sent as -1, which in TWAIN's CAP_XFERCOUNT means any number of
                    // transfers. Other values are passed through unchanged.
                    valueInCap = capabilityCollection.GetValueToSetCapability(CAP.CAP_XFERCOUNT, (quantityAcquire.Equals("0")) ? "-1" : quantityAcquire, ref twainToolKit);
                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref valueInCap, ref outIndicator);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }


        /// <summary>
        /// Functions: LoadCapabilities.
        /// </summary>

        private void LoadCapabilities()
        {
            // Creates the capability collection
            capabilityCollection = new CapabilityCollection();

            // Queries every CAP enum value in name order. Each query starts with valueInCap
            // holding the capability name, and the toolkit returns the result in the same
            // variable.
            foreach (var capName in Enum.GetValues(typeof(CAP)).Cast<CAP>().OrderBy(x => x.ToString()))
            {
                string valueInCap = capName.ToString();
                string outIndicator = string.Empty;

                // Get capability
                TWAINCSToolkit.STS status = twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_GET", ref valueInCap, ref outIndicator);
                // Capabilities whose query failed are still stored, marked as not successful.
                capabilityCollection.Add(capName, valueInCap, status == TWAINCSToolkit.STS.SUCCESS);
            }
        }


        /// <summary>
        /// Functions: CloseSelectScanner.
        /// </summary>

        public void CloseSelectScanner()
        {
            try
            {
                // Closes the form made by the last scanner call. If none was made, the
                // NullReferenceException is wrapped like any other error.
                selectScanner.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }


        /// <summary>
        /// Functions: GetInitialCountBreakFile
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="breakByFileQuantity"></param>
        /// <returns></returns>

        public int GetInitialCountBreakFile(string documentId, int breakByFileQuantity)
        {
            // A quantity of 0 means no break by count, so the starting count is 0.
            if (breakByFileQuantity == 0) return 0;

            List<AcquiredFileEntity> documentFiles =
                AllFiles.Where(x => documentId.Equals(x.DocumentId, StringComparison.CurrentCultureIgnoreCase))
                         .Select(x => x).ToList();

            // An empty batch starts at quantity − 1.
            if (documentFiles == null || documentFiles.Count == 0) return breakByFileQuantity - 1;

            // skip is positive only when the batch has more files than the quantity, leaving a
            // window of its last breakByFileQuantity files.
            int skip = Math.Max(0, (documentFiles.Count - breakByFileQuantity));

            if (skip > 0)
            {
                List<AcquiredFileEntity> list = documentFiles.Skip(skip).ToList<AcquiredFileEntity>();
                int searchForLastBreak = 0;

                // Finds the first break barcode in the window. With quantity 5 and 8 files, the
                // window holds files 3 to 7, and a break at window position 2 returns 5 − 1 − 2 =
                // 2. With no break in the window, the result is quantity − 1.
                for (int i = 0; i < list.Count; i++)
                {
                    if (!string.IsNullOrEmpty(list[i].BreakByBarcode))
                    {
                        searchForLastBreak = i;
                        break;
                    }
                }

                return breakByFileQuantity - 1 - searchForLastBreak;
            }

            // Reached when the batch has no more files than the quantity. For example, 3 files
            // with quantity 5 gives 2.
            return (documentFiles.Count - 1);
        }


        /// <summary>
        /// Functions: GetSelectedFilesToImport.
        /// </summary>
        /// <returns></returns>

        public String[] GetSelectedFilesToImport()
        {
            // XmlSetting must contain an import element with a multi attribute, or a
            // NullReferenceException is thrown.
            XElement importSetting = XmlSetting.Descendants("import").FirstOrDefault();
            SelectFile = new SelectFileForm();
            SelectFile.TopMost = true;
            // A multi value of exactly "1" allows selecting several files. The chosen paths are
            // returned as given by the dialog.
            return SelectFile.ShowSelectFileDialog(importSetting.Attribute("multi").Value.Equals("1"));
        }
        #endregion
    }
}
