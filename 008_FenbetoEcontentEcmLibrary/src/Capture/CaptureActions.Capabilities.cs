/*
 * Brings images into the capture workflow from two sources. Files on disk are loaded through the
 * image viewer, saved into a per-document temporary folder and recorded in an
 * AcquiredFileCollection. Scanners are configured over TWAIN, either by restoring a stored
 * snapshot (SetSnapShot) or by sending each configured capability with MSG_SET (SetCapability).
 * CheckFilename and GetFileBit support OpenFile by choosing an unused destination name and reading
 * the source bit depth. GetFilterCollectionFromJson builds a FilterCollection from a filter table
 * and a table of name/value settings, and instance state such as twainToolKit,
 * capabilityCollection and InputOrder is shared across these methods.
 */
namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    using DRARITEC.ImageMan.Codecs;
    using DRARITEC.ImageMan.Twain;
    using DRARITEC.ImageMan.Winforms;
    using Econtent.Ecm.Library.Capture.Entities;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Drawing.Imaging;
    using System.Collections.Generic;
    using System.Data;
    using Econtent.Ecm.Library.Index;
    using System.Drawing;
    using Newtonsoft.Json;
    using TWAINWorkingGroup;
    using CAP = TWAINWorkingGroup.TWAIN.CAP;
    using STS = TWAINWorkingGroup.TWAIN.STS;

    public partial class CaptureActions : IDisposable
    {
        /// <summary>
        /// Open file
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        AcquiredFileCollection OpenFile(string documentId, string[] files)
        {
            // Builds one entry per input file, so the returned collection follows the order of the
            // files array; the first file that cannot be processed throws and aborts the whole
            // call.
            AcquiredFileCollection afc = new AcquiredFileCollection();
            // Declared outside the loop but assigned from each source file before that file's
            // entry is added, because a file that fails CanProcess throws before reaching the Add
            // call.
            int originFileBitDepth = 0;

            // Every file of the same documentId is copied into one subfolder under
            // PathToSaveTemporarily; creating it first lets the viewer save into it.
            if (!Directory.Exists(Path.Combine(this.PathToSaveTemporarily, documentId)))
            {
                Directory.CreateDirectory(Path.Combine(this.PathToSaveTemporarily, documentId));
            }

            foreach (var file in files)
            {
                int numberOfPages = 0;

                // A fresh viewer per file holds only that file's images, and its CurrentImage
                // later supplies the width and height recorded for the file.
                DRARITEC.ImageMan.Winforms.Viewer viewPDF = new DRARITEC.ImageMan.Winforms.Viewer();

                var extension = System.IO.Path.GetExtension(file);
                var filename = System.IO.Path.GetFileNameWithoutExtension(file);

                // The destination keeps the source's base name and extension, so copying
                // "C:\in\scan.tif" for document "42" targets "<temp>\42\scan.tif" before
                // CheckFilename adjusts it.
                string filenameDest = Path.Combine(this.PathToSaveTemporarily, documentId, filename + extension);
                bool proceed = CanProcess(file, null);

                if (proceed == true)
                {
                    viewPDF.Load(file);
                    // Bit depth is read from the source file, not the saved copy, so it reflects
                    // the image as delivered; GetFileBit yields 0 when the file cannot be read as
                    // an image.
                    originFileBitDepth = GetFileBit(file);

                    // Avoids overwriting an earlier file of the same name in the document folder,
                    // for example a second "scan.tif" becomes "scan(2).tif".
                    filenameDest = this.CheckFilename(filenameDest);

                    // The copy on disk is what the viewer writes back out, not a byte-for-byte
                    // copy of the source.
                    viewPDF.Save(filenameDest);
                }
                else
                {
                    // Throwing here stops the loop, so files already saved in earlier iterations
                    // stay in the temporary folder but no collection is returned.
                    throw new Exception("Não foi possível identificar o tipo de imagem");
                }

                // if it is a tiff get the number of pages                
                if (filenameDest.ToLower().Contains(".tif"))
                {
                    // Only names containing ".tif" (which also matches ".tiff") are counted; every
                    // other format keeps numberOfPages at 0. The using block releases the file
                    // that Image.FromFile keeps open.
                    using (Image img = Image.FromFile(filenameDest))
                    {
                        // Counts frames along the image's first frame dimension, which for a
                        // multipage TIFF is its page count, so a three-page TIFF gives 3.
                        numberOfPages = img.GetFrameCount(new FrameDimension(img.FrameDimensionsList[0]));
                        img.Dispose();

                    }
                }

                // Files opened from disk are recorded with an empty encryption method.
                var encryptionMethod = string.Empty;

                // The size comes from the saved copy, and since proceed is always true by this
                // point, width and height always come from the viewer's current image; the
                // extension argument is the instance's fileExtension field and the base name is
                // the source's name without extension.
                afc.Add(documentId, filenameDest, filename, this.fileExtension, encryptionMethod, new FileInfo(filenameDest).Length,
                  proceed == true ? viewPDF.Images.CurrentImage.Width : 0,
                  proceed == true ? viewPDF.Images.CurrentImage.Height : 0, null, originFileBitDepth, string.Empty, string.Empty, numberOfPages, false, false, string.Empty, true, this.InputOrder);
                // InputOrder is instance state, so numbering continues across calls: two calls
                // with two files each record orders n, n+1, n+2, n+3.
                this.InputOrder++;
                // Clears the viewer's loaded images once the file has been recorded.
                viewPDF.Images.Clear();
            }

            return afc;
        }

        /// <summary>
        /// Checks if a file with a specified name already exists. If so, it suffixes the filename with "(n)" 
        /// where n is start at 2 and increments upward while true.
        /// </summary>
        /// <param name="filename">The filename to check.</param>
        /// <returns>The original filename if it didn't exist. A new, unused filename with "(n)" appended otherwise.</returns>
        public string CheckFilename(string filename)
        {
            // The name is returned unchanged when no file of that name exists yet, which is the
            // common case for a fresh document folder.
            if (!File.Exists(filename))
            {
                return filename;
            }

            string dir = Path.GetDirectoryName(filename);
            string fname = Path.GetFileNameWithoutExtension(filename);
            string ext = Path.GetExtension(filename);

            // Numbering starts at 2, treating the existing file as the first copy.
            int i = 2;

            do
            {
                // Strips a trailing "(...)" suffix so numbers are replaced, not stacked: if
                // "scan(2).tif" exists, the base becomes "scan" and the candidates tried are
                // "scan(2).tif" and then "scan(3).tif", never "scan(2)(2).tif".
                if (fname.EndsWith(")", StringComparison.CurrentCultureIgnoreCase))
                {
                    fname = fname.Substring(0, fname.LastIndexOf("("));
                }

                // Each pass builds the next candidate in the same folder with the same extension,
                // and the loop stops at the first name with no existing file.
                filename = Path.Combine(dir, String.Format("{0}({1}){2}", fname, i, ext));
                i++;
            } while (File.Exists(filename));

            return filename;
        }


        /// <summary>
        /// Get Filter Collection from Json
        /// </summary>
        /// <param name="dtFilters"></param>
        /// <param name="dtFiltersAdditionalSettings"></param>
        /// <returns></returns>
        public FilterCollection GetFilterCollectionFromJson(DataTable dtFilters, DataTable dtFiltersAdditionalSettings)
        {
            // Despite the method name, the input is two DataTables; each filter row becomes one
            // entry, and its matching settings rows are collected into an additionalSetting
            // element.
            FilterCollection filterCollection = new FilterCollection();
            foreach (DataRow filterRow in dtFilters.Rows)
            {
                // Each filter gets its own settings element, left with no items when the settings
                // table is null or has no rows for that filter.
                XElement xmlAdditionalSetting = new XElement("additionalSetting");
                if (dtFiltersAdditionalSettings != null)
                {
                    // Settings rows belong to a filter when filterId equals the filter's id after
                    // both are parsed as integers, so "03" matches 3; a non-numeric value in
                    // either column makes int.Parse throw. The whole settings table is scanned
                    // again for each filter row.
                    foreach (DataRow rowAdditionalSettings in dtFiltersAdditionalSettings.Rows.Cast<DataRow>().Where(x => int.Parse(x["filterId"].ToString()).Equals(int.Parse(filterRow["id"].ToString()))).ToArray())
                    {
                        // Each matching row becomes an element of the form item name="..."
                        // value="...", taken as text from the row's name and value columns.
                        XElement item = new XElement("item");
                        item.Add(new XAttribute("name", rowAdditionalSettings["name"].ToString()));
                        item.Add(new XAttribute("value", rowAdditionalSettings["value"].ToString()));

                        xmlAdditionalSetting.Add(item);
                    }
                }

                // A filter counts as enabled only when its enabled column reads exactly "1";
                // "true" or "01" give false.
                filterCollection.Add(int.Parse(filterRow["id"].ToString()), filterRow["type"].ToString(), filterRow["enabled"].ToString().Equals("1"), xmlAdditionalSetting);
            }
            return filterCollection;
        }



        /// <summary>
        /// Set Snashot
        /// </summary>
        /// <param name="id"></param>
        /// <param name="quantityAcquire"></param>
        private void SetSnapShot(int id, string quantityAcquire)
        {
            // Created lazily so the lookup below works even when no snapshot configuration has
            // been loaded; an id that is absent or stored with an empty string leaves the scanner
            // unchanged.
            if (this.DictionaySnapShotConfig == null)
            {
                this.DictionaySnapShotConfig = new Dictionary<int, string>();
            }

            if (this.DictionaySnapShotConfig.ContainsKey(id))
            {
                string snapshot = this.DictionaySnapShotConfig[id];
                if (!string.IsNullOrEmpty(snapshot))
                {
                    // A stored snapshot may carry a pixel-type section starting at the
                    // "<fenbetoPixelSnap>" marker, appended after the part the toolkit restores.
                    int indexFenbetoDpi = snapshot.IndexOf("<fenbetoPixelSnap>");
                    // With the marker, everything before it is the toolkit snapshot; without it,
                    // the whole string is.
                    string sanpShotConfig = indexFenbetoDpi != -1 ? snapshot.Substring(0, indexFenbetoDpi) : snapshot;
                    // The pixel-type part keeps the marker itself, and is null when there is no
                    // marker.
                    string pixelType = indexFenbetoDpi != -1 ? snapshot.Substring(indexFenbetoDpi) : null;

                    // Restoring comes first, and the pixel type and acquire limit are sent
                    // afterwards.
                    twainToolKit.RestoreSnapshot(sanpShotConfig);

                    this.SetPixelType(pixelType);

                    // The number of pages to acquire is sent on every snapshot restore, using the
                    // caller's quantity rather than anything stored in the snapshot.
                    this.SetAcquireLimit(quantityAcquire);

                }
            }
        }

        /// <summary>
        /// Set Capability
        /// </summary>
        /// <param name="useScannerSettings"></param>
        /// <param name="xmlCap"></param>
        /// <param name="quantityAcquire"></param>
        private void SetCapability(bool useScannerSettings, XElement xmlCap, string quantityAcquire)
        {
            // Both strings are passed by ref to every Send, so they are reused across all the
            // capability calls below.
            string pData = "";
            string sReturnString = "";

            // When the scanner's own settings are used, or the configuration has no child
            // elements, no capability is sent at all.
            if (!useScannerSettings && xmlCap.HasElements)
            {
                // Settings are read from "capabilitie" descendants with name and value attributes;
                // where a name appears more than once, FirstOrDefault uses the first one.
                List<XElement> capabilitories = xmlCap.Descendants("capabilitie").ToList();
                string duplexCaptureEnabled = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapDuplexEnabled")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                // Duplex is switched on only when the configured value is exactly "1"; a missing
                // entry or any other value sends "0".
                string duplexEnabled = !string.IsNullOrEmpty(duplexCaptureEnabled) && duplexCaptureEnabled.Equals("1") ? "1" : "0";

                // The same value is sent to both CAP_DUPLEX and CAP_DUPLEXENABLED.
                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.CAP_DUPLEX, duplexEnabled, ref twainToolKit);
                twainToolKit.Send( "DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.CAP_DUPLEXENABLED, duplexEnabled, ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);

                #region DPI PIXTYPE

                string filterDPICapPixelType = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapPixelType")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                // The configured pixel type is mapped by GetPixelType and stored in both
                // CapturePixelType and PixelType before the scanner is asked to use it.
                var mPixelType = GetPixelType(filterDPICapPixelType);

                int iPixelType = (int)mPixelType;

                this.CapturePixelType = (int)mPixelType;
                this.PixelType = iPixelType;

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_PIXELTYPE, iPixelType.ToString(), ref twainToolKit);
                // If the scanner rejects the pixel type and the requested value was 3, a second
                // request with value 2 is sent; the stored CapturePixelType and PixelType keep the
                // first value.
                if (twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData) != STS.SUCCESS && iPixelType == 3)
                {
                    sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_PIXELTYPE, "2", ref twainToolKit);
                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
                }


                // X and Y resolution are sent with whatever value is configured, and a missing
                // entry is passed on as null.
                string filterDPICapXResolution = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapXResolution")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_XRESOLUTION, filterDPICapXResolution, ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);



                string filterDPICapYResolution = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapYResolution")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_YRESOLUTION, filterDPICapYResolution, ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);

                #endregion

                string configFileFormat = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapImageFileFormat")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                // The file-format capability is sent only when a format name is configured; the
                // name is matched case-insensitively, for example "twff_png" sends code 7.
                if (!string.IsNullOrEmpty(configFileFormat))
                {
                    switch (configFileFormat.ToUpperInvariant())
                    {
                        case "TWFF_TIFF": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "0", ref twainToolKit); break;
                        case "TWFF_PICT": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "1", ref twainToolKit); break;
                        case "TWFF_BMP": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "2", ref twainToolKit); break;
                        case "TWFF_XBM": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "3", ref twainToolKit); break;
                        case "TWFF_JFIF": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "4", ref twainToolKit); break;
                        case "TWFF_FPX": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "5", ref twainToolKit); break;
                        case "TWFF_TIFFMULTI": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "6", ref twainToolKit); break;
                        case "TWFF_PNG": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "7", ref twainToolKit); break;
                        case "TWFF_SPIFF": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "8", ref twainToolKit); break;
                        case "TWFF_EXIF": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "9", ref twainToolKit); break;
                        case "TWFF_PDF": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "10", ref twainToolKit); break;
                        case "TWFF_JP2": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "11", ref twainToolKit); break;
                        case "REMOVED": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "12", ref twainToolKit); break;
                        case "TWFF_JPX": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "13", ref twainToolKit); break;
                        case "TWFF_DEJAVU": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "14", ref twainToolKit); break;
                        case "TWFF_PDFA": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "15", ref twainToolKit); break;
                        case "TWFF_PDFA2": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_IMAGEFILEFORMAT, "16", ref twainToolKit); break;

                    }

                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
                }

                // Compression is handled the same way: for example "TWCP_GROUP4" sends code 5, and
                // a missing entry sends nothing.
                string filterCapCompression = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapCompression")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                if (!string.IsNullOrEmpty(filterCapCompression))
                {
                    switch (filterCapCompression.ToUpperInvariant().ToString())
                    {
                        case "TWCP_NONE": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "0", ref twainToolKit); break;
                        case "TWCP_PACKBITS": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "1", ref twainToolKit); break;
                        case "TWCP_GROUP31D": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "2", ref twainToolKit); break;
                        case "TWCP_GROUP31DEOL": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "3", ref twainToolKit); break;
                        case "TWCP_GROUP32D": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "4", ref twainToolKit); break;
                        case "TWCP_GROUP4": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "5", ref twainToolKit); break;
                        case "TWCP_JPEG": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "6", ref twainToolKit); break;
                        case "TWCP_LZW": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "7", ref twainToolKit); break;
                        case "TWCP_JBIG": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "8", ref twainToolKit); break;
                        case "TWCP_PNG": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "9", ref twainToolKit); break;
                        case "TWCP_RLE4": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "10", ref twainToolKit); break;
                        case "TWCP_RLE8": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "11", ref twainToolKit); break;
                        case "TWCP_BITFIELDS": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "12", ref twainToolKit); break;
                        case "TWCP_ZIP": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "13", ref twainToolKit); break;
                        case "TWCP_JPEG2000": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_COMPRESSION, "14", ref twainToolKit); break;

                    }

                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
                }


                // Auto-brightness is sent with whatever value is configured, without any
                // conversion.
                string capAutoBrigh = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapAutoBright")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_AUTOBRIGHT, capAutoBrigh, ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);



                // The configured brightness is multiplied by ten before it is sent, so 5 becomes
                // 50 and -3 becomes -30; the entry must exist and be an integer, since int.Parse
                // throws otherwise.
                int capBrightness = int.Parse(capabilitories.Where(x => x.Attribute("name").Value.Equals("CapBrightness")).Select(x => x.Attribute("value").Value).FirstOrDefault()) * 10;

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_BRIGHTNESS, capBrightness.ToString(), ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);


                // Contrast is scaled the same way, so a configured 2 is sent as 20.
                int capContrast = int.Parse(capabilitories.Where(x => x.Attribute("name").Value.Equals("CapContrast")).Select(x => x.Attribute("value").Value).FirstOrDefault()) * 10;

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_CONTRAST, capContrast.ToString(), ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);


                // Deskew goes through a vendor-specific capability from CustomCAP, cast to CAP,
                // and is sent only when configured, as "1" for a value of "1" and "0" for any
                // other value.
                string capAutomaticDeskew = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapAutomaticDeskew")).Select(x => x.Attribute("value").Value).FirstOrDefault();
                if (!string.IsNullOrEmpty(capAutomaticDeskew))
                {
                    sReturnString = this.capabilityCollection.GetValueToSetCapability((CAP)(ushort)CustomCAP.ICAP_AUTOMATICDESKEW, capAutomaticDeskew.Equals("1") ? "1" : "0", ref twainToolKit);
                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
                }

                // Auto-rotate is handled like deskew; its value also decides further down whether
                // a fixed rotation is sent.
                string capAutoRotate = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapAutoRotate")).Select(x => x.Attribute("value").Value).FirstOrDefault();
                if (!string.IsNullOrEmpty(capAutoRotate))
                {
                    sReturnString = this.capabilityCollection.GetValueToSetCapability((CAP)(ushort)CustomCAP.ICAP_AUTOMATICROTATE, capAutoRotate.Equals("1") ? "1" : "0", ref twainToolKit);
                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
                }


                // Orientation names are matched case-insensitively and translated to the values in
                // the switch below.
                string orientation = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapOrientation")).Select(x => x.Attribute("value").Value).FirstOrDefault();
                if (!string.IsNullOrEmpty(orientation) && !string.Equals(orientation.ToUpperInvariant(), string.Empty))
                {
                    switch (orientation.ToUpperInvariant())
                    {
                        case "TWOR_ROT0": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "0", ref twainToolKit); break;
                        case "TWOR_ROT90": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "1", ref twainToolKit); break;
                        case "TWOR_ROT180": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "2", ref twainToolKit); break;
                        case "TWOR_ROT270": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "3", ref twainToolKit); break;
                        case "TWOR_PORTRAIT": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "TWOR_ROT0", ref twainToolKit); break;
                        case "TWOR_LANDSCAPE": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "TWOR_ROT270", ref twainToolKit); break;
                        case "TWOR_AUTO": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "4", ref twainToolKit); break;
                        case "TWOR_AUTOTEXT": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "5", ref twainToolKit); break;
                        case "TWOR_AUTOPICTURE": sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ORIENTATION, "6", ref twainToolKit); break;
                    }
                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
                }



                // Paper size is always sent, and the entry must be present because ToString is
                // called on it.
                string capPaperSize = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapPaperSize")).Select(x => x.Attribute("value").Value).FirstOrDefault();

                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_SUPPORTEDSIZES, capPaperSize.ToString(), ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);



                // A fixed rotation is sent only when auto-rotate is absent or not "1", so the
                // scanner never receives both an automatic and a fixed rotation from this method.
                if (string.IsNullOrEmpty(capAutoRotate) || !capAutoRotate.Equals("1"))
                {
                    string capRotation = capabilitories.Where(x => x.Attribute("name").Value.Equals("CapRotation")).Select(x => x.Attribute("value").Value).FirstOrDefault();
                    sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.ICAP_ROTATION, capRotation.ToString(), ref twainToolKit);
                    twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
                }


                // The transfer count is the requested quantity, except "0", which becomes "-1",
                // the TWAIN value for transferring all available pages; "5" asks for five images.
                sReturnString = this.capabilityCollection.GetValueToSetCapability(CAP.CAP_XFERCOUNT, quantityAcquire.Equals("0") ? "-1" : quantityAcquire, ref twainToolKit);
                twainToolKit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref sReturnString, ref pData);
            }
        }

        public Int32 GetFileBit(string path)
        {
            // A missing file gives 0 instead of an exception, so callers treat 0 as "depth
            // unknown".
            if (!File.Exists(path))
            {
                return 0;
            }
            Int32 fileBitDepth = 0;

            try
            {
                // Formats that GDI+ cannot open make Image.FromFile throw, and that is caught
                // below so the result is 0; the using block releases the file afterwards.
                using (Image img = Image.FromFile(path))
                {
                    // The depth itself comes from the overload that takes the image's PixelFormat.
                    fileBitDepth = GetFileBit(img.PixelFormat);
                    img.Dispose();
                }
            }
            catch (Exception)
            {
                // Any failure while loading or reading the image falls back to 0, the same value
                // used for a missing file.
                fileBitDepth = 0;

            }

            return fileBitDepth;
        }

    }
}
