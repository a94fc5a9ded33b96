/*
 * Imports files into a per-document temporary folder and keeps the in-memory AllFiles collection
 * in step with the files on disk. It also loads the XML settings that the other methods read.
 * LoadSettings parses that XML into XmlSetting and sets the save format, the scanner capabilities
 * and the filters, so it has to run before JustImportFile, GetFieldsByRule or ReplaceFile use
 * XmlSetting. JustImportFile copies and registers one file at a time, then starts a filter task
 * and, when barcodes are configured, a barcode task that waits on the filter result. The remaining
 * methods look up, reorder, replace, rename or delete entries in AllFiles by Guid or document id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRARITEC.ImageMan.Commands;
using DRARITEC.ImageMan.Twain;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using System.Collections.Concurrent;
using Fenbeto.Econtent.Ecm.Library.Capture.Helpers;
using System.Drawing.Imaging;
using System.Drawing;
using DRARITEC.ImageMan;
using static Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing;
using DRARITEC.ImageMan.Barcode;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager.Entities;
using static Fenbeto.Econtent.Ecm.Library.Capture.Entities.AcquiredFileEntity;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using DRARITEC.ImageMan.Codecs;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public partial class CaptureActions : IDisposable
    {
        /// <summary>
        /// Resets the per-run state, then handles the first quantityImport files in order. Each
        /// file is copied into PathToSaveTemporarily/documentId and registered in AllFiles. The
        /// filter and barcode tasks it starts are not awaited here; they are only collected in
        /// TaskQueueApplyList and TaskQueueBarcodeList, so the success JSON can return while they
        /// are still running.
        /// </summary>
        public string JustImportFile(string documentId, string[] filesSelected, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int quantityImport, int breakByFileQuantity, bool coverEnable)
        {
            // The lists are replaced rather than cleared, so they hold only the tasks and ids from
            // this call.
            isSnapShot = false;
            StopProcessCapture = false;
            ProcessedFile = new List<Guid>();
            TaskQueueApplyList = new List<Task>();
            TaskQueueBarcodeList = new List<Task>();
            CountFilesBreakQuantity = 0;

            try
            {
                var import = XmlSetting.Descendants("import").FirstOrDefault();
                var barcodeSetting = XmlSetting.Descendants("barcodeSetting").FirstOrDefault();
                // Barcode reading is skipped for every file when there is no barcodeSetting
                // element or it has no barcode descendants.
                bool notVerifyBarcode = barcodeSetting == null || barcodeSetting.Descendants("barcode").Count() == 0;
                string choosenFrames = null;
                XDocument barcodeSettingPass = null;
                List<BarcodeFormat> possibileFormats = null;
                RulesCollection rules = null;
                var rulesExecptionCount = 0;
                // These defaults only matter when barcode reading is on, because NewReadBarcode is
                // never called otherwise.
                var barcodeArea = ImageProcessing.BarcodeArea.Quadrant_0_1_2_3;
                var directionValue = ImageProcessing.Direction.TopDown;

                if (!notVerifyBarcode)
                {
                    // Once barcode elements exist, a frames element with a choosenFrames attribute
                    // is required; without it this throws, and the catch below wraps the error.
                    choosenFrames = barcodeSetting.Descendants("frames").FirstOrDefault().Attribute("choosenFrames").Value;
                    barcodeArea = GetBarcodeArea(choosenFrames);
                    directionValue = GetDirection(direction);
                    // Re-parses the element as a standalone XDocument for the ImageProcessing
                    // helpers that read formats and rules.
                    barcodeSettingPass = XDocument.Parse(barcodeSetting.ToString());
                    possibileFormats = ImageProcessing.GetPossibleFormats(barcodeSettingPass);
                    rules = ImageProcessing.GetRules(barcodeSettingPass);
                    // Counts only the rules whose RuleException is false; that number is passed on
                    // to every NewReadBarcode call.
                    rulesExecptionCount = rules.Where(x => x.RuleException == false).Count();
                }

                // An import element with an applyFilter attribute is required; the value "0" sets
                // noApplyImport, which is passed on to ApplyFilterTask.
                bool noApplyImport = import.Attribute("applyFilter").Value.Equals("0");
                // A single bit-depth command is built from the values LoadSettings read, and it is
                // shared by the filter tasks of all files in this run.
                ModifyBitDepthCommand commandToSave = new ModifyBitDepthCommand();
                commandToSave.BitDepth = this.bitsPixel;
                commandToSave.DitherOption = this.dither;
                commandToSave.PaletteOption = this.palette;

                if (!Directory.Exists(Path.Combine(PathToSaveTemporarily, documentId)))
                {
                    Directory.CreateDirectory(Path.Combine(PathToSaveTemporarily, documentId));
                }

                // A quantityImport of 0 or less imports every selected file; for example, 5 files
                // with quantityImport 3 import only the first 3.
                var filesToImport = quantityImport > 0 ? filesSelected.Take(quantityImport).ToArray() : filesSelected;
                CountFilesBreakQuantity = GetInitialCountBreakFile(documentId, breakByFileQuantity);

                foreach (var file in filesToImport)
                {
                    // The stop flag is checked only between files, so any filter or barcode task
                    // that has already started keeps running.
                    if (this.StopProcessCapture) break;

                    // The outer task is waited on before the next file starts, so the copy, the
                    // InputOrder increment and the list adds happen one file at a time, in
                    // selection order.
                    var task = new Task(() =>
                    {
                        var filepath = Path.Combine(PathToSaveTemporarily, documentId, Path.GetFileName(file));
                        filepath = CheckFilename(filepath);
                        // File.Copy without the overwrite flag throws if the target exists, which
                        // fails the outer task and ends the import through the catch below.
                        System.IO.File.Copy(file, filepath);
                        int img_width = 0;
                        int img_height = 0;
                        // When CanProcess is false the image is never opened, and the entity is
                        // created with a width and height of 0.
                        bool canProcess = CanProcess(filepath, null);
                        if (canProcess)
                        {
                            Bitmap bitmap = new Bitmap(filepath);
                            img_width = bitmap.Width;
                            img_height = bitmap.Height;
                            // Disposing the Bitmap right away releases the lock GDI+ keeps on the
                            // source file before the filter task works on it.
                            bitmap.Dispose();
                        }
                        // The post-increment gives the first file the current InputOrder, which is
                        // 0 after LoadSettings, and then advances the counter for the next file.
                        AcquiredFileEntity importedFile = new AcquiredFileEntity(documentId, img_width, img_height, "IMPORTEDCAPTUREELETRONICSOURCE", filepath, canProcess, true, InputOrder++);
                        AllFiles.Add(importedFile);
                        ProcessedFile.Add(importedFile.ID);
                        // The filter task returns the entity, so the barcode task can get the same
                        // object through Result.
                        var taskApply = Task.Factory.StartNew(() =>
                        {
                            ApplyFilterTask(importedFile, commandToSave, noApplyImport);
                            return importedFile;
                        }, TaskCreationOptions.DenyChildAttach);
                        TaskQueueApplyList.Add(taskApply);

                        if (!notVerifyBarcode)
                        {
                            TaskQueueBarcodeList.Add(Task.Factory.StartNew(() =>
                            {
                                // Reading Result blocks this task until filtering has finished, so
                                // barcodes are read from the filtered file; if the filter failed,
                                // the exception surfaces here wrapped in an AggregateException.
                                var fileToProcessed = taskApply.Result;
                                NewReadBarcode(fileToProcessed,
                                    barcodeArea,
                                    directionValue,
                                    possibileFormats,
                                    rules,
                                    factor,
                                    firstStop,
                                    jumpStart,
                                    jumpEnd,
                                    rulesExecptionCount,
                                    coverEnable);
                                return;
                            }, TaskCreationOptions.DenyChildAttach));
                        }
                    }, TaskCreationOptions.DenyChildAttach);

                    task.Start();
                    // A timeout of -1 waits with no limit; a failure inside the outer task, such
                    // as the copy, is rethrown here as an AggregateException.
                    task?.Wait(-1);
                }
                // Pauses half a second after the last file has been queued; the nested tasks may
                // still be running when the method returns.
                System.Threading.Thread.Sleep(500);

            }
            catch (Exception ex)
            {
                // The full exception text becomes the message of a plain Exception, so the caller
                // loses the original exception type but keeps the trace as text.
                throw new Exception(ex.ToString());
            }

            return JsonConvert.SerializeObject(new ResultMessage<string>("success"));

        }

        /// <summary>
        /// Builds "BARDEF_" plus a timestamp and three uppercased characters from a random file
        /// name. The FFF fraction drops trailing zeros, so 120 ms gives "12" and 0 ms gives
        /// nothing, and the length of the result varies.
        /// </summary>
        private static string GenerateBarcodeBreakQuantity()
        {
            var dateString = DateTime.Now;
            return String.Format("BARDEF_{0}{1}", dateString.ToString("yyyyMMddHHmmssFFF"), Path.GetRandomFileName().Substring(0, 3).ToUpper());
        }

        /// <summary>
        /// Lets the user pick files through the dialog and returns a "NoFile" message when nothing
        /// is chosen. Otherwise it opens the files through OpenFile, marks them as imported and
        /// adds them to AllFiles without running any filter or barcode task. The returned JSON is
        /// the serialized collection.
        /// </summary>
        public string ImportFileWithoutSettings(string documentId)
        {
            AcquiredFileCollection files = new AcquiredFileCollection();

            try
            {
                SelectFile = new SelectFileForm();
                SelectFile.TopMost = true;
                var filesSelected = SelectFile.ShowSelectFileDialog(false);

                if (filesSelected.Length > 0)
                {
                    files = OpenFile(documentId, filesSelected);
                }
                else
                {
                    return JsonConvert.SerializeObject(new ResultMessage<string>("NoFile"));
                }

                files.ForEach(x => x.IsImported = true);
                // Only a non-empty collection is added to AllFiles.
                if (files.Count > 0 )
                {
                    AllFiles.Add(files);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return JsonConvert.SerializeObject(files);
        }

        /// <summary>
        /// Passing null for the limit means the acquire limit comes from the XML.
        /// </summary>
        public void LoadSettings(string xml)
        {
            try
            {
                LoadSettings(xml, null, false);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        public void LoadSettings(string xml, bool loadCaps)
        {
            try
            {
                LoadSettings(xml, null, loadCaps);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// limitAcquireParam, when given, overrides the quantityAcquire value from the XML;
        /// ReplaceFile passes 1, which sends "1" to SetSnapShot or SetCapability.
        /// </summary>
        private void LoadSettings(string xml, int? limitAcquireParam, bool loadCaps)
        {
            try
            {
                // Resetting InputOrder here means order numbers start again at 0 after every
                // settings load, including the reload that ReplaceFile does.
                InputOrder = 0;
                XmlSetting = XDocument.Parse(xml);

                var saveFile = XmlSetting.Descendants("saveFile").FirstOrDefault();

                if (saveFile != null)
                {
                    // When a saveFile element is present, all five attributes are required; a
                    // missing one throws on .Value.
                    this.fileExtension = saveFile.Attribute("extension").Value;
                    this.bitsPixel = Convert.ToInt32(saveFile.Attribute("bitsPixel").Value);
                    this.imageFormat = GetImageFormat(Convert.ToInt32(saveFile.Attribute("format").Value));
                    this.dither = GetDither(Convert.ToInt32(saveFile.Attribute("dither").Value));
                    this.palette = GetPalette(Convert.ToInt32(saveFile.Attribute("palette").Value));
                    this.saveFileAdditionalSetting = saveFile.Descendants("additionalSetting").FirstOrDefault();
                }

                // The limit stays "0" unless limitAcquire is exactly "1" and quantityAcquire is
                // present.
                string quantityLimitAcquire = "0";
                var limitInputFile = XmlSetting.Descendants("limitInputFile").FirstOrDefault();
                if (limitInputFile != null && limitInputFile.Attribute("limitAcquire") != null && limitInputFile.Attribute("quantityAcquire") != null && limitInputFile.Attribute("limitAcquire").Value.Equals("1"))
                {
                    quantityLimitAcquire = limitInputFile.Attribute("quantityAcquire").Value;
                }

                var scanners = XmlSetting.Descendants("scanners").FirstOrDefault();
                if (scanners != null)
                {
                    int snapShot = 0;
                    // Scanners are matched by name against sourceCapture, ignoring case. snapShot
                    // is read only from a scanner that matched this way, so the DEFAULT fallback
                    // below always leaves snapShot at 0.
                    var scannerList = scanners.Elements("scanner").Where(scanner => scanner.Attribute("name").Value.Equals(this.sourceCapture, StringComparison.CurrentCultureIgnoreCase));
                    if (scannerList.Count() != 0)
                    {
                        snapShot = int.Parse(scannerList.FirstOrDefault().Attribute("snapShot").Value);
                    }

                    if (scannerList.Count() == 0)
                    {
                        scannerList = scanners.Elements("scanner").Where(scanner => scanner.Attribute("name").Value.Equals("DEFAULT", StringComparison.CurrentCultureIgnoreCase));
                    }

                    // When neither a named nor a DEFAULT scanner exists, the user interface stays
                    // off, useScannerSetting stays true and no capabilities are applied.
                    XElement capabilitiesSetting = scannerList.FirstOrDefault();
                    bool useScannerSetting = true;
                    userInterfaceCapture = false;
                    XElement capabilities = null;
                    if (capabilitiesSetting != null)
                    {
                        userInterfaceCapture = capabilitiesSetting.Attribute("showUserInterface").Value.Equals("1");
                        useScannerSetting = capabilitiesSetting.Attribute("useScannerSettings").Value.Equals("1");
                        capabilities = capabilitiesSetting.Descendants("capabilities").FirstOrDefault();
                    }

                    // Scanner setup runs only when a driver is online. A snapShot greater than 0
                    // takes the snapshot path; otherwise snapshot mode is cleared and the
                    // capabilities are applied if present.
                    if (this.HasDriveOnline)
                    {
                        if (snapShot > 0)
                        {
                            SetSnapShot(snapShot, limitAcquireParam.HasValue ? limitAcquireParam.Value.ToString() : quantityLimitAcquire);
                        }
                        else
                        {
                            isSnapShot = false;
                            if (capabilities != null)
                            {
                                SetCapability(useScannerSetting, capabilities, limitAcquireParam.HasValue ? limitAcquireParam.Value.ToString() : quantityLimitAcquire);
                            }
                        }
                    }
                            
                    
                }

                // Filters and save settings are loaded whether or not a scanners element exists.
                LoadFilters(this.XmlSetting);
                LoadSaveSettings();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

        }



        /// <summary>
        /// An unknown id returns null here instead of throwing.
        /// </summary>
        public string GetFilePath(Guid fileId)
        {
            var file = GetFile(fileId);
            if (file != null)
            {
                return file.FullPath;
            }
            else
            {
                return null;
            }
        }

        public string GetThumbnailFilePath(Guid fileId)
        {
            // For an unknown id GetFile returns null, and reading ThumbnailFullPath then throws a
            // NullReferenceException.
            return GetFile(fileId).ThumbnailFullPath;
        }

        public AcquiredFileEntity GetFile(Guid fileId)
        {
            AcquiredFileEntity fileToSearch = null;

            try
            {
                // Returns the first entry with a matching ID, or null when there is none.
                fileToSearch = AllFiles.Where(x => x.ID.Equals(fileId)).Select(x => x).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return fileToSearch;
        }

        public AcquiredFileCollection GetFileByIdentifier(string identifier)
        {
            return GetFileByIdentifier(identifier, 0);
        }

        /// <summary>
        /// A limitFiles of 0 means no limit; a positive value keeps the first N matches in AllFiles
        /// order, and a negative value makes Take return nothing.
        /// </summary>
        public AcquiredFileCollection GetFileByIdentifier(string identifier, int limitFiles)
        {
            AcquiredFileCollection files = new AcquiredFileCollection();

            try
            {
                if (limitFiles == 0)
                {
                    files.AddRange(AllFiles.Where(x => x.DocumentId.Equals(identifier, StringComparison.CurrentCultureIgnoreCase)).Select(x => x));
                }
                else
                {
                    files.AddRange(AllFiles.Where(x => x.DocumentId.Equals(identifier, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).Take(limitFiles));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return files;
        }

        public List<Tuple<string, string>> GetOnlyFileFromDocument(string documentId)
        {
            List<Tuple<string, string>> filenameWithOrderList = new List<Tuple<string, string>>();

            try
            {
                // Each tuple is (FullPath, Source) for one file of the document, matched ignoring
                // case, in AllFiles order.
                filenameWithOrderList.AddRange(AllFiles.Where(x => x.DocumentId.Equals(documentId, StringComparison.CurrentCultureIgnoreCase)).Select(x => new Tuple<string, string>(x.FullPath, x.Source)));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return filenameWithOrderList;
        }

        public List<Tuple<string, string>> GetFileByFileIdList(List<string> fileIdList)
        {
            List<Tuple<string, string>> filenameWithOrderList = new List<Tuple<string, string>>();

            try
            {
                // Ids are compared with Guid.ToString(), which is lowercase and hyphenated, so an
                // uppercase or braced id matches nothing and is skipped. The results follow the
                // order of fileIdList; with a duplicated id, IndexOf uses its first position, and
                // each file appears only once.
                filenameWithOrderList.AddRange(AllFiles.Where(x => fileIdList.Contains(x.ID.ToString())).OrderBy(x => fileIdList.IndexOf(x.ID.ToString())).Select(x => new Tuple<string, string>(x.FullPath, x.Source)));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return filenameWithOrderList;
        }

        public string[] GetXmlBarcodeByFileIdList(List<string> fileIdList)
        {
            List<string> XmlBarcodeList = new List<string>();

            try
            {
                // Uses the same matching and ordering as GetFileByFileIdList, returning each
                // file's XmlBarcode instead of its paths.
                XmlBarcodeList.AddRange(AllFiles.Where(x => fileIdList.Contains(x.ID.ToString())).OrderBy(x => fileIdList.IndexOf(x.ID.ToString())).Select(x => x.XmlBarcode));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return XmlBarcodeList.ToArray();
        }

        public IndexFieldDataCollection GetFieldsByRule(string barcode)
        {
            IndexFieldDataCollection indexFieldCollection = new IndexFieldDataCollection();

            var barcodeSetting = XmlSetting.Descendants("barcodeSetting").FirstOrDefault();

            // With no barcodeSetting the result is an empty collection, never null.
            if (barcodeSetting == null)
            {
                return indexFieldCollection;
            }

            indexFieldCollection = ImageProcessing.GetFieldsByRule(barcode, barcodeSetting);

            return indexFieldCollection;

        }

        /// <summary>
        /// Reloads the current settings with an acquire limit of 1, takes one new page for the
        /// file's document and swaps it into the old entry's place in AllFiles. The old image is
        /// then deleted. The returned JSON holds the new file, or is empty when AcquireOne returns
        /// null, in which case nothing is replaced. An unknown fileId throws when DocumentId is
        /// read.
        /// </summary>
        public string ReplaceFile(Guid fileId, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity)
        {
            AcquiredFileCollection files = new AcquiredFileCollection();
            try
            {
                this.LoadSettings(this.XmlSetting.ToString(), 1, false);

                var fileToReplace = GetFile(fileId);
                var newfile = this.AcquireOne(fileToReplace.DocumentId, null, factor, direction, firstStop, jumpStart, jumpEnd, 0, false);

                // The path to delete is chosen before the swap and falls back to NotTreatedImage
                // when FullPath is empty.
                var filepath = string.IsNullOrEmpty(fileToReplace.FullPath) ? fileToReplace.NotTreatedImage : fileToReplace.FullPath;

                if (newfile != null)
                {
                    files.Add(newfile);
                    // The old BreakByBarcode and MainBarcode values carry over, and XmlBarcode is
                    // set to a fixed replace marker instead of a barcode reading; without a break,
                    // both values are cleared.
                    if (!string.IsNullOrEmpty(fileToReplace.BreakByBarcode))
                    {
                        newfile.BreakByBarcode = fileToReplace.BreakByBarcode;
                        newfile.MainBarcode = fileToReplace.MainBarcode;
                        newfile.XmlBarcode = "<barcodes type=\"replace\" />";
                    }
                    else
                    {
                        newfile.BreakByBarcode = string.Empty;
                        newfile.MainBarcode = string.Empty;
                    }
                    this.AllFiles.Replace(fileToReplace, newfile);
                    // Deletion errors are swallowed, so the replacement stands even when the old
                    // file cannot be removed.
                    try { if (System.IO.File.Exists(filepath)) { System.IO.File.Delete(filepath); } } catch { }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return JsonConvert.SerializeObject(files);
        }

        /// <summary>
        /// Keeps the folder and the extension and changes only the base name, so a.tif with newName
        /// "b" becomes b.tif in the same folder. FullPath is updated only after the move succeeds,
        /// and File.Move throws if the target exists.
        /// </summary>
        public void RenameFile(Guid fileId, string newName)
        {
            try
            {
                var file = AllFiles.Where(x => x.ID.Equals(fileId)).Select(x => x).FirstOrDefault();
                string newPath = Path.Combine(Path.GetDirectoryName(file.FullPath), newName + Path.GetExtension(file.FullPath));
                System.IO.File.Move(file.FullPath, newPath);
                file.FullPath = newPath; 
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

        }

        public void RemoveFile(Guid fileId)
        {
            try
            {
                var fileToRemove = GetFile(fileId);

                // An unknown id, or an entry with no FullPath, returns without error and leaves
                // AllFiles unchanged.
                if (fileToRemove == null || string.IsNullOrEmpty(fileToRemove.FullPath))
                {
                    return;
                }

                if (System.IO.File.Exists(fileToRemove.FullPath))
                {
                    System.IO.File.Delete(fileToRemove.FullPath);
                }

                // The entry is removed even when its file was already missing from disk.
                AllFiles.Remove(fileToRemove);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Takes comma-separated Guid strings and removes each file in turn. An empty or malformed
        /// part makes the Guid constructor throw, and an unknown id throws the message below. Files
        /// removed before the failing id stay removed, because nothing is undone.
        /// </summary>
        public void RemoveMultipleFiles(string filesId)
        {
            try
            {
                string[] fileIdList = filesId.Split(',');

                foreach (string strId in fileIdList)
                {
                    if (strId == null) continue;

                    Guid fileId = new Guid(strId);

                    var fileToRemove = GetFile(fileId);

                    if (fileToRemove == null || string.IsNullOrEmpty(fileToRemove.FullPath))
                    {
                        throw new Exception("A identificação de arquivo informado não foi encontrado nos aquivos digitalizado e/ou imporados.");
                    }

                    if (System.IO.File.Exists(fileToRemove.FullPath))
                    {
                        System.IO.File.Delete(fileToRemove.FullPath);
                    }

                    AllFiles.Remove(fileToRemove);
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }



    }
}
