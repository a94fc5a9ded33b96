/*
 * Turns capture settings and scanned images into processing decisions for one page at a time.
 * Settings come from XML: string or integer codes map to ImageMan enums for barcode direction,
 * area, TIFF/JPEG/PDF encoding, palette, dither and pixel type, and unknown codes either fall back
 * to a default or throw. LoadFilters fills the shared `filters` collection, which ApplyFilters
 * then runs over every image in a Viewer. NewReadBarcode decides whether an acquired file is kept
 * or discarded. It reads a cover sheet first when enabled, falls back to a barcode search, and
 * stores the result on the AcquiredFileEntity.
 */
using DRARITEC.ImageMan;
using DRARITEC.ImageMan.Barcode;
using DRARITEC.ImageMan.Codecs;
using DRARITEC.ImageMan.Commands;
using DRARITEC.ImageMan.Twain;
using DRARITEC.ImageMan.Winforms;
using Newtonsoft.Json;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager.Entities;
using static Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public partial class CaptureActions : IDisposable
    {
        /// <summary>
        /// Reads a cover-sheet XML element into the entity and returns its "ac" text as the
        /// identifier, or an empty string when the element is null. Every element and attribute
        /// read here must exist; one missing value raises NullReferenceException, which the catch
        /// turns into an error record instead. A non-numeric "index" value makes Convert.ToInt64
        /// throw FormatException, which is not caught here.
        /// </summary>
        private string GetCoverIdentifier(AcquiredFileEntity tempFile, XElement coverElement)
        {
            string retVal = string.Empty;
            if (coverElement != null)
            {
                try
                {
                    // The anonymous object is built in one expression, so any missing node aborts
                    // it before the entity is changed.
                    var coverDetection = new
                    {
                        coverType = coverElement.Attribute("u").Value,
                        identifier = coverElement.Element("ac").Value,
                        indexId = coverElement.Element("index").Value,
                        batchId = coverElement.Element("batch").Attribute("id").Value,
                        quantity = coverElement.Element("batch").Attribute("ct").Value,
                        dateMask = coverElement.Element("batch").Attribute("qd").Value,
                        dateFormat = coverElement.Element("batch").Attribute("qf").Value,
                        dateOverride = coverElement.Element("batch").Attribute("r").Value
                    };

                    // On success CoverDetails holds the anonymous object itself; the error path
                    // below stores a JSON string instead.
                    tempFile.CoverDetails = coverDetection;

                    // A case-insensitive "LOTCOVER" match makes the cover identify a batch: the
                    // "ac" text becomes DocumentId and "index" the batch id. Any other cover type
                    // stores "index" as a document id instead.
                    if (string.Equals(coverDetection.coverType, "LOTCOVER", StringComparison.CurrentCultureIgnoreCase))
                    {
                        tempFile.DocumentId = coverDetection.identifier;
                        tempFile.CoverBatchId = Convert.ToInt64(coverDetection.indexId, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        tempFile.CoverDocucmentId = Convert.ToInt64(coverDetection.indexId, System.Globalization.CultureInfo.CurrentCulture);
                    }

                    retVal = coverDetection.identifier;
                }
                catch (NullReferenceException)
                {
                    // Records which cover XML could not be read, so the page still carries its raw
                    // cover markup for later inspection.
                    var coverDetection = new
                    {
                        cover = "readxmlerror",
                        virtualpath = coverElement.ToString()
                    };

                    tempFile.CoverDetails = JsonConvert.SerializeObject(coverDetection);

                    // Both ids are cleared so a failed cover read leaves no stale batch or
                    // document id on the entity.
                    tempFile.CoverBatchId = null;
                    tempFile.CoverDocucmentId = null;
                    retVal = string.Empty;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Decides whether a page is kept. It returns true after updating the entity with the found
        /// barcode text and XML. It returns false either when filters were not applied or when the
        /// chosen barcode is flagged as an exception, in which case the file joins
        /// discartedBarcodes. The finally block disposes and clears RawImage on every exit,
        /// including the early return and any exception.
        /// </summary>
        private bool NewReadBarcode(AcquiredFileEntity tempFile, BarcodeArea barcodeArea, Direction directionValue, List<BarcodeFormat> possibileFormats, RulesCollection rules, int factor, bool firstStop, int jumpStart, int jumpEnd, int rulesExecptionCount, bool coverEnable)
        {
            try
            {
                // Pages that have not gone through filtering are rejected before any barcode work,
                // but RawImage is still released by the finally block.
                if (!tempFile.FilterApplied)
                {
                    return false;
                }

                bool result = false;

                XElement xmlBarcode = null;
                XElement coverElement = null;

                bool retVal = false;
                string filenameBarcode = string.Empty;

                // For an unsupported extension, or a PDF without a raw image, no reading happens.
                // result stays false, so the entity is updated with an empty barcode and empty
                // XML, and true is returned.
                if (CanProcess(tempFile.FullPath, tempFile.RawImage))
                {
                    if (coverEnable)
                    {
                        // A detected cover sheet takes priority: its identifier becomes the file's
                        // barcode, and the barcode search below is skipped. Because result stays
                        // false on this path, a cover page is never discarded.
                        coverElement = GetXMLCover(tempFile.FullPath, tempFile.RawImage);

                        if (coverElement != null)
                        {
                            filenameBarcode = GetCoverIdentifier(tempFile, coverElement);
                            xmlBarcode = coverElement;
                        }
                    }

                    if ((coverElement == null))
                    {
                        // FindBarcode returns an XML string that is parsed here. Each "barcode"
                        // child must have a "canBreak" attribute, or the Where below throws.
                        xmlBarcode = XElement.Parse(ImageProcessing.FindBarcode(tempFile.FullPath, possibileFormats, rules, factor, barcodeArea, directionValue, firstStop, jumpStart, jumpEnd, rawImage: tempFile.RawImage));

                        XElement barcodeTag = null;
                        if (xmlBarcode != null)
                        {
                            // Picks the first barcode marked canBreak="true". Only that barcode
                            // decides whether the page is discarded.
                            barcodeTag = xmlBarcode.Elements("barcode").Where(x => x.Attribute("canBreak").Value.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                                                     .Select(x => x).FirstOrDefault();

                            // With no exception rules configured and more than one barcode found,
                            // the first barcode is used for the name. Example: two barcodes "A1"
                            // then "B2" with rulesExecptionCount 0 gives "A1", even if only "B2"
                            // is canBreak. Otherwise the canBreak barcode's text is used, or an
                            // empty string.
                            if (rulesExecptionCount == 0 && xmlBarcode.Elements("barcode").Count() > 1)
                            {
                                filenameBarcode = xmlBarcode.Elements("barcode").FirstOrDefault().Value;
                            }
                            else
                            {
                                filenameBarcode = (barcodeTag == null ? string.Empty : barcodeTag.Value);
                            }
                        }

                        if (barcodeTag != null)
                        {
                            // The chosen barcode needs an "exception" attribute. "true" (any case)
                            // sends the page to the discarded list; anything else keeps it.
                            if (barcodeTag.Attribute("exception").Value.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }
                }

                if (!result)
                {
                    // Rewrites the entity with its own current values, replacing only the barcode
                    // text, the barcode XML (empty when none was produced) and the flag passed as
                    // true.
                    tempFile.Update(tempFile.DocumentId, tempFile.FullPath, tempFile.FileName, tempFile.Extension, tempFile.ThumbnailFullPath, tempFile.Size, tempFile.Width, tempFile.Height, tempFile.Source, tempFile.Bit, filenameBarcode, xmlBarcode != null ? xmlBarcode.ToString() : string.Empty, tempFile.PageCount, tempFile.FilterApplied, true, tempFile.CanProcess);
                    retVal = true;
                }
                else
                {
                    discartedBarcodes.Add(tempFile);
                    retVal = false;
                }

                return retVal;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (tempFile.RawImage != null)
                {
                    tempFile.RawImage.Dispose();
                    tempFile.RawImage = null;
                }
            }
        }

        /// <summary>
        /// Maps a configured direction name to a Direction, case-insensitively; for example
        /// "middletipvertically" gives MiddleTipVertically. Any unrecognised name, including
        /// "TOPDOWN" itself, yields TopDown. A null argument throws on ToUpperInvariant.
        /// </summary>
        private Direction GetDirection(string direction)
        {
            switch (direction.ToUpperInvariant())
            {
                case "DOWNTOP":
                    return Direction.DownTop;

                case "RIGHTLEFT":
                    return Direction.RightLeft;

                case "LEFTRIGHT":
                    return Direction.LeftRight;

                case "MIDDLETIPVERTICALLY":
                    return Direction.MiddleTipVertically;

                case "TIPMIDDLEVERTICALLY":
                    return Direction.TipMiddleVertically;

                case "MIDDLETIPHORIZONTALLY":
                    return Direction.MiddleTipHorizontally;

                case "TIPMIDDLEHORIZONTALLY":
                    return Direction.TipMiddleHorizontally;

                case "EXTERNALSPIRAL":
                    return Direction.ExternalSpiral;

                default:
                    return Direction.TopDown;
            }
        }

        /// <summary>
        /// Maps frame names to barcode quadrants; note FRAME2 maps to Quadrant_0 and FRAME1 to
        /// Quadrant_1. Pairs must match exactly in the listed order with no spaces. "FRAME1,FRAME2"
        /// gives Quadrant_0_1, but "FRAME2,FRAME1" or "FRAME1, FRAME2" falls to the default of all
        /// four quadrants.
        /// </summary>
        private BarcodeArea GetBarcodeArea(string area)
        {
            switch (area.ToUpperInvariant())
            {
                case "FRAME2":
                    return BarcodeArea.Quadrant_0;

                case "FRAME1":
                    return BarcodeArea.Quadrant_1;

                case "FRAME3":
                    return BarcodeArea.Quadrant_2;

                case "FRAME4":
                    return BarcodeArea.Quadrant_3;

                case "FRAME1,FRAME2":
                    return BarcodeArea.Quadrant_0_1;

                case "FRAME3,FRAME4":
                    return BarcodeArea.Quadrant_2_3;

                case "FRAME2,FRAME3":
                    return BarcodeArea.Quadrant_0_2;

                case "FRAME1,FRAME4":
                    return BarcodeArea.Quadrant_1_3;

                default:
                    return BarcodeArea.Quadrant_0_1_2_3;
            }
        }

        /// <summary>
        /// Accepts the listed raster extensions in any case. A ".pdf" path is accepted only when a
        /// rendered raw image is supplied, since barcode reading then works on that bitmap. Any
        /// other extension, or a path with no extension, returns false.
        /// </summary>
        private bool CanProcess(string filepath, Bitmap rawImage = null)
        {
            bool retVal = false;

            var ext = Path.GetExtension(filepath);
            if (string.IsNullOrEmpty(ext))
            {
                return retVal;
            }

            switch (ext.ToLower())
            {
                case ".jpg":
                case ".jpeg":
                case ".png":
                case ".pneg":
                case ".tif":
                case ".tiff":
                case ".bmp":
                case ".gif":
                    retVal = true;
                    break;

                case ".pdf":
                    if (rawImage != null)
                    {
                        retVal = true;
                    }

                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the "value" of the first "item" descendant whose "name" matches exactly and
        /// case-sensitively. It returns null when no item matches or the match has no value
        /// attribute. An item without a "name" attribute throws before a match is found.
        /// </summary>
        private string GetValueAdditionalSetting(XElement saveFileAdditionalSetting, string attributeName)
        {
            var retVal = saveFileAdditionalSetting.Descendants("item")
                              .FirstOrDefault(x => x.Attribute("name").Value == attributeName)?
                              .Attribute("value")?.Value;

            return retVal;
        }

        /// <summary>
        /// Maps the "fillOrder" setting "1", "2" or "3" to a TifFillOrder. A missing setting
        /// arrives as null and, like any other code, throws.
        /// </summary>
        private TifFillOrder GetTiffFillOrder(XElement saveFileAdditionalSetting)
        {
            var fillOrderValue = GetValueAdditionalSetting(saveFileAdditionalSetting, "fillOrder");
            switch (fillOrderValue)
            {
                case "1":
                    return TifFillOrder.NotSetOrder;

                case "2":
                    return TifFillOrder.NotSetOrder2;

                case "3":
                    return TifFillOrder.NotSetOrder1;

                default:
                    throw new Exception("FillOrder not recognized");
            }
        }

        /// <summary>
        /// Maps the same numeric compression codes used by GetTiffCompression to GDI+ encoder
        /// values, for the codes GDI+ supports: 4, 5, 7, 9 and 10. Every other code, including the
        /// ImageMan-only ones such as "6" (JPEG), silently falls back to no compression rather than
        /// throwing.
        /// </summary>
        private long GetTifCompressionEncoder(string compression)
        {
            switch (compression)
            {
                case "4":
                    return (long)EncoderValue.CompressionCCITT3;

                case "5":
                    return (long)EncoderValue.CompressionCCITT4;

                case "7":
                    return (long)EncoderValue.CompressionLZW;

                case "9":
                    return (long)EncoderValue.CompressionNone;

                case "10":
                    return (long)EncoderValue.CompressionRle;

                default:
                    return (long)EncoderValue.CompressionNone;
            }
        }

        /// <summary>
        /// Maps the "compression" setting codes 1–10 to ImageMan TIFF compressions. A missing
        /// setting (null) or an unknown code throws.
        /// </summary>
        private TifCompression GetTiffCompression(XElement saveFileAdditionalSetting)
        {
            var compressionValue = GetValueAdditionalSetting(saveFileAdditionalSetting, "compression");
            switch (compressionValue)
            {
                case "1":
                    return TifCompression.Zlib;

                case "2":
                    return TifCompression.Flate;

                case "3":
                    return TifCompression.NotSet;

                case "4":
                    return TifCompression.CCITT3;

                case "5":
                    return TifCompression.CCITT4;

                case "6":
                    return TifCompression.JPEG;

                case "7":
                    return TifCompression.LZW;

                case "8":
                    return TifCompression.CCITTRLE;

                case "9":
                    return TifCompression.None;

                case "10":
                    return TifCompression.PackBits;

                default:
                    throw new Exception("Compression not recognized");
            }
        }

        /// <summary>
        /// Re-encodes an existing file in place as TIFF using the compression code in the
        /// dictionary's first key; the dictionary values are not read here. An empty dictionary
        /// makes Keys.First() throw InvalidOperationException, and a key outside 1–10 throws before
        /// the file is touched.
        /// </summary>
        public static void GetTiffCompressionAndSave(Dictionary<int, string> dicCompression, string cropFile)
        {
            TifCompression compression;
            switch (dicCompression.Keys.First())
            {
                case 1:
                    compression = TifCompression.Zlib;
                    break;
                case 2:
                    compression = TifCompression.Flate;
                    break;
                case 3:
                    compression = TifCompression.NotSet;
                    break;
                case 4:
                    compression = TifCompression.CCITT3;
                    break;
                case 5:
                    compression = TifCompression.CCITT4;
                    break;
                case 6:
                    compression = TifCompression.JPEG;
                    break;
                case 7:
                    compression = TifCompression.LZW;
                    break;
                case 8:
                    compression = TifCompression.CCITTRLE;
                    break;
                case 9:
                    compression = TifCompression.None;
                    break;
                case 10:
                    compression = TifCompression.PackBits;
                    break;
                default:
                    throw new Exception("Compression not recognized");
            }

            // The image is loaded before the file is deleted, so the viewer holds the content when
            // the same path is written again with the new encoder.
            var tempViewer = new DRARITEC.ImageMan.Winforms.Viewer();
            tempViewer.Load(cropFile);
            var encoder = new TifEncoder();
            encoder.Compression = compression;
            File.Delete(cropFile);
            tempViewer.Save(cropFile, encoder);
        }

        /// <summary>
        /// Reads the "spaceColor" item from the "saveFile" section of the class's XmlSetting and
        /// maps codes 1–6 to a JPEG colour space. A missing item makes FirstOrDefault return null,
        /// so reading .Value throws NullReferenceException before the switch is reached.
        /// </summary>
        private JpgColorSpace GetJpgColorSpace(XElement saveFileAdditionalSetting)
        {
            var colorSpace = XmlSetting.Descendants("saveFile").Descendants("item").Where(x => x.Attribute("name").Value.Equals("spaceColor")).Select(x => x.Attribute("value")).FirstOrDefault().Value;
            switch (colorSpace)
            {
                case "1": return JpgColorSpace.YCbCr;
                case "2": return JpgColorSpace.Rgb;
                case "3": return JpgColorSpace.Ycck;
                case "4": return JpgColorSpace.Cmyk;
                case "5": return JpgColorSpace.Grayscale;
                case "6": return JpgColorSpace.YCC;
                default: throw new Exception("Jpeg Color Space not recognized");
            }
        }

        /// <summary>
        /// Takes the "value" of the first "item" element, whatever its name, and maps codes 1–7 to
        /// a PDF compression. Any other code throws.
        /// </summary>
        private PdfCompression GetPdfCompression(XElement saveFileAdditionalSetting)
        {
            var compression = saveFileAdditionalSetting.Descendants("item").FirstOrDefault().Attribute("value").Value;
            switch (compression)
            {
                case "1": return PdfCompression.AutodetectItelligent;
                case "2": return PdfCompression.CCITT4;
                case "3": return PdfCompression.Deflate;
                case "4": return PdfCompression.FlateDecode;
                case "5": return PdfCompression.JBig2;
                case "6": return PdfCompression.JPEG2000;
                case "7": return PdfCompression.RunLenghtEncoding;
                default: throw new Exception("PDF Compression not recognized");
            }
        }

        /// <summary>
        /// Maps palette ids 0–3 to ImageMan palettes. The initial NET value is only a placeholder,
        /// since every id outside 0–3 throws.
        /// </summary>
        private PaletteOptions GetPalette(int paletteId)
        {
            PaletteOptions paleteValue = PaletteOptions.NET;
            switch (paletteId)
            {
                case 0:
                    paleteValue = PaletteOptions.Windows7x7x7;
                    break;

                case 1:
                    paleteValue = PaletteOptions.VGA;
                    break;

                case 2:
                    paleteValue = PaletteOptions.Mac;
                    break;

                case 3:
                    paleteValue = PaletteOptions.NET;
                    break;

                default:
                    throw new Exception("Palette not recognized");
            }

            return paleteValue;
        }

        /// <summary>
        /// Maps dither ids 0–3 to ImageMan dither options, where 3 means no dithering; other ids
        /// throw.
        /// </summary>
        private DitherOptions GetDither(int ditherId)
        {
            DitherOptions ditherValue = DitherOptions.None;
            switch (ditherId)
            {
                case 0:
                    ditherValue = DitherOptions.Simple;
                    break;

                case 1:
                    ditherValue = DitherOptions.Simple2x2;
                    break;

                case 2:
                    ditherValue = DitherOptions.Simple3x3;
                    break;

                case 3:
                    ditherValue = DitherOptions.None;
                    break;

                default:
                    throw new Exception("Dither not reconized");
            }

            return ditherValue;
        }

        /// <summary>
        /// Maps the output format code to a GDI+ ImageFormat: 8 is JPEG, 4 is TIFF, and 5 (mixed)
        /// returns null. Callers must therefore handle a null result as the mixed case. Other codes
        /// throw.
        /// </summary>
        private System.Drawing.Imaging.ImageFormat GetImageFormat(int format)
        {
            System.Drawing.Imaging.ImageFormat retValue = null;

            switch (format)
            {
                case 8: //JPG
                    retValue = System.Drawing.Imaging.ImageFormat.Jpeg;
                    break;

                case 4: //Tif
                    retValue = System.Drawing.Imaging.ImageFormat.Tiff;
                    break;

                case 5: //Mixed
                    retValue = null;
                    break;

                default:
                    throw new Exception("Formato de imagem não reconhecida.");
            }

            return retValue;
        }

        /// <summary>
        /// Maps pixel type codes "0"–"3" to ImageMan pixel types, from black-and-white up to 24-bit
        /// RGB; other codes throw.
        /// </summary>
        private PixelTypes GetPixelType(string pixelTypeId)
        {
            PixelTypes retValue;

            switch (pixelTypeId)
            {
                case "0":
                    retValue = PixelTypes.BlackWhite;
                    break;

                case "1":
                    retValue = PixelTypes.Gray8;
                    break;

                case "2":
                    retValue = PixelTypes.RGB8;
                    break;

                case "3":
                    retValue = PixelTypes.RGB24;
                    break;

                default:
                    throw new Exception("Formato de página não reconhecido.");
            }

            return retValue;
        }

        /// <summary>
        /// Replaces the shared `filters` field with a fresh collection on each call, so filters
        /// from an earlier configuration do not carry over. With no "filters" element the
        /// collection stays empty and ApplyFilters does nothing.
        /// </summary>
        private void LoadFilters(XDocument xmlSetting)
        {
            var filtersElement = xmlSetting.Descendants("filters").FirstOrDefault();
            filters = new FilterCollection();
            if (filtersElement != null)
            {
                foreach (var x in filtersElement.Elements("filter"))
                {
                    var additionalSettingElement = x.Elements("additionalSetting").FirstOrDefault();
                    // Only filters with enabled="1" are added, so the enabled flag passed to Add
                    // is always true. Every "filter" element needs "enabled", "id" and "type"
                    // attributes, and "id" must parse as an int.
                    if (x.Attribute("enabled").Value.Equals("1"))
                    {
                        filters.Add(int.Parse(x.Attribute("id").Value), x.Attribute("type").Value, x.Attribute("enabled").Value.Equals("1"), additionalSettingElement);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the loaded filters in collection order. The outer loop is over filters, so each
        /// filter is applied to every image in the viewer before the next filter starts. The return
        /// value is the threshold from a BLANKPAGEREMOVAL filter, or 0 when there is none; if
        /// several are configured, the last one wins.
        /// </summary>
        private long ApplyFilters(ref Viewer tempViewer, bool isFace, bool isImported)
        {
            long retVal = 0;

            foreach (var filter in filters)
            {
                if (filter.Enable)
                {
                    for (int i = 0; i < ((System.Collections.CollectionBase)tempViewer.Images).Count; i++)
                    {
                        // Each image is selected as current before its filter step, because most
                        // steps read or replace Images.CurrentImage.
                        tempViewer.Images.CurrentImageIndex = i;
                        switch (filter.Type)
                        {
                            case "DESKEW":
                                var deskewCommand = new DeskewCommand();
                                tempViewer.Images.CurrentImage = deskewCommand.Process(tempViewer.Images.CurrentImage);
                                break;

                            case "ROTATION":
                                // The angle comes from the first "item" value and must parse as a
                                // float under the current culture.
                                var um = filter.AdditionalSetting.Elements("item").FirstOrDefault().Attribute("value").Value;
                                var rotateCommand = new RotateCommand(float.Parse(um));
                                tempViewer.Images.ProcessImage(rotateCommand);
                                break;

                            case "ROTATIONDUPLEX":
                                var degree = float.Parse(filter.AdditionalSetting.Elements("item").FirstOrDefault().Attribute("value").Value);
                                // The face side is rotated by the configured angle and the back
                                // side by its complement, so duplex backs come out turned the
                                // opposite way. Example: a setting of 90 rotates the face 90 and
                                // the back 270.
                                var rotateCommandDuplex = new RotateCommand(isFace ? degree : 360 - degree);
                                tempViewer.Images.ProcessImage(rotateCommandDuplex);
                                break;

                            case "BINARIZE":
                                int newAdjustment = 0;
                                var newDither = 0;
                                // Unknown item names are ignored; a missing "contrast" or "dither"
                                // item leaves 0.
                                foreach (var setting in filter.AdditionalSetting.Elements("item"))
                                {
                                    switch (setting.Attribute("name").Value)
                                    {
                                        case "contrast":
                                            newAdjustment = int.Parse(setting.Attribute("value").Value);
                                            break;

                                        case "dither":
                                            newDither = int.Parse(setting.Attribute("value").Value);
                                            break;
                                    }
                                }

                                var contrastCommand = new ContrastCommand();
                                contrastCommand.Percentage = newAdjustment;
                                tempViewer.Images.ProcessImage(contrastCommand);

                                // Conversion to 1 bit happens only when the configured PixelType
                                // is not code 0, or the image was imported, and only if the image
                                // currently has more than 1 bit per pixel. The dither value is
                                // cast straight to DitherOptions, not mapped through GetDither.
                                if (PixelType != 0 || isImported)
                                {
                                    var bitCommand = new ModifyBitDepthCommand();
                                    bitCommand.BitDepth = 1;
                                    bitCommand.DitherOption = (DitherOptions)newDither;
                                    if (tempViewer.Images.CurrentImage.BitDepth > 1)
                                    {
                                        tempViewer.Images.CurrentImage = bitCommand.Process(tempViewer.Images.CurrentImage);
                                    }
                                }

                                break;

                            case "CROP":
                                var borderXAxis = 0;
                                var borderYAxis = 0;
                                var sizeXAxis = 0;
                                var sizeYAxis = 0;

                                foreach (var setting in filter.AdditionalSetting.Elements("item"))
                                {
                                    switch (setting.Attribute("name").Value)
                                    {
                                        case "borderx":
                                            borderXAxis = int.Parse(setting.Attribute("value").Value);
                                            break;

                                        case "bordery":
                                            borderYAxis = int.Parse(setting.Attribute("value").Value);
                                            break;

                                        case "sizex":
                                            sizeXAxis = int.Parse(setting.Attribute("value").Value);
                                            break;

                                        case "sizey":
                                            sizeYAxis = int.Parse(setting.Attribute("value").Value);
                                            break;
                                    }
                                }

                                // A size of 0 means "everything inside the borders". Example: a
                                // 2480-pixel-wide image with borderx 50 gives a width of 2480 -
                                // 100 = 2380, starting at x = 50.
                                if (sizeXAxis == 0)
                                {
                                    sizeXAxis = tempViewer.Images.CurrentImage.Width - (borderXAxis * 2);
                                }

                                if (sizeYAxis == 0)
                                {
                                    sizeYAxis = tempViewer.Images.CurrentImage.Height - (borderYAxis * 2);
                                }

                                var cropCommand = new CropCommand(new Rectangle(new Point(borderXAxis, borderYAxis), new Size(sizeXAxis, sizeYAxis)));
                                tempViewer.Images.ProcessImage(cropCommand);
                                break;

                            case "CONTRAST":
                                var contrastAdjustmentCommand = new ContrastCommand();
                                contrastAdjustmentCommand.Percentage = int.Parse(filter.AdditionalSetting.Elements("item").FirstOrDefault().Attribute("value").Value);
                                tempViewer.Images.ProcessImage(contrastAdjustmentCommand);
                                break;

                            case "BLANKPAGEREMOVAL":
                                // This filter does not change the image; it only passes its
                                // threshold back to the caller, which applies it.
                                retVal = long.Parse(filter.AdditionalSetting.Elements("item").FirstOrDefault().Attribute("value").Value);
                                break;

                            case "CROPBORDER":
                                var cropBorder = new CropBorderCommand();
                                tempViewer.Images.CurrentImage = cropBorder.Process(tempViewer.Images.CurrentImage);
                                break;

                            case "CLEANBORDER":
                                var cleanBorder = new CleanBorderCommand();
                                cleanBorder.Process(tempViewer.Images.CurrentImage);
                                // The image is reassigned only when the command reports that
                                // something was cleaned.
                                if (cleanBorder.Cleaned)
                                {
                                    tempViewer.Images.CurrentImage = tempViewer.Images.CurrentImage;
                                }

                                break;

                            case "DESPECKLEBIT":

                                var width = 0;
                                var height = 0;
                                var size = 0;

                                foreach (var setting in filter.AdditionalSetting.Elements("item"))
                                {
                                    switch (setting.Attribute("name").Value)
                                    {
                                        case "width":
                                            width = int.Parse(setting.Attribute("value").Value);
                                            break;

                                        case "height":
                                            height = int.Parse(setting.Attribute("value").Value);
                                            break;

                                        case "size":
                                            size = int.Parse(setting.Attribute("value").Value);
                                            break;
                                    }
                                }

                                // When no explicit size is given, the speckle size is the area of
                                // the given box. Example: width 3 and height 4 give 12. With none
                                // of the three items set, the size is 0.
                                if (size == 0)
                                {
                                    size = width * height;
                                }

                                var despeckleCommand = new DespeckleCommand(size);
                                tempViewer.Images.ProcessImage(despeckleCommand);
                                break;

                            case "LINEREMOVALBIT":
                                // Builds a fixed 3×3 kernel with 10 at the centre and -1 in each
                                // of the eight neighbours, so the weights sum to 2. It is applied
                                // with scale 0 and offset 0, and the processed image replaces the
                                // current one.
                                var filterCommand = new FilterCommand();
                                filterCommand.FilterKernel = FilterKernels.Custom;
                                filterCommand.KernelWidth = 3;
                                filterCommand.KernelHeight = 3;
                                filterCommand.KernelScale = 0;
                                filterCommand.KernelOffset = 0;
                                filterCommand.SetKernelFilter(0, 0, -1);
                                filterCommand.SetKernelFilter(1, 0, -1);
                                filterCommand.SetKernelFilter(2, 0, -1);
                                filterCommand.SetKernelFilter(0, 1, -1);
                                filterCommand.SetKernelFilter(1, 1, 10);
                                filterCommand.SetKernelFilter(2, 1, -1);
                                filterCommand.SetKernelFilter(0, 2, -1);
                                filterCommand.SetKernelFilter(1, 2, -1);
                                filterCommand.SetKernelFilter(2, 2, -1);
                                tempViewer.Images.CurrentImage = filterCommand.Process(tempViewer.Images.CurrentImage);
                                break;
                        }
                    }
                }
            }

            return retVal;
        }
    }
}
