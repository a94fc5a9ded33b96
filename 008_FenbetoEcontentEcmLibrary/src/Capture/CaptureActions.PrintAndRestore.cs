/*
 * Handles printer choice, printing and the intake of restored files for the capture workflow.
 * SelectDriverPrint opens a printer dialog and keeps it in the selectPrint field. SendToPrint
 * later reads the chosen printer name from that field, so SelectDriverPrint must run first.
 * AddFileRestored measures a file and, when CanProcess allows, reads its pixel size and bit depth
 * through GetFileBit. It then appends the file to AllFiles under the running InputOrder, and
 * CleanFilesList swaps in an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using Fenbeto.Econtent.Ecm.Library.Capture.Helpers;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using Fenbeto.Security;
using System.Windows.Forms;
using DRARITEC.ImageMan.Codecs;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager.Entities;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using TWAINWorkingGroup.TWAIN;
using System.Web;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public partial class CaptureActions : IDisposable
    {
        /// <summary>
        /// Maps a GDI+ pixel format to the bit depth stored with each file, with several formats
        /// sharing one depth; for example, all three 32bpp variants give 32. Any format not listed
        /// falls to the default value.
        /// </summary>
        private int GetFileBit(PixelFormat pixelFormat)
        {
            var fileBit = 0;

            switch (pixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                    fileBit = 1;
                    break;
                case PixelFormat.Format4bppIndexed:
                    fileBit = 4;
                    break;
                case PixelFormat.Format8bppIndexed:
                    fileBit = 8;
                    break;
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                case PixelFormat.Format16bppArgb1555:
                case PixelFormat.Format16bppGrayScale:
                    fileBit = 16;
                    break;
                case PixelFormat.Format24bppRgb:
                    fileBit = 24;
                    break;
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppArgb:
                    fileBit = 32;
                    break;
                case PixelFormat.Format48bppRgb:
                case PixelFormat.Format64bppPArgb:
                case PixelFormat.Format64bppArgb:
                    fileBit = 64;
                    break;
                default:
                    fileBit = 65;
                    break;
            }
            return fileBit;
        }

        /// <summary>
        /// Returns "" when the user picks no printer, otherwise the list from the dialog serialized
        /// as a JSON array. Any failure is rethrown as a plain Exception whose message is the full
        /// text of the original, stack trace included.
        /// </summary>
        public string SelectDriverPrint()
        {
            List<string> chkarrPrinter = new List<string>();
            try
            {
                // The dialog object is kept in a field because SendToPrint reads its
                // SelectedPrinterName afterwards.
                selectPrint = new SelectPrint();
                chkarrPrinter = selectPrint.OpenSelectPrint();
                if (String.IsNullOrEmpty(selectPrint.SelectedPrinterName))
                {
                    return "";
                }
            }
            catch (Exception ex1) { throw new Exception(ex1.ToString()); }

            return Newtonsoft.Json.JsonConvert.SerializeObject(chkarrPrinter);
        }

        public void SendToPrint(string url)
        {
            try
            {
                // The print copy is fetched from the same address with every "document.pdf"
                // replaced by "print.pdf". Only the message of a failure survives the rethrow.
                PreIndexHelper.SendToPrint(url.Replace("document.pdf", "print.pdf"), selectPrint.SelectedPrinterName);
            }
            catch (Exception ex1) { throw new Exception(ex1.Message); }
        }

        /// <summary>
        /// Registers one restored file under documentId. Size comes from disk, while pixel data
        /// comes only from files CanProcess accepts; other files go in with zero width, height and
        /// bit depth.
        /// </summary>
        public void AddFileRestored(string documentId, string fullPath)
        {
            var filename = Path.GetFileName(fullPath);
            var extension = Path.GetExtension(fullPath);
            var mimeType = string.Empty;
            var fileSize = new FileInfo(fullPath).Length;
            var filedatehash = string.Empty;
            var resolutionX = 0;
            var resolutionY = 0;
            var fileBit = 0;
            var ActiveStatus = string.Empty;
            var SourceIdentifierCode = string.Empty;
            var SortOrder = 1;
            bool SoftDeleteStatus = true;
            bool IsModified = false;
            var SourceIdentifierId = string.Empty;
            var canProcess = CanProcess(fullPath);
            if (canProcess)
            {
                try
                {
                    using (var img = System.Drawing.Image.FromFile(fullPath))
                    {
                        // Despite the names, these hold the pixel width and height of the image,
                        // not its DPI.
                        resolutionX = img.Width;
                        resolutionY = img.Height;
                        fileBit = GetFileBit(img.PixelFormat);
                        img.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // A file that CanProcess accepts but that fails to load as an image is deleted
                    // from disk and never added, so InputOrder does not advance for it.
                    File.Delete(fullPath);
                    return;
                }


            }

            // Every entry gets SortOrder 1, SoftDeleteStatus true and IsModified false. InputOrder
            // is incremented after each add, so files receive consecutive order numbers in arrival
            // order.
            AllFiles.Add(documentId, fullPath, filename, extension, mimeType, fileSize, resolutionX, resolutionY,
                filedatehash, fileBit, ActiveStatus, SourceIdentifierCode, SortOrder, SoftDeleteStatus, IsModified,
                SourceIdentifierId, canProcess, InputOrder);
            InputOrder++;
        }

        public void CleanFilesList()
        {
            // Replaces the collection instead of clearing it; InputOrder is not reset here.
            AllFiles = new AcquiredFileCollection();
        }

    }
}
