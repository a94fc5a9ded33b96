using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BitMiracle.LibTiff.Classic;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.IO.Entities;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;
using Color = System.Drawing.Color;
using Compression = BitMiracle.LibTiff.Classic.Compression;
using IOColor = Fenbeto.Econtent.Ecm.Library.IO.Enums.Color;
using IOCompression = Fenbeto.Econtent.Ecm.Library.IO.Enums.Compression;
using Fenbeto.Econtent.Ecm.Library.IO.PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;
using AsposeDocument = Aspose.Pdf.Document;

namespace Enterprise.Tests
{
    public class IOTests
    {
        private static readonly FileStorageBiz Storage = new FileStorageBiz();

        private static string Png(string folder, string name, Color color, int width = 120, int height = 80)
        {
            var path = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.FillRectangle(new SolidBrush(color), 10, 10, width / 2, height / 2);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private static string Pdf(string folder, string name, int pages)
        {
            var path = Path.Combine(folder, name);
            using (var document = new PdfDocument())
            {
                for (var i = 0; i < pages; i++) document.AddPage();
                document.Save(path);
            }
            return path;
        }

        private static TiffImageFacts ReadTiff(string path)
        {
            using (var tif = Tiff.Open(path, "r"))
                return new TiffImageFacts
                {
                    Pages = tif.NumberOfDirectories(),
                    Compression = (Compression)tif.GetField(TiffTag.COMPRESSION)[0].ToInt(),
                    Bits = tif.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt(),
                    Dpi = tif.GetField(TiffTag.XRESOLUTION)[0].ToFloat(),
                    Artist = tif.GetField(TiffTag.ARTIST)?[0].ToString()
                };
        }

        private class TiffImageFacts
        {
            public int Pages, Bits;
            public Compression Compression;
            public float Dpi;
            public string Artist;
        }

        [Fact]
        public void FileStorage_SavesAFile_ReadsItBack_WithItsHashes()
        {
            var path = Path.Combine(ProgramRunner.NewFolder(), "sub", "nota.txt");

            Storage.SaveContents("conteúdo do arquivo", path);

            var bytes = Encoding.UTF8.GetBytes("conteúdo do arquivo");
            Assert.Equal("conteúdo do arquivo", Storage.GetTextContent(path, Encoding.UTF8));
            Assert.Equal(BitConverter.ToString(SHA256.Create().ComputeHash(bytes)).Replace("-", ""), Storage.GetFileHash(path));
            Assert.Equal(Storage.GetFileHash(path).ToLowerInvariant(), Storage.GetSHA256(path));
            Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(bytes)).Replace("-", "").ToLowerInvariant(), Storage.GetMD5(path));
            Assert.Equal("data:text/plain;base64," + Convert.ToBase64String(bytes), Storage.GetFileContentToHtml(path));
            Assert.Equal(FileExtension.Pdf, Storage.GetFileExtensionEnum(".PDF"));
        }

        [Fact]
        public void ImageBiz_MakesAThumbnail_AndExtractsATiffPage()
        {
            var folder = ProgramRunner.NewFolder();
            var tiff = Path.Combine(folder, "out", "two.tif");
            var converter = new TiffAsposeFileConverter(Storage);
            converter.Setup(IOCompression.Lzw, IOColor.Rgb, 150, null);
            converter.ProcessFiles(new List<string> { Png(folder, "a.png", Color.Red), Png(folder, "b.png", Color.Blue) }, Path.Combine(folder, "tmp"), tiff);
            var images = new ImageBiz(Storage);

            var pages = images.FileToThumbnail(tiff, Path.Combine(folder, "thumb", "two"), 60, false);

            Assert.Equal(2, pages);
            using (var thumb = Image.FromFile(Path.Combine(folder, "thumb", "two.jpg")))
                Assert.Equal(new Size(60, 40), thumb.Size);
            using (var second = (Bitmap)images.GetTiffImage(tiff, 1))
            {
                var pixel = second.GetPixel(20, 20);
                Assert.True(pixel.B > 200 && pixel.R < 50, pixel.ToString());
            }
        }

        [Fact]
        public void TiffConverter_MergesTwoFilesOfTheSameName()
        {
            var folder = ProgramRunner.NewFolder();
            var converter = new TiffAsposeFileConverter(Storage);
            converter.Setup(IOCompression.Lzw, IOColor.Rgb, 150, null);
            var sources = new[] { "a", "b" }.Select(d => Png(Directory.CreateDirectory(Path.Combine(folder, d)).FullName, "p.png", Color.Red)).ToList();
            converter.ConvertFile(sources[0], Path.Combine(folder, "warm.tif")); // warmed up: both files converted in the same second
            converter.ProcessFiles(sources, Path.Combine(folder, "tmp"), Path.Combine(folder, "two.tif"));

            using (var tiff = Image.FromFile(Path.Combine(folder, "two.tif")))
                Assert.Equal(2, tiff.GetFrameCount(FrameDimension.Page));
        }

        [Fact]
        public void TiffConverter_WritesTheCompressionColourDpiAndTagsAsked()
        {
            var folder = ProgramRunner.NewFolder();
            var source = Png(folder, "scan.png", Color.DarkGreen);
            var converter = new TiffAsposeFileConverter(Storage);
            var details = new ConvertDetails { Artist = "Fenbeto", Copyright = "(c)", Description = "lote 7", Software = "eContent" };

            converter.Setup(IOCompression.FaxGroup4, IOColor.BlackWhite, 200, details);
            converter.ProcessFile(source, Path.Combine(folder, "tmp"), Path.Combine(folder, "g4.tif"));
            converter.Setup(IOCompression.Lzw, IOColor.Gray, 300, null);
            converter.ProcessFile(source, Path.Combine(folder, "tmp"), Path.Combine(folder, "gray.tif"));

            var g4 = ReadTiff(Path.Combine(folder, "g4.tif"));
            Assert.Equal((Compression.CCITTFAX4, 1, 200f, "Fenbeto"), (g4.Compression, g4.Bits, g4.Dpi, g4.Artist));
            var gray = ReadTiff(Path.Combine(folder, "gray.tif"));
            Assert.Equal((Compression.LZW, 8, 300f), (gray.Compression, gray.Bits, gray.Dpi));
            using (var bitmap = new Bitmap(Path.Combine(folder, "gray.tif")))
            {
                var pixel = bitmap.GetPixel(20, 20);
                Assert.True(pixel.R == pixel.G && pixel.G == pixel.B && pixel.R < 128, pixel.ToString());
            }
            using (var bitmap = new Bitmap(Path.Combine(folder, "g4.tif")))
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(20, 20).ToArgb());
        }

        [Fact]
        public void TiffConverter_RefusesFaxCompressionWithColour_AndRendersTextFiles()
        {
            var folder = ProgramRunner.NewFolder();
            var converter = new TiffAsposeFileConverter(Storage);

            Assert.Throws<InvalidOperationException>(() => converter.Setup(IOCompression.FaxGroup3, IOColor.Gray, 200, null));
            Assert.Throws<Exception>(() => converter.ConvertFile(Png(folder, "x.png", Color.Red), Path.Combine(folder, "x.png")));

            var text = Path.Combine(folder, "carta.txt");
            File.WriteAllLines(text, Enumerable.Range(1, 80).Select(i => "linha " + i));
            converter.Setup(IOCompression.Rle, IOColor.BlackWhite, 100, null);
            converter.ProcessFile(text, Path.Combine(folder, "tmp"), Path.Combine(folder, "carta.tif"));
            var facts = ReadTiff(Path.Combine(folder, "carta.tif"));
            Assert.Equal((2, Compression.CCITTRLE), (facts.Pages, facts.Compression));
        }

        [Fact]
        public void PdfDocument_CountsPages()
        {
            var path = Pdf(ProgramRunner.NewFolder(), "tres.pdf", 3);

            Assert.Equal(3, new PdfAsposeDocument(Storage).GetPagesNumber(path));
            Assert.Equal(3, new PdfSharpDocument().GetPagesNumber(path));
        }

        [Fact]
        public void PdfConverter_MergesPdfAndImagePages_WithFooters()
        {
            var folder = ProgramRunner.NewFolder();
            var converter = new PdfAsposeFileConverter();

            var merged = converter.GetStreamPdfMergedSupportedFiles(new[]
            {
                (Pdf(folder, "a.pdf", 2), FileExtension.Pdf, "Documento 7"),
                (Png(folder, "b.png", Color.Red), FileExtension.Png, (string)null)
            }, out var pages, "Página");
            var footed = converter.SetFooterPdf(Pdf(folder, "c.pdf", 2), "Página", "Impresso por teste");

            Assert.Equal(3, pages);
            using (var pdf = PdfReader.Open(merged, PdfDocumentOpenMode.Import))
                Assert.Equal(new[] { 842, 842, 60 }, pdf.Pages.Cast<PdfPage>().Select(p => (int)p.Height.Point));
            using (var pdf = PdfReader.Open(footed, PdfDocumentOpenMode.Import))
                Assert.NotNull(pdf.Pages[1].Resources.Elements.GetDictionary("/Font"));
        }

        [Fact]
        public void CoverCreator_DrawsAQrCodeThatZxingReadsBack()
        {
            var folder = ProgramRunner.NewFolder();
            var document = new AsposeDocument(Pdf(folder, "capa.pdf", 1));

            new PdfAsposeCoverCreator().CreateQrCode(ref document, "LOTE-2024-0007", 380, 650, 560, 830);
            var saved = Path.Combine(folder, "capa-qr.pdf");
            using (var output = File.Create(saved)) document.Save(output);

            using (var pdf = PdfReader.Open(saved, PdfDocumentOpenMode.Import))
            {
                var xobjects = pdf.Pages[0].Resources.Elements.GetDictionary("/XObject");
                var image = (PdfDictionary)((PdfReference)xobjects.Elements.Values.Single()).Value;
                Assert.Equal("/DCTDecode", image.Elements.GetName("/Filter"));
                using (var bitmap = new Bitmap(new MemoryStream(image.Stream.Value)))
                    Assert.Equal("LOTE-2024-0007", new ZXing.BarcodeReader().Decode(bitmap)?.Text);
            }
        }

        [Fact]
        public async Task SignedPdf_SignatureIsFound_AndItsCertificateExtracted_WithTheNtpTime()
        {
            var folder = ProgramRunner.NewFolder();
            var certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "io-signer.pfx"), "teste");
            var ntpTime = certificate.NotBefore.ToUniversalTime().AddDays(1).AddSeconds(-certificate.NotBefore.Second);
            var signed = Path.Combine(folder, "out", "assinado.pdf");

            using (var ntp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                NtpServerInterface.Server = "127.0.0.1:" + ((IPEndPoint)ntp.Client.LocalEndPoint).Port;
                var answer = Task.Run(() =>
                {
                    var client = new IPEndPoint(IPAddress.Any, 0);
                    ntp.Receive(ref client);
                    var reply = new byte[48];
                    var seconds = (uint)(ntpTime - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                    BitConverter.GetBytes(seconds).Reverse().ToArray().CopyTo(reply, 40);
                    ntp.Send(reply, reply.Length, client);
                });
                var size = new PdfAsposeFileSign().SignPdf(certificate, Pdf(folder, "contrato.pdf", 2), signed, true);
                await answer;
                Assert.Equal(new FileInfo(signed).Length, size);
            }

            var pdfSharp = new PdfSharpDigitalSignatureBiz();
            var signatures = new DigitalSignatureBiz(Storage, pdfSharp);
            Assert.True(signatures.HasSignature(signed));
            Assert.Equal(certificate.Thumbprint, signatures.GetCertificateByIndex(signed, 0).Thumbprint);
            using (var stream = Storage.GetStream(signed))
                Assert.Equal(certificate.Thumbprint, pdfSharp.ExtractCertificates(stream).Single().Thumbprint);
            var (details, validity) = signatures.GetSignaturesDetailsAndValidity(signed);
            Assert.Equal(ntpTime.ToLocalTime(), details.Single().SignDate);
            // A self-signed certificate has no trusted chain
            Assert.Equal(DigitalSignatureStatus.IsInvalidCertificate, validity.SignaturesStatus.Single());
            Assert.False(signatures.HasSignature(Pdf(folder, "sem.pdf", 1)));
        }

        [Fact]
        public void PdfSharpSignatures_SkipAnUnsignedSignatureField()
        {
            var path = Path.Combine(ProgramRunner.NewFolder(), "campo.pdf");
            using (var document = new PdfDocument())
            {
                var page = document.AddPage();
                var field = new PdfDictionary(document);
                field.Elements.SetName("/Subtype", "/Widget");
                field.Elements.SetName("/FT", "/Sig");
                field.Elements.SetString("/T", "Assinatura");
                field.Elements["/Rect"] = new PdfRectangle(new XRect(40, 40, 200, 50));
                document.Internals.AddObject(field);
                page.Elements["/Annots"] = new PdfArray(document, field.Reference);
                document.Save(path);
            }

            using (var stream = Storage.GetStream(path))
                Assert.Empty(new PdfSharpDigitalSignatureBiz().ExtractCertificates(stream));
        }

        /// <summary>A PDF form template: one page, a text field per name ("a.b": field b, kid of field a).</summary>
        private static string Form(params string[] names)
        {
            var danfe = Path.Combine(ProgramRunner.NewFolder(), "danfe.pdf");
            using (var template = new PdfDocument())
            {
                var page = template.AddPage();
                var annots = new PdfArray(template);
                var fields = new PdfArray(template);
                var y = 100;
                foreach (var name in names)
                {
                    var field = new PdfDictionary(template);
                    field.Elements.SetName("/Type", "/Annot");
                    field.Elements.SetName("/Subtype", "/Widget");
                    field.Elements.SetName("/FT", "/Tx");
                    field.Elements.SetString("/T", name.Split('.').Last());
                    field.Elements.SetString("/DA", "/Helv 8 Tf 0 g");
                    field.Elements["/Rect"] = new PdfRectangle(new XRect(40, y += 20, 300, 14));
                    template.Internals.AddObject(field);
                    annots.Elements.Add(field.Reference);
                    var top = field;
                    if (name.Contains('.'))
                    {
                        top = new PdfDictionary(template);
                        top.Elements.SetString("/T", name.Split('.')[0]);
                        top.Elements["/Kids"] = new PdfArray(template, field.Reference);
                        template.Internals.AddObject(top);
                        field.Elements.SetReference("/Parent", top);
                    }
                    fields.Elements.Add(top.Reference);
                }
                page.Elements["/Annots"] = annots;
                var form = new PdfDictionary(template);
                form.Elements["/Fields"] = fields;
                template.Internals.AddObject(form);
                template.Internals.Catalog.Elements.SetReference("/AcroForm", form);
                template.Save(danfe);
            }
            return danfe;
        }

        [Fact]
        public void NFeXml_FillsTheDanfeForm_OnePagePerTenItems()
        {
            var danfe = Form("RazaoSocial", "ChaveAcesso", "FolhaNF", "CNPJEmitent", "DtEmissao", "ValorTotalNota", "EnderecoEmitente");
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var key = "35240512345678000195550010000012341000012345";
            var xml = new XElement(ns + "nfeProc",
                new XAttribute("xmlns", ns.NamespaceName),
                new XElement(ns + "NFe", new XElement(ns + "infNFe", new XAttribute("Id", "NFe" + key),
                    new XElement(ns + "ide", new XElement(ns + "nNF", "1234"), new XElement(ns + "dhEmi", "2024-05-10T09:30:00-03:00")),
                    new XElement(ns + "emit", new XElement(ns + "CNPJ", "12345678000195"), new XElement(ns + "xNome", "Fenbeto Ltda"),
                        new XElement(ns + "enderEmit", new XElement(ns + "xLgr", "Rua A"), new XElement(ns + "nro", "10"),
                            new XElement(ns + "xBairro", "Centro"), new XElement(ns + "xMun", "Campinas"), new XElement(ns + "UF", "SP"))),
                    Enumerable.Range(1, 12).Select(i => new XElement(ns + "det", new XElement(ns + "prod",
                        new XElement(ns + "cProd", "P" + i), new XElement(ns + "xProd", "Produto " + i), new XElement(ns + "qCom", "1")))),
                    new XElement(ns + "total", new XElement(ns + "ICMSTot", new XElement(ns + "vNF", "1500.5"))))),
                new XElement(ns + "protNFe", new XElement(ns + "infProt", new XElement(ns + "nProt", "135240000000001"))));

            var bytes = new PdfAsposeXmlConverter().ConvertNFeXmlToByteArray(danfe, xml, "4.00");

            using (var pdf = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, pdf.PageCount);
                var values = pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm").Elements.GetArray("/Fields").Elements
                    .Select(r => (PdfDictionary)((PdfReference)r).Value).ToList();
                Assert.Equal(14, values.Count);
                Assert.All(values, f => Assert.Equal(1, f.Elements.GetInteger("/Ff") & 1));
                string Value(string name, int page) => values.Where(f => f.Elements.GetString("/T") == name).ElementAt(page).Elements.GetString("/V");
                Assert.Equal(("Fenbeto Ltda", key, "12.345.678/0001-95", "10/05/2024"),
                    (Value("RazaoSocial", 0), Value("ChaveAcesso", 0), Value("CNPJEmitent", 0), Value("DtEmissao", 0)));
                Assert.Equal(("1/2", "2/2"), (Value("FolhaNF", 0), Value("FolhaNF", 1)));
                Assert.Equal(string.Format("{0:0.00}", 1500.5m), Value("ValorTotalNota", 1));
                Assert.Equal("Rua A, 10 - Centro - Campinas/SP", Value("EnderecoEmitente", 0));
                Assert.All(pdf.Pages.Cast<PdfPage>(), p => Assert.NotNull(p.Resources.Elements.GetDictionary("/XObject")));
            }
        }

        [Fact]
        public void NFeXml_FillsTheInstallmentsAfterTheInvoice_AndAFractionalQuantity()
        {
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var xml = new XElement(ns + "nfeProc", new XAttribute("xmlns", ns.NamespaceName),
                new XElement(ns + "NFe", new XElement(ns + "infNFe", new XAttribute("Id", "NFe35240512345678000195550010000012341000012345"),
                    new XElement(ns + "det", new XElement(ns + "prod", new XElement(ns + "qCom", "2.5000"))),
                    new XElement(ns + "cobr", new XElement(ns + "fat", new XElement(ns + "nFat", "1234")), new XElement(ns + "dup", new XElement(ns + "nDup", "001"))))));

            var bytes = new PdfAsposeXmlConverter().ConvertNFeXmlToByteArray(Form("NumDuplicata.1", "QtdProd.0"), xml, "4.00");

            using (var pdf = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
                Assert.Equal(new[] { "001", 2.5m.ToString("0.####") }, pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm").Elements
                    .GetArray("/Fields").Elements.Select(r => ((PdfDictionary)((PdfReference)r).Value).Elements.GetArray("/Kids").Elements
                    .Select(k => ((PdfDictionary)((PdfReference)k).Value).Elements.GetString("/V")).Single()));
        }

        /// <summary>An NF-e event (procEventoNFe) signed with a certificate whose CN is "name:CNPJ" (made with openssl).</summary>
        [Fact]
        public void NFeEventXml_FillsTheEventForm_WithTheCertificatesName()
        {
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe", ds = "http://www.w3.org/2000/09/xmldsig#";
            var key = "35240512345678000195550010000012341000012345";
            var certificate = "MIIBoTCCAUegAwIBAgIUNZwudZCWfORrKlDrS7g6fcoUvQkwCgYIKoZIzj0EAwIwJjEkMCIGA1UEAwwbRkVOQkVUTyBMVERBOjEyMzQ1Njc4MDAwMTk1MB4XDTI2MTIxMTA3MTM0N1oXDTM2MTIwODA3MTM0N1owJjEkMCIGA1UEAwwbRkVOQkVUTyBMVERBOjEyMzQ1Njc4MDAwMTk1MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEh/qcDEEmSJliUpb7zX65KCz/0Vg9OaC4k+pLQAmmWaRcrzPuVpFkyVXyG+4Arku/0ktezmRX+MXzUcGttZ5usaNTMFEwHQYDVR0OBBYEFEKlQP6zrbi2qO5fkVY5vq8Vr2pMMB8GA1UdIwQYMBaAFEKlQP6zrbi2qO5fkVY5vq8Vr2pMMA8GA1UdEwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDSAAwRQIgee0y3H1yrUTQI5b6YIRum//USeCzJe7riZY3+hdpaHwCIQDNitTPOe1quE54uU9lOs0bPgO6UjjfB5Xkz/KY6VafaQ==";
            var xml = new XElement(ns + "procEventoNFe",
                new XElement(ns + "evento", new XElement(ns + "infEvento", new XElement(ns + "chNFe", key), new XElement(ns + "tpAmb", "1")),
                    new XElement(ds + "Signature", new XElement(ds + "KeyInfo", new XElement(ds + "X509Data", new XElement(ds + "X509Certificate", certificate))))),
                new XElement(ns + "retEvento", new XElement(ns + "infEvento", new XElement(ns + "cStat", "135"))));

            var bytes = new PdfAsposeXmlConverter().ConvertCNFeXmlToByteArray(Form("EmitenteNome", "ChaveAcesso", "Ambiente", "CodStatusResposta"), xml, "1.00");

            using (var pdf = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
                Assert.Equal(new[] { "FENBETO LTDA", key, "1 - Produção", "135" }, pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm").Elements
                    .GetArray("/Fields").Elements.Select(r => ((PdfDictionary)((PdfReference)r).Value).Elements.GetString("/V")));
        }
    }
}
