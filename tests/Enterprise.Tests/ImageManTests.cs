using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DRARITEC.ImageMan;
using DRARITEC.ImageMan.Barcode;
using DRARITEC.ImageMan.Codecs;
using DRARITEC.ImageMan.Commands;
using DRARITEC.ImageMan.OCR.Tesseract;
using DRARITEC.ImageMan.Winforms;
using Xunit;

namespace Enterprise.Tests
{
    public class ImageManTests
    {
        private const string Text = "The quick brown fox jumps high over the lazy dog, bold kites fly left.";

        // A scanned page: white paper, black scanner border (left 20, top 30, right 25, bottom 15), optional text
        private static ImImage Page(bool withText = false, int width = 400, int height = 500)
        {
            using (var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                g.FillRectangle(Brushes.White, 20, 30, width - 45, height - 45);
                if (withText)
                    DrawText(g, 40, 60, 5);
                return new ImImage(bmp);
            }
        }

        private static void DrawText(Graphics g, int x, int y, int lines)
        {
            using (var font = new Font("DejaVu Sans", 11, GraphicsUnit.Pixel))
                for (int i = 0; i < lines; i++)
                    g.DrawString(Text, font, Brushes.Black, x, y + i * 20);
        }

        private static ImImage TextPage(Color paper, Brush ink, int lines)
        {
            using (var bmp = new Bitmap(480, 60 + lines * 20, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font("DejaVu Sans", 11, GraphicsUnit.Pixel))
            {
                g.Clear(paper);
                for (int i = 0; i < lines; i++)
                    g.DrawString(Text, font, ink, 10, 30 + i * 20);
                return new ImImage(bmp);
            }
        }

        private static int DarkPixels(ImImage img, Rectangle area)
        {
            return Analyze.GetMonochromeBlackPixelCount(img, area);
        }

        [Fact]
        public void GetBorders_FindsThePaperInsideTheScannerBorder_GrayAndOneBit()
        {
            // the paper, kept whole, with at most 3 pixels of the border around it
            var paper = new Rectangle(20, 30, 355, 455);
            using (var page = Page(true))
            using (var oneBit = new ModifyBitDepthCommand { BitDepth = 1 }.Process(page))
            {
                Assert.Equal(1, oneBit.BitDepth);
                foreach (var found in new[] { Analyze.GetBorders(page), Analyze.GetBorders(oneBit) })
                {
                    Assert.True(found.Contains(paper), found.ToString());
                    Assert.True(Rectangle.Inflate(paper, 3, 3).Contains(found), found.ToString());
                }
            }
        }

        [Fact]
        public void IsBlankPage_TellsEmptyPaperFromText()
        {
            using (var blank = TextPage(Color.White, Brushes.Black, 0))
            using (var text = TextPage(Color.White, Brushes.Black, 8))
            {
                Assert.True(Analyze.IsBlankPage(blank));
                Assert.False(Analyze.IsBlankPage(text, BlankPageSensitivity.Lowest));
            }
        }

        [Fact]
        public void IsTextColorInverted_WhiteTextOnBlackIsInverted()
        {
            using (var normal = TextPage(Color.White, Brushes.Black, 8))
            using (var inverted = TextPage(Color.Black, Brushes.White, 8))
            {
                Assert.False(Analyze.IsTextColorInverted(normal));
                Assert.True(Analyze.IsTextColorInverted(inverted));
            }
        }

        [Fact]
        public void IsTextFlipped_UpsideDownTextIsFlipped()
        {
            using (var upright = TextPage(Color.White, Brushes.Black, 10))
            using (var bmp = upright.GetBitmapImage())
            {
                bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
                using (var flipped = new ImImage(bmp))
                {
                    Assert.False(Analyze.IsTextFlipped(upright));
                    Assert.True(Analyze.IsTextFlipped(flipped));
                }
            }
        }

        [Fact]
        public void CropBorderCommand_CutsThePaperOut_WatermarkedWhenUnlicensed()
        {
            using (var page = Page())
            using (var cropped = new CropBorderCommand().Process(page))
            {
                Assert.InRange(cropped.Width, 355, 361);
                Assert.InRange(cropped.Height, 455, 461);
                // no licence: the paper, white before, now carries the watermark
                Assert.True(DarkPixels(cropped, new Rectangle(10, 10, 335, 435)) > 0);
            }
        }

        [Fact]
        public void CleanBorderCommand_WhitensTheBorderInPlace_WatermarkedWhenUnlicensed()
        {
            using (var page = Page())
            {
                var result = new CleanBorderCommand().Process(page);
                Assert.Same(page, result);
                Assert.Equal(400, page.Width);
                Assert.Equal(0, DarkPixels(page, new Rectangle(0, 0, 400, 27)));
                Assert.Equal(0, DarkPixels(page, new Rectangle(0, 0, 17, 500)));
                Assert.True(DarkPixels(page, new Rectangle(20, 30, 355, 455)) > 0);
            }
        }

        [Fact]
        public void Barcodes_GeneratedAreReadBack()
        {
            var decoder = new BarcodeDecoder();
            using (var code128 = new BarcodeEncoder { BarcodeFormat = BarcodeFormat.CODE_128, Content = "LOTE123", Width = 300, Height = 80 }.GenerateBarcode())
            {
                var result = decoder.Decode(code128, new List<BarcodeFormat> { BarcodeFormat.Code39, BarcodeFormat.Code128 });
                Assert.Equal("LOTE123", result.Text);
                Assert.Equal(BarcodeFormat.Code128, result.BarcodeFormat);
            }
        }

        [Fact]
        public void BarcodeDecoder_ThrowsWhenNoBarcodeOfTheFormatsIsThere()
        {
            using (var qr = new BarcodeEncoder { BarcodeFormat = BarcodeFormat.QR, Content = "X" }.GenerateBarcode())
            using (var blank = TextPage(Color.White, Brushes.Black, 0))
            {
                var decoder = new BarcodeDecoder();
                Assert.ThrowsAny<Exception>(() => decoder.Decode(blank, new List<BarcodeFormat> { BarcodeFormat.QRCode }));
                Assert.ThrowsAny<Exception>(() => decoder.Decode(qr, new List<BarcodeFormat> { BarcodeFormat.Code128 }));
                // no reader for Standard 2 of 5: nothing is read, not even the QR code
                Assert.Throws<NotSupportedException>(() => decoder.Decode(qr, new List<BarcodeFormat> { BarcodeFormat.Standard2of5 }));
            }
        }

        [Fact]
        public void Viewer_SavesItsPagesAsPdf()
        {
            string path = Path.Combine(ProgramRunner.NewFolder(), "pages.pdf");
            using (var viewer = new Viewer())
            {
                viewer.Images.Add(Page(true));
                viewer.Images.Add(TextPage(Color.White, Brushes.Black, 3));
                viewer.Save(path, new PdfEncoder { Compression = PdfCompression.JpegLossy, JpegLossyQuality = 60 });
            }
            using (var pdf = PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, pdf.PageCount);
                Assert.Equal(400 * 72.0 / 96, pdf.Pages[0].Width.Point, 1);
            }
        }

        [Fact]
        public void TifEncoder_Jpeg_WritesOneBitPagesToo()
        {
            string path = Path.Combine(ProgramRunner.NewFolder(), "pages.tif");
            using (var viewer = new Viewer())
            {
                viewer.Images.Add(new ModifyBitDepthCommand { BitDepth = 1 }.Process(Page(true)));
                viewer.Images.Add(Page(true));
                viewer.Save(path, new TifEncoder { Compression = TifCompression.JPEG });
                viewer.Load(path);
                Assert.Equal(2, viewer.Images.Count);
            }
        }

        [Fact]
        public void DeskewCommand_LeavesABlankPageUnturned()
        {
            using (var bmp = new Bitmap(200, 100, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(Color.White);
                using (var blank = new ImImage(bmp))
                using (var result = new DeskewCommand().Process(blank))
                    Assert.Equal(new[] { 200, 100, 0 }, new[] { result.Width, result.Height, DarkPixels(result, new Rectangle(0, 0, 200, 100)) });
            }
        }

        [Fact]
        public void ImageCollection_ProcessImage_ReplacesOnlyForNewImageCommands()
        {
            using (var viewer = new Viewer())
            {
                viewer.Images.AutoDispose = true;
                var first = Page();
                viewer.Images.Add(first);
                viewer.Images.ProcessImage(new BlotCommand { BlotColor = Color.White, SourceArea = new Rectangle(0, 0, 400, 500) });
                Assert.Same(first, viewer.Images.CurrentImage);
                Assert.Equal(0, DarkPixels(first, new Rectangle(0, 0, 400, 500)));
                viewer.Images.ProcessImage(new CropCommand(new Rectangle(10, 10, 100, 50)));
                Assert.NotSame(first, viewer.Images.CurrentImage);
                Assert.Equal(100, viewer.Images.CurrentImage.Width);
                Assert.ThrowsAny<Exception>(() => first.Width); // the replaced image was disposed
            }
        }

        [Fact]
        public void ModifyBitDepthCommand_MakesPalettedImages()
        {
            using (var page = Page(true))
            using (var vga = new ModifyBitDepthCommand { BitDepth = 8, PaletteOption = PaletteOptions.VGA }.Process(page))
            using (var b8 = vga.GetBitmapImage())
            {
                Assert.Equal(PixelFormat.Format8bppIndexed, b8.PixelFormat);
                Assert.Equal(Color.White.ToArgb(), b8.GetPixel(200, 400).ToArgb());
            }
        }

        [Fact]
        public void ModifyBitDepthCommand_DitherSpreadsMidGrayOverBlackAndWhite()
        {
            using (var bmp = new Bitmap(64, 64, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(Color.FromArgb(128, 128, 128));
                using (var gray = new ImImage(bmp))
                {
                    var area = new Rectangle(0, 0, 64, 64);
                    foreach (var dither in new[] { DitherOptions.Simple, DitherOptions.Simple2x2 })
                        using (var result = new ModifyBitDepthCommand { BitDepth = 1, DitherOption = dither }.Process(gray))
                            Assert.InRange(DarkPixels(result, area), 64 * 64 * 4 / 10, 64 * 64 * 6 / 10);
                    using (var plain = new ModifyBitDepthCommand { BitDepth = 1 }.Process(gray))
                        Assert.Equal(0, DarkPixels(plain, area));
                }
            }
        }

        [Fact]
        public void DespeckleCommand_RemovesSpecksAndKeepsLargerMarks()
        {
            using (var bmp = new Bitmap(100, 100, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 10, 10, 2, 2);
                    g.FillRectangle(Brushes.Black, 80, 30, 1, 1);
                    g.FillRectangle(Brushes.Black, 40, 40, 20, 8);
                }
                using (var img = new ImImage(bmp))
                using (var clean = new DespeckleCommand().Process(img))
                {
                    Assert.Equal(0, DarkPixels(clean, new Rectangle(0, 0, 100, 35)));
                    Assert.Equal(160, DarkPixels(clean, new Rectangle(0, 35, 100, 65)));
                }
            }
        }

        [Fact]
        public void GetMonochromeBlackPixelCount_CountsOnlyTheArea()
        {
            using (var page = Page())
            {
                // the top border strip: 400 x 30 black, taller image than area
                Assert.Equal(400 * 30, Analyze.GetMonochromeBlackPixelCount(page, new Rectangle(0, 0, 400, 30)));
                Assert.Equal(400 * 500 - 355 * 455, Analyze.GetMonochromeBlackPixelCount(page));
            }
        }

        [Fact]
        public void OcrEngine_IsRefusedWithoutLicence()
        {
            Assert.Throws<LicenseException>(() => new Engine());
        }
    }
}
