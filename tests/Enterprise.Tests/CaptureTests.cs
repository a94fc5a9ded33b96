using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Fenbeto.Econtent.Ecm.Library.Capture;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("USERPROFILE")]
    public class CaptureTests
    {
        // A white A6-like page at 24 bits, a Code 128 barcode (made by 008's GenerateBarcode) when given
        internal static string Page(string folder, string name, string barcode)
        {
            using (var bmp = new Bitmap(600, 800, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                if (barcode != null)
                    using (var code = new GenerateBarcode().Code128(barcode, 400, 120))
                        g.DrawImage(code, 100, 100, code.Width, code.Height);
                g.FillRectangle(Brushes.Black, 50, 400, 500, 10);
                string path = Path.Combine(folder, name);
                bmp.Save(path, ImageFormat.Png);
                return path;
            }
        }

        private static string Settings(string filters, string rules) =>
            "<settings><saveFile extension=\"tif\" bitsPixel=\"24\" format=\"4\" dither=\"0\" palette=\"0\"><additionalSetting><item name=\"compression\" value=\"7\"/></additionalSetting></saveFile>" +
            "<import applyFilter=\"1\" multi=\"1\"/><filters>" + filters + "</filters>" +
            "<barcodeSetting><barcodes><barcode name=\"code128\"/></barcodes><frames choosenFrames=\"ALL\"/><rules>" + rules + "</rules></barcodeSetting></settings>";

        private const string DocRule = "<rule order=\"1\" searchType=\"StartWith\" argument=\"DOC\" exception=\"False\"><fields><field name=\"kind\" value=\"contract\" description=\"Kind\"/></fields></rule>";

        // Runs a form's message loop on its own thread, as the tray program does, and gives the form
        private static Form UiForm()
        {
            Form form = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() => { form = new Form(); form.Load += (s, e) => ready.Set(); Application.Run(form); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return form;
        }

        [Fact]
        public void ScannerPagesAreSavedFilteredAndTheirBarcodesRead()
        {
            string user = ProgramRunner.NewFolder(), scanner = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", user);
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_FOLDER", scanner);
            Page(scanner, "p1.png", "DOC-001");
            Page(scanner, "p2.png", null);
            var form = UiForm();
            using (var capture = new CaptureActions(Settings("<filter id=\"1\" type=\"CROPBORDER\" enabled=\"1\"/>", DocRule), false))
            {
                capture.CreateControlTwain((IntPtr)form.Invoke(new Func<IntPtr>(() => form.Handle)), form);
                Assert.Equal("Folder Scanner", capture.GetDriverScanners());
                Assert.Contains("success", capture.JustAcquire("batch1", null, 1, "TOPDOWN", false, 1, 1, 0, false));
                var files = JArray.Parse(capture.JustReadBarcode("batch1", 1, "TOPDOWN", false, 1, 1, 0, false));
                Assert.Equal(2, files.Count);
                Assert.Equal("DOC-001", (string)files[0]["WithBarcode"]);
                Assert.True(File.Exists((string)files[1]["Full_Path"]));
                Assert.Equal("contract", capture.GetFieldsByRule("DOC-001")[0].Value);
            }
            form.Invoke(new Action(form.Close));
        }
    
        [Fact]
        public void ImportedFilesAreRenamedAndRemoved()
        {
            string folder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            string[] pages = { Page(folder, "a.png", "DOC-002"), Page(folder, "b.png", null) };
            using (var capture = new CaptureActions(Settings("", DocRule), false))
            {
                Assert.Contains("success", capture.JustImportFile("batch2", pages, 1, "TOPDOWN", false, 1, 1, 0, 0, false));
                var files = JArray.Parse(capture.JustReadBarcode("batch2", 1, "TOPDOWN", false, 1, 1, 0, false));
                Assert.Equal("DOC-002", (string)files[0]["WithBarcode"]);
                var second = Guid.Parse((string)files[1]["Id"]);
                capture.RenameFile(second, "renamed");
                string renamed = capture.GetFilePath(second);
                Assert.Equal("renamed.tif", Path.GetFileName(renamed));
                capture.RemoveFile(second);
                Assert.False(File.Exists(renamed));
                Assert.Null(capture.GetFilePath(second));
                Assert.Equal("b", (string)JArray.Parse(capture.AddFile("batch2", pages[1]))[0]["FileName"]);
            }
        }

        // A white page with a black frame (a scanner's unscanned edge) and some lines of "text"
        private static string FramedPage(string folder, string name)
        {
            using (var bmp = new Bitmap(600, 800, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                g.FillRectangle(Brushes.White, 30, 30, 540, 740);
                for (int i = 0; i < 20; i++)
                    g.FillRectangle(Brushes.Black, 80 + (i * 37) % 300, 100 + i * 30, 120, 8);
                string path = Path.Combine(folder, name);
                bmp.Save(path, ImageFormat.Png);
                return path;
            }
        }

        private static string SaveSettings(string extension, int format, int bits, string filters) =>
            "<settings><saveFile extension=\"" + extension + "\" bitsPixel=\"" + bits + "\" format=\"" + format + "\" dither=\"3\" palette=\"3\"><additionalSetting><item name=\"compression\" value=\"4\"/><item name=\"lossyQuality\" value=\"75\"/></additionalSetting></saveFile>" +
            "<import applyFilter=\"1\" multi=\"1\"/><filters>" + filters + "</filters></settings>";

        private static JArray ImportAndRead(CaptureActions capture, string batch, string[] pages, int breakByFileQuantity = 0, bool coverEnable = false)
        {
            Assert.Contains("success", capture.JustImportFile(batch, pages, 1, "TOPDOWN", false, 1, 1, 0, breakByFileQuantity, coverEnable));
            return JArray.Parse(capture.JustReadBarcode(batch, 1, "TOPDOWN", false, 1, 1, breakByFileQuantity, coverEnable));
        }

        [Fact]
        public void PagesMoveInTheBatchAndTheBreakStaysOnTheFirst()
        {
            string folder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            using (var capture = new CaptureActions(Settings("", DocRule), false))
            {
                var files = ImportAndRead(capture, "b", new[] { Page(folder, "a.png", "DOC-001"), Page(folder, "b.png", null), Page(folder, "c.png", null) });
                var ids = files.Select(x => Guid.Parse((string)x["Id"])).ToArray();
                capture.MoveDownFile("b", ids[0]);
                var batch = capture.GetFileByIdentifier("b");
                Assert.Equal(new[] { ids[1], ids[0], ids[2] }, batch.Select(x => x.ID));
                Assert.Equal(new[] { "DOC-001", "", "" }, batch.Select(x => x.BreakByBarcode));
                capture.MoveUpFile("b", ids[2]);
                Assert.Equal(new[] { ids[1], ids[2], ids[0] }, capture.GetFileByIdentifier("b").Select(x => x.ID));
                capture.MoveUpFile("b", ids[2]);
                Assert.Equal(new[] { "DOC-001", "", "" }, capture.GetFileByIdentifier("b").Select(x => x.BreakByBarcode));
                Assert.Equal(ids[2], capture.GetFileByIdentifier("b")[0].ID);
            }
        }

        [Fact]
        public void BatchSplitsByBarcodeRulesAndByCount()
        {
            string folder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            string rules = DocRule + "<rule order=\"2\" searchType=\"RegularExpression\" argument=\"^INV-\\d+$\" exception=\"False\"><fields><field name=\"kind\" value=\"invoice\" description=\"Kind\"/></fields></rule>";
            using (var capture = new CaptureActions(Settings("", rules), false))
            {
                var files = ImportAndRead(capture, "b", new[] { Page(folder, "1.png", "DOC-001"), Page(folder, "2.png", null), Page(folder, "3.png", "INV-42"), Page(folder, "4.png", null) });
                Assert.Equal(new[] { "DOC-001", "", "INV-42", "" }, files.Select(x => (string)x["WithBarcode"]));
                Assert.Equal("invoice", capture.GetFieldsByRule("INV-42")[0].Value);
                Assert.Empty(capture.GetFieldsByRule("XYZ"));
                Assert.Contains("DOC-001♥♥☺INV-42♥♥", capture.GetBatchesToPreIndex(new[] { "b" }));
                var moved = JArray.Parse(capture.BreakToNewBatch("b", "b2", 2));
                Assert.Equal(2, moved.Count);
                Assert.All(capture.GetFileByIdentifier("b2"), x => Assert.Equal("b2", Path.GetFileName(Path.GetDirectoryName(x.FullPath))));
                Assert.Equal("BatchAlreadyExists", capture.BreakToNewBatch("b", "b2", 1));

                var counted = ImportAndRead(capture, "c", new[] { Page(folder, "5.png", null), Page(folder, "6.png", null), Page(folder, "7.png", null) }, breakByFileQuantity: 2);
                Assert.StartsWith("BARDEF_", (string)counted[0]["WithBarcode"]);
                Assert.Equal("", (string)counted[1]["WithBarcode"]);
                Assert.StartsWith("BARDEF_", (string)counted[2]["WithBarcode"]);
            }
        }

        [Fact]
        public void ExceptionRuleDiscardsItsPagesUpToTheNextBarcode()
        {
            string folder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            string rules = DocRule + "<rule order=\"2\" searchType=\"StartWith\" argument=\"SKIP\" exception=\"True\"><fields><field name=\"kind\" value=\"none\" description=\"Kind\"/></fields></rule>";
            using (var capture = new CaptureActions(Settings("", rules), false))
            {
                string[] pages = { Page(folder, "1.png", "DOC-001"), Page(folder, "2.png", null), Page(folder, "3.png", "SKIP-1"), Page(folder, "4.png", null), Page(folder, "5.png", "DOC-002") };
                var files = ImportAndRead(capture, "b", pages);
                Assert.Equal(new[] { "DOC-001", "", "DOC-002" }, files.Select(x => (string)x["WithBarcode"]));
                Assert.Equal(3, Directory.GetFiles(Path.GetDirectoryName((string)files[0]["Full_Path"])).Length);
            }
        }

        [Fact]
        public void CoverSheetStartsItsBatch()
        {
            string folder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            string cover = Path.Combine(folder, "0.png");
            using (var qr = new GenerateBarcode().QRCode("<cover u=\"LOTCOVER\"><ac>LOTE-42</ac><index>42</index><batch id=\"7\" ct=\"2\" qd=\"1\" qf=\"3\" r=\"0\"/></cover>", 220, 220, Fenbeto.Econtent.Ecm.Library.Capture.ErrorCorrectionLevel.M))
            using (var page = new Bitmap(900, 1200, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.DrawImage(qr, 660, 10, 220, 220);
                page.Save(cover, ImageFormat.Png);
            }
            using (var capture = new CaptureActions(Settings("", DocRule), false))
            {
                var files = ImportAndRead(capture, "scan", new[] { cover, Page(folder, "1.png", null) }, coverEnable: true);
                Assert.Equal(new[] { "LOTE-42", "LOTE-42" }, files.Select(x => (string)x["DocumentId"]));
                Assert.Equal("LOTE-42", (string)files[0]["WithBarcode"]);
                Assert.Contains("LOTCOVER", capture.GetCoversToValidate(new[] { "LOTE-42" }));
                var info = System.Xml.Linq.XElement.Parse("<batch><info creationDate=\"\" identification=\"\"><limits><document/><files/></limits></info></batch>");
                capture.ReallocateCoverFiles(info);
                Assert.All(capture.GetFileByIdentifier("LOTE-42"), x => Assert.Equal("LOTE-42", Path.GetFileName(Path.GetDirectoryName(x.FullPath))));
                var saved = System.Xml.Linq.XElement.Load(Path.Combine(capture.PathToSaveTemporarily, "LOTE-42", "LOTE-42.xml"));
                Assert.Equal("LOTE-42", saved.Element("info").Attribute("identification").Value);
                Assert.Equal("3", saved.Element("info").Element("limits").Element("files").Value);
            }
        }

        [Fact]
        public void TiffIsSavedAgainWithTheCompressionAsked()
        {
            string tiff = Path.Combine(ProgramRunner.NewFolder(), "crop.tif");
            using (var bmp = new Bitmap(FramedPage(Path.GetDirectoryName(tiff), "crop.png")))
                bmp.Save(tiff, ImageFormat.Tiff);
            long size = new FileInfo(tiff).Length;
            CaptureActions.GetTiffCompressionAndSave(new System.Collections.Generic.Dictionary<int, string> { { 7, "TifLzw" } }, tiff);
            using (var tif = BitMiracle.LibTiff.Classic.Tiff.Open(tiff, "r"))
                Assert.Equal(BitMiracle.LibTiff.Classic.Compression.LZW, (BitMiracle.LibTiff.Classic.Compression)tif.GetField(BitMiracle.LibTiff.Classic.TiffTag.COMPRESSION)[0].ToInt());
            Assert.True(new FileInfo(tiff).Length < size);
            CaptureActions.GetTiffCompressionAndSave(new System.Collections.Generic.Dictionary<int, string> { { 5, "TifGroup4" } }, tiff);
            using (var tif = BitMiracle.LibTiff.Classic.Tiff.Open(tiff, "r"))
            {
                Assert.Equal(BitMiracle.LibTiff.Classic.Compression.CCITTFAX4, (BitMiracle.LibTiff.Classic.Compression)tif.GetField(BitMiracle.LibTiff.Classic.TiffTag.COMPRESSION)[0].ToInt());
                Assert.Equal(1, tif.GetField(BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE)[0].ToInt());
            }
        }

        [Fact]
        public void ImportedPagesAreMadeOneBitBeforeSaving()
        {
            string folder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            using (var capture = new CaptureActions(SaveSettings("pdf", 5, 1, ""), false))
            {
                var files = ImportAndRead(capture, "b", new[] { FramedPage(folder, "a.png") });
                string pdf = File.ReadAllText((string)files[0]["Full_Path"], System.Text.Encoding.ASCII);
                Assert.Contains("/BitsPerComponent 1", pdf);
            }
        }

        [Fact]
        public void BordersAreCleanedAndBlankPagesDropped()
        {
            string folder = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            string filters = "<filter id=\"6\" type=\"CLEANBORDER\" enabled=\"1\"/><filter id=\"7\" type=\"BLANKPAGEREMOVAL\" enabled=\"1\"><additionalSetting><item name=\"size\" value=\"12000\"/></additionalSetting></filter>";
            using (var capture = new CaptureActions(SaveSettings("jpg", 8, 24, filters), false))
            {
                var files = ImportAndRead(capture, "b", new[] { FramedPage(folder, "a.png"), Page(folder, "b.png", null) });
                var kept = capture.GetFileByIdentifier("b");
                Assert.Single(kept);
                Assert.StartsWith("I-a_", Path.GetFileName(kept[0].FullPath));
                Assert.Single(Directory.GetFiles(Path.GetDirectoryName(kept[0].FullPath)));
                using (var page = new Bitmap(kept[0].FullPath))
                    Assert.True(page.GetPixel(5, 5).R > 200 && page.GetPixel(595, 795).R > 200);
            }
        }

        [Fact]
        public void ScannedPageIsReplacedByANewScan()
        {
            string user = ProgramRunner.NewFolder(), scanner = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", user);
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_FOLDER", scanner);
            Page(scanner, "p1.png", "DOC-003");
            Page(scanner, "p2.png", null);
            var form = UiForm();
            using (var capture = new CaptureActions(Settings("", DocRule), false))
            {
                capture.CreateControlTwain((IntPtr)form.Invoke(new Func<IntPtr>(() => form.Handle)), form);
                capture.JustAcquire("batch4", null, 1, "TOPDOWN", false, 1, 1, 0, false);
                var files = JArray.Parse(capture.JustReadBarcode("batch4", 1, "TOPDOWN", false, 1, 1, 0, false));
                var first = Guid.Parse((string)files[0]["Id"]);
                string old = capture.GetFilePath(first);
                foreach (string page in Directory.GetFiles(scanner))
                    File.Delete(page);
                Page(scanner, "p3.png", null);
                var replaced = JArray.Parse(capture.ReplaceFile(first, 1, "TOPDOWN", false, 1, 1, 0));
                var batch = capture.GetFileByIdentifier("batch4");
                Assert.Equal(2, batch.Count);
                Assert.Equal((string)replaced[0]["ID"], batch[0].ID.ToString());
                Assert.Equal("DOC-003", batch[0].BreakByBarcode);
                Assert.True(File.Exists(batch[0].FullPath));
                Assert.False(File.Exists(old));
            }
            form.Invoke(new Action(form.Close));
        }

        [Fact]
        public void GeneratedQRCodeIsReadBack()
        {
            string folder = ProgramRunner.NewFolder();
            using (var qr = new GenerateBarcode().QRCode("COVER-7", 300, 300, Fenbeto.Econtent.Ecm.Library.Capture.ErrorCorrectionLevel.M))
            using (var page = new Bitmap(600, 600, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.DrawImage(qr, 100, 100, 300, 300);
                page.Save(Path.Combine(folder, "qr.png"), ImageFormat.Png);
            }
            var setting = System.Xml.Linq.XDocument.Parse("<barcodeSetting><barcodes><barcode name=\"qrcode\"/></barcodes><rules/></barcodeSetting>");
            string xml = Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.FindBarcode(Path.Combine(folder, "qr.png"),
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.GetPossibleFormats(setting), null, 1,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.BarcodeArea.Quadrant_0_1_2_3,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.Direction.TopDown, false, 1, 1);
            Assert.Contains("COVER-7", xml);
        }

        [Fact]
        public void GeneratedCode39IsReadBack()
        {
            string path = Path.Combine(ProgramRunner.NewFolder(), "c39.png");
            using (var code = new GenerateBarcode().Code39("doc 39/AB", 400, 120))
            using (var page = new Bitmap(600, 400, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.DrawImage(code, 100, 100, code.Width, code.Height);
                page.Save(path, ImageFormat.Png);
            }
            var setting = System.Xml.Linq.XDocument.Parse("<barcodeSetting><barcodes><barcode name=\"code39\"/></barcodes><rules/></barcodeSetting>");
            string xml = Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.FindBarcode(path,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.GetPossibleFormats(setting), null, 1,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.BarcodeArea.Quadrant_0_1_2_3,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.Direction.TopDown, false, 1, 1);
            Assert.Equal("39/AB", System.Xml.Linq.XElement.Parse(xml).Element("barcode").Value);
            // three slices, only the first read: middle-to-tip starts at the middle one, where the code is
            Assert.Contains("39/AB", Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.FindBarcode(path,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.GetPossibleFormats(setting), null, 3,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.BarcodeArea.Quadrant_0_1_2_3,
                Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing.Direction.MiddleTipVertically, false, 1, 1));
        }

        [Fact]
        public void AddPageWithoutFiltersSavesTheScannedPage()
        {
            string scanner = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_FOLDER", scanner);
            Page(scanner, "p1.png", null);
            var form = UiForm();
            using (var capture = new CaptureActions(SaveSettings("jpg", 8, 24, ""), false))
            {
                capture.CreateControlTwain((IntPtr)form.Invoke(new Func<IntPtr>(() => form.Handle)), form);
                var page = JObject.Parse(capture.AddPageWithoutFilters("b"));
                using (var saved = new Bitmap((string)page["FullPath"]))
                    Assert.Equal(800, saved.Height);
                File.Delete(Path.Combine(scanner, "p1.png"));
                Assert.Null(capture.AddPageWithoutFilters("b"));
            }
            form.Invoke(new Action(form.Close));
        }

        [Fact]
        public void GreyScaleJpegIsSavedGrey()
        {
            string scanner = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_FOLDER", scanner);
            using (var red = new Bitmap(200, 200))
            {
                using (var g = Graphics.FromImage(red))
                    g.Clear(Color.Red);
                red.Save(Path.Combine(scanner, "red.png"), ImageFormat.Png);
            }
            var form = UiForm();
            using (var capture = new CaptureActions(SaveSettings("jpg", 8, 24, "").Replace("</additionalSetting>", "<item name=\"grayScale\" value=\"1\"/></additionalSetting>"), false))
            {
                capture.CreateControlTwain((IntPtr)form.Invoke(new Func<IntPtr>(() => form.Handle)), form);
                capture.JustAcquire("g", null, 1, "TOPDOWN", false, 1, 1, 0, false);
                var files = JArray.Parse(capture.JustReadBarcode("g", 1, "TOPDOWN", false, 1, 1, 0, false));
                using (var page = new Bitmap((string)files[0]["Full_Path"]))
                    Assert.InRange(page.GetPixel(100, 100).R - page.GetPixel(100, 100).B, -3, 3);
            }
            form.Invoke(new Action(form.Close));
        }

        [Fact]
        public void ScannedPageIsSavedAsTifr()
        {
            string scanner = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_FOLDER", scanner);
            Page(scanner, "p1.png", null);
            var form = UiForm();
            using (var capture = new CaptureActions(SaveSettings("tifr", 4, 24, ""), false))
            {
                capture.CreateControlTwain((IntPtr)form.Invoke(new Func<IntPtr>(() => form.Handle)), form);
                capture.JustAcquire("r", null, 1, "TOPDOWN", false, 1, 1, 0, false);
                var files = JArray.Parse(capture.JustReadBarcode("r", 1, "TOPDOWN", false, 1, 1, 0, false));
                Assert.True(File.Exists((string)files[0]["Full_Path"]));
            }
            form.Invoke(new Action(form.Close));
        }

        [Fact]
        public void MultipageTiffIsImportedPageByPage()
        {
            string tiff = Path.Combine(ProgramRunner.NewFolder(), "three.tif");
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            using (var viewer = new DRARITEC.ImageMan.Winforms.Viewer())
            {
                for (int i = 1; i <= 3; i++)
                    using (var page = new Bitmap(100 * i, 200, PixelFormat.Format24bppRgb))
                        viewer.Images.Add(new DRARITEC.ImageMan.ImImage(page));
                viewer.Save(tiff, new DRARITEC.ImageMan.Codecs.TifEncoder());
            }
            using (var capture = new CaptureActions(SaveSettings("jpg", 8, 24, ""), false))
            {
                Assert.Equal(new[] { 100, 200, 300 }, ImportAndRead(capture, "j", new[] { tiff }).Select(x => (int)x["Width"]));
                Assert.Equal(new[] { 100, 200, 300 }, capture.GetFileByIdentifier("j").Select(x => Image.FromFile(x.FullPath).Width));
            }
            // text, blank, text (turned): the blank page is dropped, pages 1 and 3 keep their files
            string folder = Path.GetDirectoryName(tiff), blank = Path.Combine(folder, "blank.tif");
            using (var viewer = new DRARITEC.ImageMan.Winforms.Viewer())
            using (var text = new Bitmap(FramedPage(folder, "t.png")))
            using (var white = new Bitmap(500, 700, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(white)) g.Clear(Color.White);
                viewer.Images.Add(new DRARITEC.ImageMan.ImImage(text));
                viewer.Images.Add(new DRARITEC.ImageMan.ImImage(white));
                text.RotateFlip(RotateFlipType.Rotate90FlipNone);
                viewer.Images.Add(new DRARITEC.ImageMan.ImImage(text));
                viewer.Save(blank, new DRARITEC.ImageMan.Codecs.TifEncoder());
            }
            using (var capture = new CaptureActions(SaveSettings("jpg", 8, 24, "<filter id=\"7\" type=\"BLANKPAGEREMOVAL\" enabled=\"1\"><additionalSetting><item name=\"size\" value=\"12000\"/></additionalSetting></filter>"), false))
            {
                Assert.Equal(new[] { 600, 800 }, ImportAndRead(capture, "k", new[] { blank }).Select(x => (int)x["Width"]));
                var kept = capture.GetFileByIdentifier("k");
                Assert.Equal(new[] { 600, 800 }, kept.Select(x => Image.FromFile(x.FullPath).Width));
                Assert.Equal(2, Directory.GetFiles(Path.GetDirectoryName(kept[0].FullPath)).Length);
            }
            using (var capture = new CaptureActions(SaveSettings("tif", 4, 1, ""), false))
            using (var tif = BitMiracle.LibTiff.Classic.Tiff.Open((string)ImportAndRead(capture, "t", new[] { tiff })[0]["Full_Path"], "r"))
                Assert.Equal(3, tif.NumberOfDirectories());
        }
}
}
