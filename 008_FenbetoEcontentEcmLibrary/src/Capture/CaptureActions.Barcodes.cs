/*
 * Runs a barcode or cover-sheet reading pass over the acquired files of one document and returns
 * the result as JSON. JustReadBarcode drives the pass: it reads the unread files, then hands the
 * processed files to ArrangeCoverFiles, GetBreakFileQuantityList and ReallocateFilesByIdentity,
 * which reassign DocumentId values, mark break barcodes and move files into per-identifier
 * folders. The methods share AllFiles, ProcessedFile, discartedBarcodes and the task queue lists
 * as instance state. ReallocateFilesByIdentity fills IdentifiersXMLRestore, which
 * ReallocateCoverFiles later reads after waiting on TaskQueueReallocateFiles, so a JustReadBarcode
 * call with covers enabled must come first. GetPreviewImagesCapture pages through AllFiles for
 * previews.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DRARITEC.ImageMan.Barcode;
using Newtonsoft.Json;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager.Entities;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public partial class CaptureActions: IDisposable
    {
        /// <summary>
        /// Returns serialized JSON. This is a list of file summaries, the string "isException" when
        /// every unread file failed, or null serialized as "null" when no list was built.
        /// </summary>
        public string JustReadBarcode(string documentId, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable)
        {
            isSnapShot = false;

            // ProcessedFile collects the IDs handled in this call and decides which files are
            // returned; it is replaced with an empty list before returning.
            if (this.ProcessedFile == null)
            {
                this.ProcessedFile = new List<Guid>();
            }

            // Pending apply and barcode tasks are awaited first so that AllFiles and the
            // recognition flags are settled before the unread files are selected.
            if (this.TaskQueueApplyList != null)
            {
                Task.WaitAll(this.TaskQueueApplyList.ToArray());
            }

            if (this.TaskQueueBarcodeList != null)
            {
                Task.WaitAll(this.TaskQueueBarcodeList.ToArray());
            }

            object returnFiles = null;

            List<AcquiredFileEntity> listReturn = null;
            // Picks files not yet recognized whose DocumentId matches documentId
            // case-insensitively and that are not in discartedBarcodes.
            List<AcquiredFileEntity> filesNotRead = AllFiles.Where(x => !x.BarcodeRecognized && documentId.Equals(x.DocumentId, StringComparison.CurrentCultureIgnoreCase) && !this.discartedBarcodes.Contains(x)).Select(x => { return x; }).ToList();
            XElement barcodeSetting = XmlSetting.Descendants("barcodeSetting").FirstOrDefault();

            // With no barcode configuration, only cover-sheet detection is possible, and only when
            // coverEnable is set.
            if (barcodeSetting == null || barcodeSetting.Descendants("barcode").Count() == 0)
            {
                foreach (AcquiredFileEntity tempFile in filesNotRead)
                {
                    Task taskToRead = new Task(() =>
                    {
                        // A cover is looked for only when covers are enabled and CanProcess
                        // accepts the file; a found cover supplies MainBarcode and keeps its XML
                        // in XmlBarcode.
                        if (coverEnable && this.CanProcess(tempFile.FullPath, tempFile.RawImage))
                        {
                            XElement cover = this.GetXMLCover(tempFile.FullPath);
                            if (cover != null)
                            {
                                tempFile.MainBarcode = this.GetCoverIdentifier(tempFile, cover);
                                tempFile.XmlBarcode = cover.ToString();
                            }
                        }

                        // The entity is rewritten with its own current values plus any cover
                        // results, with true in place of one of the existing values.
                        tempFile.Update(tempFile.DocumentId, tempFile.FullPath, tempFile.FileName, tempFile.Extension, tempFile.ThumbnailFullPath, tempFile.Size, tempFile.Width, tempFile.Height, tempFile.Source, tempFile.Bit, tempFile.MainBarcode, tempFile.XmlBarcode, tempFile.PageCount, tempFile.FilterApplied, true, tempFile.CanProcess);

                        if (!ProcessedFile.Contains(tempFile.ID))
                        {
                            ProcessedFile.Add(tempFile.ID);
                        }
                    });

                    // A newly constructed task is in the Created state, so it is started here and
                    // waited on with an infinite timeout. Files are therefore read one at a time,
                    // in list order.
                    if (taskToRead != null && taskToRead.Status != TaskStatus.Running && !taskToRead.IsCompleted && !taskToRead.IsCanceled)
                    {
                        taskToRead.Start();
                        taskToRead.Wait(-1);
                    }
                }

                // With covers enabled, the files after each cover take the cover's DocumentId;
                // otherwise the processed files are returned in AllFiles order.
                if (coverEnable)
                {
                    listReturn = this.ArrangeCoverFiles(documentId);
                }
                else
                {
                    listReturn = this.AllFiles.Where(x => ProcessedFile.Contains(x.ID)).Select(x => { return x; }).ToList();
                }
            }
            else
            {
                // count and isException record the files for which NewReadBarcode returned false;
                // the sequential waits mean the lambdas never update them concurrently.
                bool isException = false;
                int count = 0;
                if (filesNotRead.Count > 0)
                {
                    // The barcodeSetting element must contain a frames element with a
                    // choosenFrames attribute; its value selects the read area.
                    string frames = barcodeSetting.Descendants("frames").FirstOrDefault().Attribute("choosenFrames").Value;

                    var barcodeArea = this.GetBarcodeArea(frames);
                    var directionValue = this.GetDirection(direction);
                    var possibileFormats = BarcodeManager.ImageProcessing.GetPossibleFormats(XDocument.Parse(barcodeSetting.ToString()));
                    var rules = BarcodeManager.ImageProcessing.GetRules(XDocument.Parse(barcodeSetting.ToString()));
                    // Counts the rules whose RuleException is false; NewReadBarcode receives this
                    // count.
                    int rulesExecptionCount = rules.Where(x => !x.RuleException).Count();

                    foreach (var tempFile in filesNotRead)
                    {
                        // In this branch the ID is recorded before reading, so a file that fails
                        // to read is still part of the returned list.
                        if (!ProcessedFile.Contains(tempFile.ID))
                        {
                            ProcessedFile.Add(tempFile.ID);
                        }

                        Task taskToRead = new Task(() =>
                        {
                            if (!NewReadBarcode(tempFile, barcodeArea, directionValue, possibileFormats, rules, factor, firstStop, jumpStart, jumpEnd, rulesExecptionCount, coverEnable))
                            {
                                count++;
                                isException = true;
                            }
                        });

                        if (taskToRead != null && taskToRead.Status != TaskStatus.Running && !taskToRead.IsCompleted && !taskToRead.IsCanceled)
                        {
                            taskToRead.Start();
                            taskToRead.Wait(-1);
                        }
                    }
                }

                // Groups started by discarded barcodes are deleted from disk and from AllFiles
                // before the result list is built.
                RemoveExceptionBarcode();

                // Reports failure only when every unread file failed. Example: with 3 unread files
                // and 3 failures, the result is "isException". With no unread files, count equals
                // 0 but isException stays false, so the list path is taken.
                if (filesNotRead.Count == count && isException)
                {
                    returnFiles = "isException";
                }
                else if (coverEnable)
                {
                    listReturn = this.ArrangeCoverFiles(documentId);
                }
                else
                {
                    listReturn = this.AllFiles.Where(x => ProcessedFile.Contains(x.ID)).Select(x => { return x; }).ToList();
                }
            }

            // A non-zero breakByFileQuantity inserts generated break barcodes every N files.
            if (breakByFileQuantity != 0 && listReturn != null)
            {
                listReturn = this.GetBreakFileQuantityList(documentId, listReturn, breakByFileQuantity, coverEnable);
            }

            if (coverEnable)
            {
                this.TaskQueueReallocateFiles = new List<Task>();
                // The move runs on a task kept in TaskQueueReallocateFiles so that
                // ReallocateCoverFiles can wait for the same work; it is also awaited here before
                // returning.
                this.TaskQueueReallocateFiles.Add(Task.Factory.StartNew(() =>
                {
                    this.ReallocateFilesByIdentity(documentId, listReturn);
                }));
                Task.WaitAll(this.TaskQueueReallocateFiles.ToArray());
            }

            if (listReturn != null)
            {
                returnFiles = listReturn.Select(x => { return new { Id = x.ID, DocumentId = x.DocumentId, File = x.FileName, Size = x.Size, Width = x.Width, Height = x.Height, PageCount = x.PageCount, Source = x.Source, Full_Path = x.FullPath, Color = x.Bit, WithBarcode = x.BreakByBarcode, Details = x.CoverDetails }; }).ToList();
            }

            this.ProcessedFile = new List<Guid>();

            return JsonConvert.SerializeObject(returnFiles);
        }

        /// <summary>
        /// Walks the processed files in AllFiles order. Any file whose DocumentId differs from
        /// identifier starts a group, and later files still carrying identifier take that group's
        /// DocumentId. Example: [X, doc, doc, Y, doc] becomes [X, X, X, Y, Y]. Files before the
        /// first different one keep identifier.
        /// </summary>
        private List<AcquiredFileEntity> ArrangeCoverFiles(string identifier)
        {
            List<AcquiredFileEntity> listReturn = this.AllFiles.Where(x => ProcessedFile.Contains(x.ID)).ToList();
            string attDocumentId = string.Empty;

            foreach (var tempFile in listReturn)
            {
                if (!string.Equals(tempFile.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase))
                {
                    attDocumentId = tempFile.DocumentId;
                }
                else if (!string.IsNullOrEmpty(attDocumentId))
                {
                    tempFile.DocumentId = attDocumentId;
                }
            }

            return listReturn;
        }

        /// <summary>
        /// The counter starts from CountFilesBreakQuantity and counts every file. On the Nth file a
        /// break barcode is generated if none exists and the counter resets. Every other file has
        /// MainBarcode and BreakByBarcode cleared. Example, non-cover with N=3 starting at 0: files
        /// 1 and 2 are cleared and file 3 gets the break.
        /// </summary>
        private List<AcquiredFileEntity> GetBreakFileQuantityList(string identifier, List<AcquiredFileEntity> filesToBreak, int breakByFileQuantity, bool coverEnable)
        {
            if (breakByFileQuantity == 0 || filesToBreak.Count == 0)
            {
                return filesToBreak;
            }

            // If no file in AllFiles still carries identifier, for example after cover
            // reassignment, the first file's DocumentId becomes the starting group.
            if (this.AllFiles.Where(x => string.Equals(identifier, x.DocumentId, StringComparison.CurrentCultureIgnoreCase)).ToList().Count == 0)
            {
                identifier = filesToBreak[0].DocumentId;
            }

            if (coverEnable)
            {
                int countFiles = this.CountFilesBreakQuantity;
                foreach (var tempPage in filesToBreak)
                {
                    countFiles++;
                    // A change of DocumentId starts a new group. That page receives a break
                    // barcode when it has none, and the count restarts from it.
                    if (!string.Equals(tempPage.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (string.IsNullOrEmpty(tempPage.MainBarcode))
                        {
                            tempPage.MainBarcode = GenerateBarcodeBreakQuantity();
                            tempPage.BreakByBarcode = tempPage.MainBarcode;
                        }

                        countFiles = 0;
                        identifier = tempPage.DocumentId;
                    }
                    else if (countFiles == breakByFileQuantity)
                    {
                        if (string.IsNullOrEmpty(tempPage.MainBarcode))
                        {
                            tempPage.MainBarcode = GenerateBarcodeBreakQuantity();
                            tempPage.BreakByBarcode = tempPage.MainBarcode;
                        }

                        countFiles = 0;
                    }
                    else if (tempPage.CoverDetails != null)
                    {
                        countFiles = 0;
                    }
                    else
                    {
                        tempPage.MainBarcode = string.Empty;
                        tempPage.BreakByBarcode = string.Empty;
                    }
                }
            }
            else
            {
                int countFiles = this.CountFilesBreakQuantity;
                foreach (var tempPage in filesToBreak)
                {
                    countFiles++;
                    if (countFiles == breakByFileQuantity)
                    {
                        if (string.IsNullOrEmpty(tempPage.MainBarcode))
                        {
                            tempPage.MainBarcode = GenerateBarcodeBreakQuantity();
                            tempPage.BreakByBarcode = tempPage.MainBarcode;
                        }

                        countFiles = 0;
                    }
                    else
                    {
                        tempPage.MainBarcode = string.Empty;
                        tempPage.BreakByBarcode = string.Empty;
                    }
                }
            }

            return filesToBreak;
        }

        /// <summary>
        /// Moves every file whose DocumentId differs from identifier into
        /// PathToSaveTemporarily/DocumentId. A new folder and a new IdentifiersXMLRestore entry are
        /// made each time the DocumentId changes from the previous moved page, so an identifier
        /// that reappears after another is recorded again.
        /// </summary>
        private void ReallocateFilesByIdentity(string identifier, List<AcquiredFileEntity> filesToReallocate)
        {
            if (filesToReallocate == null || filesToReallocate.Count == 0)
            {
                return;
            }

            this.IdentifiersXMLRestore = new List<string>();

            string identifierToUse1 = string.Empty;
            string newParentDir = string.Empty;

            foreach (var tempPage in filesToReallocate)
            {
                if (!string.Equals(tempPage.DocumentId, identifier, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!string.Equals(tempPage.DocumentId, identifierToUse1, StringComparison.CurrentCultureIgnoreCase))
                    {
                        this.IdentifiersXMLRestore.Add(tempPage.DocumentId);

                        identifierToUse1 = tempPage.DocumentId;
                        newParentDir = Path.Combine(this.PathToSaveTemporarily, identifierToUse1);
                        if (!Directory.Exists(newParentDir))
                        {
                            Directory.CreateDirectory(newParentDir);
                        }
                    }

                    string newFilePath = Path.Combine(newParentDir, tempPage.FileName);

                    // When the name already exists in the target folder, CheckFilename supplies
                    // the path used instead; FullPath is then updated to the moved location.
                    if (File.Exists(newFilePath))
                    {
                        newFilePath = this.CheckFilename(newFilePath);
                    }

                    File.Move(tempPage.FullPath, newFilePath);
                    tempPage.FullPath = newFilePath;
                }
            }
        }

        /// <summary>
        /// Waits for the pending reallocation task. Then, for each restored identifier, it fills
        /// structXml from that identifier's cover XML and saves it as identifier.xml inside the
        /// identifier's folder, replacing any existing file.
        /// </summary>
        public void ReallocateCoverFiles(XElement structXml)
        {
            if (this.TaskQueueReallocateFiles != null)
            {
                Task.WaitAll(this.TaskQueueReallocateFiles.ToArray());
            }

            if (this.IdentifiersXMLRestore == null || this.IdentifiersXMLRestore.Count == 0 || structXml == null)
            {
                return;
            }

            foreach (var tempIdent in this.IdentifiersXMLRestore)
            {
                try
                {
                    // Only the first file of the identifier that has CoverDetails and a non-empty
                    // XmlBarcode is used; identifiers without one are skipped.
                    AcquiredFileEntity acquiredFile = this.AllFiles.Where(x => string.Equals(x.DocumentId, tempIdent, StringComparison.CurrentCultureIgnoreCase) && x.CoverDetails != null).Select(x => { return x; }).FirstOrDefault();
                    if (acquiredFile == null || string.IsNullOrEmpty(acquiredFile.XmlBarcode))
                    {
                        continue;
                    }

                    XElement coverStruct = XElement.Parse(acquiredFile.XmlBarcode);

                    // qd and qf on the cover's batch element give the document and file limits. A
                    // missing element or attribute throws, and the empty catch then skips that
                    // identifier.
                    string documentCover = coverStruct.Element("batch").Attribute("qd").Value;
                    string filesCover = coverStruct.Element("batch").Attribute("qf").Value;

                    // The same structXml instance is overwritten for each identifier before being
                    // saved, so each saved file holds only that identifier's values.
                    structXml.Element("info").Attribute("creationDate").Value = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    structXml.Element("info").Attribute("identification").Value = tempIdent;
                    // An empty or "---" limit is written as "0".
                    structXml.Element("info").Element("limits").Element("document").Value = string.IsNullOrEmpty(documentCover) || string.Equals("---", documentCover) ? "0" : documentCover;
                    structXml.Element("info").Element("limits").Element("files").Value = string.IsNullOrEmpty(filesCover) || string.Equals("---", filesCover) ? "0" : filesCover;

                    string savePath = Path.Combine(this.PathToSaveTemporarily, tempIdent, tempIdent + ".xml");
                    if (File.Exists(savePath))
                    {
                        File.Delete(savePath);
                    }

                    structXml.Save(savePath);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Skips the first indexPreview files, then returns the positions startIndex through
        /// endIndex inclusive, counted from there. Index is 1-based in that window. Example:
        /// indexPreview 10, startIndex 0 and endIndex 4 give AllFiles[10..14] with Index 1 to 5.
        /// </summary>
        public string GetPreviewImagesCapture(int indexPreview, int startIndex, int endIndex)
        {
            string filesReturn = string.Empty;
            try
            {
                filesReturn = JsonConvert.SerializeObject(this.AllFiles.Select((item, index) => new { item = item, index = index }).Where(x => x.index >= indexPreview).Select((item, index) => new { item = item.item, index = index }).Where(x => x.index >= startIndex && x.index <= endIndex).Select(x => new { Id = x.item.ID, Index = x.index + 1, CanProcess = x.item.CanProcess, FilterApplied = x.item.FilterApplied }).ToList());
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message is the full text of
                // the original exception.
                throw new Exception(ex.ToString());
            }

            return filesReturn;
        }

        /// <summary>
        /// For each discarded file, deletes and removes the run from its position up to the next
        /// file with a MainBarcode, then empties discartedBarcodes.
        /// </summary>
        private void RemoveExceptionBarcode()
        {
            bool first = true;
            foreach (var excp in this.discartedBarcodes)
            {
                // A discarded file not found in AllFiles yields index 0 from FirstOrDefault.
                int market = this.AllFiles.Select((value, index) => new { value, index }).Where(x => x.value == excp).Select(x => x.index).FirstOrDefault();
                // The offset is counted from the discarded file itself. Example: discarded at 4
                // and next barcode at 7 gives offset 3, so files 4 to 6 are removed.
                int next2 = this.AllFiles.Skip(market).Select((value, index) => new { value, index }).Where(x => !string.IsNullOrEmpty(x.value.MainBarcode)).Select(x => x.index).FirstOrDefault();
                // An offset of 0, whether because no later barcode exists or because the discarded
                // file itself has a MainBarcode, is replaced by the count to the end of the list.
                if (next2 == 0)
                {
                    next2 = this.AllFiles.Count() - market;
                }

                // Index 0 is handled only for the first discarded entry; later entries resolving
                // to 0 are skipped.
                if (first || market != 0)
                {
                    foreach(var tempExecpFiles in ((List<AcquiredFileEntity>)AllFiles).GetRange(market, next2))
                    {
                        if (File.Exists(tempExecpFiles.FullPath))
                        {
                            File.Delete(tempExecpFiles.FullPath);
                        }
                    }

                    this.AllFiles.RemoveRange(market, next2);
                    first = false;
                }
            }

            this.discartedBarcodes = new AcquiredFileCollection();
        }

        /// <summary>
        /// Returns the cover XML found by FindCover. An empty result or malformed XML returns null,
        /// and any other exception propagates to the caller.
        /// </summary>
        private XElement GetXMLCover(string fullPath, Bitmap rawImage = null)
        {
            XElement cover = null;
            try
            {
                string coverString = BarcodeManager.ImageProcessing.FindCover(fullPath, rawImage);
                if (!string.IsNullOrEmpty(coverString))
                {
                    cover = XElement.Parse(coverString);
                }
            }
            catch (System.Xml.XmlException)
            {
                cover = null;
            }

            return cover;
        }
    }
}
