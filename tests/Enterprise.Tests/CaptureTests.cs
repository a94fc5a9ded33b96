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
        private static string Page(string folder, string name, string barcode)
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
            }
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
}
}
