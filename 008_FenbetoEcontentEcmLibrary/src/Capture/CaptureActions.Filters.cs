/*
 * Runs the filter and format-conversion step for the acquired images of one document.
 * NewApplyFilter takes a snapshot of the document's unfiltered entries from AllFiles and builds
 * one bit-depth command from the bitsPixel, dither and palette fields. It then runs
 * ApplyFilterTask for each entry as a task that is started and awaited before the next one begins.
 * ApplyFilterTask keeps the untreated file as it is, re-encodes it through a Viewer, or saves its
 * bitmap straight to the target format; it then updates, splits or removes entries in AllFiles.
 * ValidateTifBitPixelToApplyCommand decides when an already low-depth TIFF skips the bit-depth
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using DRARITEC.ImageMan;
using DRARITEC.ImageMan.Codecs;
using DRARITEC.ImageMan.Commands;
using DRARITEC.ImageMan.Twain;
using DRARITEC.ImageMan.Winforms;
using Newtonsoft.Json;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using Fenbeto.Econtent.Ecm.Library.Capture.Helpers;
using Fenbeto.Security;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public partial class CaptureActions : IDisposable
    {
        /// <summary>
        /// Processes one acquired entry into the target format held in fileExtension and records
        /// the result on the entry or in AllFiles. The value returned by ApplyFilters, or the
        /// filter with Id 7, sets a minimum size. When that minimum is positive, output smaller
        /// than it is deleted and its entry is dropped from AllFiles.
        /// </summary>
        private void ApplyFilterTask(AcquiredFileEntity tempFile, ModifyBitDepthCommand commandToSave, bool noApplyImport)
        {
            // The viewer is created outside the try block so that the catch block and the final
            // lines can both dispose it.
            Viewer v = new Viewer();
            try
            {
                string originalName = Path.GetFileName(tempFile.NotTreatedImage);

                // Entries that cannot be processed keep their untreated path and get a page count
                // of 0, with no file being written.
                if (!tempFile.CanProcess)
                {
                    var fileInfoNotProcessed = new FileInfo(tempFile.NotTreatedImage);

                    if (tempFile.IsImported)
                    {
                        // Assigning Archive replaces every other attribute flag on the file, so
                        // flags such as ReadOnly are cleared.
                        fileInfoNotProcessed.Attributes = FileAttributes.Archive;
                    }

                    tempFile.Update(tempFile.DocumentId, tempFile.NotTreatedImage, originalName, fileExtension, tempFile.ThumbnailFullPath, fileInfoNotProcessed.Length, tempFile.Width, tempFile.Height, tempFile.Source, bitsPixel, tempFile.MainBarcode, tempFile.XmlBarcode, 0, true, false, tempFile.CanProcess);
                }
                else
                {
                    long importLength = 0;
                    if (tempFile.IsImported)
                    {
                        var fileInfoImpossed = new FileInfo(tempFile.NotTreatedImage);

                        fileInfoImpossed.Attributes = FileAttributes.Archive;
                        // The length is read here so that the no-filter import branch below can
                        // record it without opening the file again.
                        importLength = fileInfoImpossed.Length;
                    }

                    var NumberOfPages = 0;
                    var originalExt = Path.GetExtension(tempFile.NotTreatedImage);
                    var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(tempFile.NotTreatedImage);
                    
                    // Imported files are left untouched when the import setting switches filtering
                    // off; only their page count is measured.
                    if (tempFile.IsImported && noApplyImport)
                    {
                        // Lowercasing together with a case-insensitive IndexOf also matches
                        // ".tiff", and only TIFF sources get a real page count; other formats keep
                        // 0.
                        if (originalExt.ToLowerInvariant().IndexOf(".tif", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        {
                            using (Image img = Image.FromFile(tempFile.NotTreatedImage))
                            {
                                NumberOfPages = img.GetFrameCount(FrameDimension.Page);

                                img.Dispose();
                            }
                        }

                        tempFile.Update(tempFile.DocumentId, tempFile.NotTreatedImage, originalName, fileExtension, tempFile.ThumbnailFullPath, importLength, tempFile.Width, tempFile.Height, tempFile.Source, bitsPixel, tempFile.MainBarcode, tempFile.XmlBarcode, NumberOfPages, true, false, tempFile.CanProcess);
                    }
                    else
                    {
                        // The new name adds 13 digits of month, day, hour, minute, second and
                        // millisecond. For example, scan01.bmp with fileExtension "jpg" becomes
                        // scan01_ plus those digits plus ".jpg", placed under
                        // PathToSaveTemporarily in a folder named by the DocumentId.
                        originalName = string.Format("{0}_{1}.{2}", fileNameWithoutExtension, DateTime.Now.ToString("MMddHHmmssfff"), fileExtension);

                        var newTempFile = Path.Combine(PathToSaveTemporarily, tempFile.DocumentId, originalName);
                        newTempFile = CheckFilename(newTempFile);
                        tempFile.FullPath = newTempFile;
                        // Holds the unprefixed path. The untreated source is deleted later only
                        // when its path differs from this one.
                        string virtualPathOfAcquire = newTempFile;

                        long fileLength = 0;
                        // Filter Id 7 is excluded here because it is handled as a size limit in
                        // the direct-save branch. Any other enabled filter, or an imported file,
                        // sends the image through the viewer.
                        if (filters.Where(x => x.Id != 7 && x.Enable).Select(x => x).Count() > 0 || tempFile.IsImported)
                        {
                            // The I- prefix marks output written through the viewer, and the F-
                            // prefix in the other branch marks output written straight from the
                            // bitmap.
                            newTempFile = Path.Combine(Path.GetDirectoryName(newTempFile), "I-" + Path.GetFileName(newTempFile));

                            if (tempFile.RawImage != null)
                            {
                                v.Images.Add(new ImImage(tempFile.RawImage));
                            }
                            else
                            {
                                v.Load(tempFile.NotTreatedImage);
                            }

                            // The second argument is whether InputOrder is even. For example, an
                            // InputOrder of 4 passes true and 5 passes false.
                            fileLength = ApplyFilters(ref v, tempFile.InputOrder % 2 == 0, tempFile.IsImported);

                            NumberOfPages = v.Images.Count;
                            // Conversion is considered for imported files, for a nonzero
                            // CapturePixelType, or when the target depth is not 1. It is then
                            // skipped for TIFFs that are already indexed at low depth, and images
                            // of depth 1 are never converted. Only the viewer's current image is
                            // converted.
                            if (tempFile.IsImported || CapturePixelType != 0 || commandToSave.BitDepth != 1)
                            {
                                if (ValidateTifBitPixelToApplyCommand(originalExt, tempFile.NotTreatedImage, tempFile.RawImage) == false)
                                {
                                    if (v.Images.CurrentImage.BitDepth > 1)
                                    {
                                        v.Images.CurrentImage = commandToSave.Process(v.Images.CurrentImage);
                                    }
                                }
                            }

                            if (string.Equals(fileExtension, "jpg", StringComparison.CurrentCultureIgnoreCase))
                            {
                                var jpgEncoder = new JpgEncoder();
                                // Settings are looked up by their name attribute, ignoring case. A
                                // missing item yields 0 through FirstOrDefault, and a non-numeric
                                // value makes int.Parse throw.
                                jpgEncoder.Smoothing = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("smoothing", StringComparison.CurrentCultureIgnoreCase)).Select(item => int.Parse(item.Attribute("value").Value)).FirstOrDefault();
                                jpgEncoder.LossyQuality = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("lossyQuality", StringComparison.CurrentCultureIgnoreCase)).Select(item => int.Parse(item.Attribute("value").Value)).FirstOrDefault();



                                // The insertion index for extra pages; it stays 0 for single-page
                                // images, where no insertion happens.
                                var id = 0;

                                if (v.Images.Count > 1)
                                {
                                    // Extra pages are inserted right after the original entry. For
                                    // example, an entry at index 2 with three pages gives id 3, so
                                    // page 1 goes to index 3 and page 2 to index 4.
                                    id = AllFiles.FindIndex(x => x == tempFile) + 1;
                                }

                                for (int i = 0; i < v.Images.Count; i++)
                                {
                                    // Every page after the first gets its path from CheckFilename
                                    // again, instead of saving straight over the previous page's
                                    // path.
                                    if (i > 0)
                                        newTempFile = CheckFilename(newTempFile);
                                    v.Save(newTempFile, i, 1, jpgEncoder);

                                    var fileInfo = new FileInfo(newTempFile);

                                    // For example, with a minimum of 5000 bytes, a page saved at
                                    // 3200 bytes is deleted and skipped.
                                    if (fileLength > 0 && fileLength > fileInfo.Length)
                                    {
                                        if (File.Exists(newTempFile))
                                        {
                                            File.Delete(newTempFile);
                                        }

                                        // If the first page is dropped, the original entry leaves
                                        // AllFiles. Decrementing id lets the following pages take
                                        // its slot instead of landing one place too far.
                                        if (i == 0 && AllFiles.Remove(tempFile))
                                            id--;
                                        continue;
                                    }

                                    if (v.Images.Count > 1 && i > 0)
                                    {

                                        // Each extra page becomes its own entry with the current
                                        // InputOrder, which is then incremented so that later
                                        // entries stay in sequence.
                                        AllFiles.Insert(id++, new AcquiredFileEntity(tempFile.DocumentId, newTempFile, Path.GetFileName(newTempFile), fileExtension, tempFile.ThumbnailFullPath, fileInfo.Length, v.Images[i].Width, v.Images[i].Height, tempFile.Source, bitsPixel, tempFile.MainBarcode, tempFile.XmlBarcode, 0, true, false, string.Empty, true, InputOrder));
                                        InputOrder++;
                                    }
                                    else
                                    {
                                        // The first page, or the only page, is written back into
                                        // the original entry.
                                        tempFile.Update(tempFile.DocumentId, newTempFile, originalName, fileExtension, tempFile.ThumbnailFullPath, fileInfo.Length, v.Images[i].Width, v.Images[i].Height, tempFile.Source, bitsPixel, tempFile.MainBarcode, tempFile.XmlBarcode, 0, true, false, true);
                                    }
                                }

                                // The untreated source is removed once the filtered copy exists.
                                // Because the new path carries a prefix, this comparison keeps the
                                // source only if it already sits at the unprefixed path.
                                if (!string.Equals(tempFile.NotTreatedImage, virtualPathOfAcquire, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (File.Exists(tempFile.NotTreatedImage))
                                    { 
                                        File.Delete(tempFile.NotTreatedImage);
                                    }
                                }
                            }
                            else
                            {
                                if (string.Equals(fileExtension, "pdf", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    var pdfEncoder = new PdfEncoder();
                                    pdfEncoder.Compression = GetPdfCompression(saveFileAdditionalSetting);
                                    // The lossy quality setting only matters when the configured
                                    // PDF compression is JpegLossy.
                                    if (pdfEncoder.Compression.Equals(PdfCompression.JpegLossy))
                                    {
                                        pdfEncoder.JpegLossyQuality = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("lossyQuality", StringComparison.CurrentCultureIgnoreCase)).Select(item => int.Parse(item.Attribute("value").Value)).FirstOrDefault();
                                    }

                                    v.Save(newTempFile, pdfEncoder);
                                }
                                else if (string.Equals(fileExtension, "tif", StringComparison.CurrentCultureIgnoreCase) || string.Equals(fileExtension, "tifr", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    var tifEncoder = new TifEncoder();
                                    tifEncoder.Compression = GetTiffCompression(saveFileAdditionalSetting);
                                    v.Save(newTempFile, tifEncoder);
                                }

                                FileInfo info = new FileInfo(newTempFile);

                                if (!string.Equals(tempFile.NotTreatedImage, virtualPathOfAcquire, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (File.Exists(tempFile.NotTreatedImage))
                                    {
                                        File.Delete(tempFile.NotTreatedImage);
                                    }
                                }

                                // Unlike the JPEG branch, the whole multi-page output is checked
                                // as a single file, and the entry is removed as a unit.
                                if (fileLength > 0 && fileLength > info.Length)
                                {
                                    if (File.Exists(newTempFile))
                                    {
                                        File.Delete(newTempFile);
                                    }

                                    AllFiles.Remove(tempFile);
                                }
                                else
                                {
                                    tempFile.Update(tempFile.DocumentId, newTempFile, originalName, fileExtension, tempFile.ThumbnailFullPath, info.Length, v.Images.CurrentImage.Width, v.Images.CurrentImage.Height, tempFile.Source, bitsPixel, tempFile.MainBarcode, tempFile.XmlBarcode, NumberOfPages, true, false, tempFile.CanProcess);
                                }
                            }

                            // The bitmap is refreshed only for entries that already carried one,
                            // so entries loaded from disk stay without a bitmap.
                            if (tempFile.RawImage != null)
                            {
                                tempFile.RawImage = v.Images.CurrentImage.GetBitmapImage();
                            }
                        }
                        else
                        {
                            newTempFile = Path.Combine(Path.GetDirectoryName(newTempFile), "F-" + Path.GetFileName(newTempFile));

                            // This branch saves from RawImage with the GDI+ codec fields, so the
                            // entry must carry a bitmap here.
                            switch (fileExtension)
                            {
                                case "tif":
                                case "tifr":
                                    tempFile.RawImage.Save(newTempFile, tifCodecInfo, tifEncoderParameters);
                                    break;
                                case "jpg":

                                    if (isGrayScale)
                                    {
                                        // In grayscale mode the bitmap is reduced to 8 bits per
                                        // pixel before it is saved as JPEG.
                                        tempFile.RawImage = ImageProcessor.CopyToBpp(tempFile.RawImage, 8);
                                    }
                                    
                                    tempFile.RawImage.Save(newTempFile, jpegImageCodecInfo, jpgEncoderParameters);
                                    
                                    break;
                                case "pdf":
                                    // PDF output still needs the viewer's encoder, so the bitmap
                                    // is wrapped as a single viewer page.
                                    v.Images.Add(new ImImage(tempFile.RawImage));

                                    NumberOfPages = v.Images.Count;
                                    if (tempFile.IsImported || CapturePixelType != 0 || commandToSave.BitDepth != 1)
                                    {
                                        if (ValidateTifBitPixelToApplyCommand(originalExt, tempFile.NotTreatedImage, tempFile.RawImage) == false)
                                        {
                                            // Unlike the viewer branch, this conversion has no
                                            // check that the image depth is above 1.
                                            v.Images.CurrentImage = commandToSave.Process(v.Images.CurrentImage);
                                        }
                                    }

                                    var pdfEncoder = new PdfEncoder();
                                    pdfEncoder.Compression = GetPdfCompression(saveFileAdditionalSetting);
                                    if (pdfEncoder.Compression.Equals(PdfCompression.JpegLossy))
                                    {
                                        pdfEncoder.JpegLossyQuality = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("lossyQuality", StringComparison.CurrentCultureIgnoreCase)).Select(item => int.Parse(item.Attribute("value").Value)).FirstOrDefault();
                                    }

                                    v.Save(newTempFile, pdfEncoder);

                                    break;
                            }

                            // Filter 7 supplies the minimum size checked after the direct save.
                            var additional = filters.Where(x => x.Id == 7 && x.Enable).Select(x => x).FirstOrDefault();

                            var saveAfterReduce = new FileInfo(newTempFile);

                            if (!string.Equals(tempFile.NotTreatedImage, virtualPathOfAcquire, StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (File.Exists(tempFile.NotTreatedImage))
                                {
                                    File.Delete(tempFile.NotTreatedImage);
                                }
                            }

                            if (additional != null)
                            {
                                // The limit comes from the value attribute of the first item
                                // element in the filter's settings. For example, a max of 10240
                                // with an 8000-byte file deletes the file and drops the entry.
                                var max = int.Parse(additional.AdditionalSetting.Elements("item").FirstOrDefault().Attribute("value").Value);

                                if (max > 0 && max > saveAfterReduce.Length)
                                {
                                    saveAfterReduce = null;
                                    File.Delete(newTempFile);
                                    AllFiles.Remove(tempFile);
                                }
                            }

                            // saveAfterReduce is null only when the file was just discarded, so
                            // the entry is updated only when its output survived.
                            if (saveAfterReduce != null)
                                tempFile.UpdateFullPath(newTempFile, Path.GetFileName(newTempFile), saveAfterReduce.Length, true);
                        }

                        if (v.Images.Count > 0)
                        {
                            // The current image is disposed first. The collection is then set to
                            // dispose its images and is cleared, so no bitmap handles stay open
                            // once the viewer is released.
                            v.Images.CurrentImage.Dispose();
                            v.Images.AutoDispose = true;
                            v.Images.Dispose();
                            v.Images.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The viewer is released before rethrowing, and throw keeps the original stack
                // trace.
                v.Dispose();
                throw;
            }

            v.Refresh();
            v.Dispose();
            v = null;
        }

        /// <summary>
        /// Returns true only when the source extension contains ".tif" and the target is "tif". In
        /// addition, bitsPixel must be 1 or 4 and the image must already be 1, 4 or 8 bpp indexed.
        /// True tells callers to skip the bit-depth command. For example, an 8 bpp indexed .tiff
        /// source with a target of 1 bit returns true.
        /// </summary>
        private bool ValidateTifBitPixelToApplyCommand(string originalExt, string imagePath, Bitmap rawImage)
        {
            bool result = false;
            if (originalExt.ToLowerInvariant().IndexOf(".tif", StringComparison.CurrentCultureIgnoreCase) >= 0
                && string.Equals(fileExtension, "tif", StringComparison.CurrentCultureIgnoreCase))
            {
                if (bitsPixel == 1 || bitsPixel == 4)
                { 
                    // The bitmap is cloned because the using block disposes the image, and the
                    // caller's RawImage must stay usable.
                    using (Image img = rawImage == null ? new Bitmap(imagePath) : (Bitmap)rawImage.Clone())
                    {
                        switch (img.PixelFormat)
                        {
                            case PixelFormat.Format1bppIndexed:
                            case PixelFormat.Format4bppIndexed:
                            case PixelFormat.Format8bppIndexed:
                                result = true;
                                break;
                            default:
                                result = false;
                                break;
                        }
                        img.Dispose();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies filters to every entry of the given document that has not yet been filtered. It
        /// returns an anonymous object whose code is "success"; any failure surfaces as an
        /// exception.
        /// </summary>
        private object NewApplyFilter(string documentId)
        {
            var result = new object();

            try
            {
                if (string.IsNullOrEmpty(fileExtension))
                {
                    throw new Exception("File extension was not informed.");
                }

                if (TaskQueueApplyList != null)
                {
                    // Tasks queued by earlier calls must finish first, so that the snapshot below
                    // sees their results.
                    Task.WaitAll(TaskQueueApplyList.ToArray(), -1);
                }

                // ToList takes a snapshot, so the insertions and removals ApplyFilterTask makes in
                // AllFiles do not disturb this loop.
                List<AcquiredFileEntity> newTempAll = AllFiles.Where(x => x.FilterApplied == false && documentId.Equals(x.DocumentId, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList();

                // XmlSetting must contain an import element with an applyFilter attribute; the
                // value "0" turns off filtering for imported files.
                var noApplyImport = XmlSetting.Descendants("import").FirstOrDefault().Attribute("applyFilter").Value.Equals("0");

                // A single command instance is shared by every file of this call.
                ModifyBitDepthCommand commandToSave = new ModifyBitDepthCommand();
                commandToSave.BitDepth = bitsPixel;
                commandToSave.DitherOption = dither;
                commandToSave.PaletteOption = palette;

                foreach (var tempFile in newTempAll)
                {
                    var task = new Task(() =>
                    {
                        ApplyFilterTask(tempFile, commandToSave, noApplyImport);
                    });

                    if (TaskQueueApplyList != null)
                    {
                        TaskQueueApplyList.Add(task);
                    }

                    // A newly constructed task is in the Created state, so it is started here and
                    // awaited at once. As a result, files are processed one after another in
                    // snapshot order.
                    if (task != null && task.Status != TaskStatus.Running && !task.IsCompleted && !task.IsCanceled)
                    {
                        task.Start();
                        task.Wait(-1);
                    }
                }
            }
            catch (Exception ex)
            {
                // The new exception carries the full text of the original, stack trace included,
                // as its message, but not its type.
                throw new Exception(ex.ToString());
            }

            Task.WaitAll(TaskQueueApplyList.ToArray(), -1);

            Thread.Sleep(100);

            result = new { code = "success" };

            return result;
        }
    }
}
