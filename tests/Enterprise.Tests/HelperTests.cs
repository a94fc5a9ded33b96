using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using SmtpServer;
using SoapService;
using Xunit;

namespace Enterprise.Tests
{
    public class HelperTests
    {
        /// <summary>Runs a callback in an application domain whose appSettings hold the given keys and values.</summary>
        internal static AppDomain RunWithAppSettings(CrossAppDomainDelegate callback, params string[] keysAndValues)
        {
            var config = Path.Combine(ProgramRunner.NewFolder(), "app.config");
            var settings = new StringBuilder();
            for (int i = 0; i < keysAndValues.Length; i += 2)
                settings.AppendFormat("<add key=\"{0}\" value=\"{1}\" />", keysAndValues[i], keysAndValues[i + 1]);
            File.WriteAllText(config, "<configuration><appSettings>" + settings + "</appSettings></configuration>");
            var domain = AppDomain.CreateDomain(Path.GetRandomFileName(), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            domain.DoCallBack(callback);
            return domain;
        }

        private class CustomerEntity
        {
            [AllowFilter("customerName", DbType.String)]
            public string Name { get; set; }

            [AllowFilter("customerId", DbType.Int32)]
            public int Id { get; set; }

            public string Description { get; set; }
        }

        [Fact]
        public void FiltersHelper_TranslatesAllowedFiltersIntoProcedureParameters()
        {
            var filter = new Filter(1, 20);
            filter.Add("customerName", "Maria");

            var parameters = FiltersHelper.Translate(typeof(CustomerEntity), filter);

            Assert.Equal(new[] { "customerName", "customerId" }, parameters.Select(p => p.Name));
            Assert.Equal("Maria", parameters["customerName"].Value);
            Assert.Equal(DbType.String, parameters["customerName"].DataType);
            Assert.Equal(DBNull.Value, parameters["customerId"].Value);

            filter.Add("description", "x");
            var error = Assert.Throws<FenbetoCustomException>(() => FiltersHelper.Translate(typeof(CustomerEntity), filter));
            Assert.Equal("FilterNotSupported", error.Code);
        }

        [Fact]
        public void MailHelper_SendsThroughTheSmtpServer()
        {
            var folder = ProgramRunner.NewFolder();
            var attachment = Path.Combine(folder, "report.txt");
            File.WriteAllText(attachment, "conteudo do anexo");
            int port;

            using (var smtp = new SmtpListener())
            {
#pragma warning disable 618
                Assert.True(MailHelper.SendMail("econtent@example.com", "eContent", "ana@example.com", "bia@example.com", null, "Relatório",
                    "<b>Pronto</b>", new[] { attachment }, true, "127.0.0.1", smtp.Port, null, false));
#pragma warning restore 618

                var message = smtp.WaitForMessage(0, TimeSpan.FromSeconds(20));
                Assert.NotNull(message);
                Assert.Equal("econtent@example.com", message.From);
                Assert.Equal(new[] { "ana@example.com", "bia@example.com" }, message.Recipients);
                Assert.Contains("report.txt", message.Data);
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("conteudo do anexo")), message.Data);
                port = smtp.Port;
            }

            // the server gone: the send is reported failed, not sent
#pragma warning disable 618
            Assert.ThrowsAny<Exception>(() => MailHelper.SendMail("econtent@example.com", "eContent", "ana@example.com", "Assunto", "corpo", false, "127.0.0.1", port, null, false));
#pragma warning restore 618
            Assert.True(MailHelper.ValidateEmailAddress("ana.silva@minha-empresa2.com.br"));
        }

        [Fact]
        public void MailHelperV2_SendsWithTheSmtpParametersOfTheConfiguration_AndNamesItsAttachments()
        {
            using (var smtp = new SmtpListener())
            {
                var domain = RunWithAppSettings(SendWithV2AndV1, "smtpServerAddress", "127.0.0.1", "smtpServerPort", smtp.Port.ToString(),
                    "smtpFromMail", "sistema@example.com", "smtpFromAlias", "eContent", "smtpEnableSsl", "false",
                    "smtpCredentialUser", "", "smtpCredentialPassword", "");

                var first = smtp.WaitForMessage(0, TimeSpan.FromSeconds(20));
                var second = smtp.WaitForMessage(1, TimeSpan.FromSeconds(20));
                AppDomain.Unload(domain);
                Assert.NotNull(second);
                var messages = new[] { first, second }.OrderBy(m => m.Recipients[0]).ToArray();
                Assert.Equal("sistema@example.com", messages[0].From);
                Assert.Equal("joao@example.com", messages[0].Recipients.Single());
                Assert.Contains("Subject: Aviso V2", messages[0].Data);
                Assert.Contains("content-type: application/pdf; name=aviso.pdf", messages[0].Data);
                Assert.Contains("content-type: text/plain; name=nota.txt", messages[0].Data);
                Assert.Equal("sistema@example.com", messages[1].From);
                Assert.Equal("paula@example.com", messages[1].Recipients.Single());
            }
        }

        private static void SendWithV2AndV1()
        {
            var mail = new MailHelperV2(new ParameterHelper(), new FileStorageBiz());
            var note = Path.Combine(ProgramRunner.NewFolder(), "nota.txt");
            File.WriteAllText(note, "anexo");
            mail.AddAttachment(new[] { note });
            mail.AddAttachment(new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4")), "aviso.pdf", "application/pdf");
            mail.SendMail("joao@example.com", "Aviso V2", "corpo", isBodyHtml: false);
#pragma warning disable 618
            MailHelper.SendMail("paula@example.com", "Aviso V1", "corpo", false);
#pragma warning restore 618
        }

        [Fact]
        public void MailHelperV2_RefusesAMailWithoutRecipients()
        {
            var mail = new MailHelperV2(new ParameterHelper(), new FileStorageBiz());

            var error = Assert.Throws<FenbetoCustomException>(() => mail.SendMail(null, "Assunto", "corpo"));
            Assert.Equal("NotSpecified", error.Code);
        }

        [Fact]
        public void FilesHelper_ZipsAndUnzipsCopiesAndHashes()
        {
            var folder = ProgramRunner.NewFolder();
            var source = Path.Combine(folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "beta");

            var zip = Path.Combine(folder, "out", "files.zip");
            FilesHelper.CreateZipFile(new[] { Path.Combine(source, "a.txt"), Path.Combine(source, "sub", "b.txt") }, zip);
            FilesHelper.ExtractZipFile(zip, Path.Combine(folder, "unzipped"));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(folder, "unzipped", "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(folder, "unzipped", "b.txt")));

            FilesHelper.CopyDirectoryTree(source, Path.Combine(folder, "copy"));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(folder, "copy", "sub", "b.txt")));

            var expected = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("alpha"))).Replace("-", "");
            Assert.Equal(expected, FilesHelper.GetFileHash(Path.Combine(source, "a.txt")));
        }

        [Fact]
        public void FilesHelper_RefusesAZipEntryOutsideTheExtractionFolder()
        {
            var folder = ProgramRunner.NewFolder();
            var zip = Path.Combine(folder, "evil.zip");
            using (var output = new ZipOutputStream(File.Create(zip)))
            {
                output.PutNextEntry(new ZipEntry("../evil.txt"));
                output.Write(new byte[] { 65 }, 0, 1);
            }

            Assert.Throws<InvalidDataException>(() => FilesHelper.ExtractZipFile(zip, Path.Combine(folder, "target")));
            Assert.False(File.Exists(Path.Combine(folder, "evil.txt")));
        }

#pragma warning disable 618
        [Fact]
        public void FilesHelper_ReadsTiffPagesAndMakesThumbnail()
        {
            var folder = ProgramRunner.NewFolder();
            var tiff = Path.Combine(folder, "pages.tif");
            using (var tif = BitMiracle.LibTiff.Classic.Tiff.Open(tiff, "w"))
            {
                foreach (var red in new byte[] { 0, 255 })
                {
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGEWIDTH, 200);
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGELENGTH, 100);
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE, 8);
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.SAMPLESPERPIXEL, 3);
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.PHOTOMETRIC, BitMiracle.LibTiff.Classic.Photometric.RGB);
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.PLANARCONFIG, BitMiracle.LibTiff.Classic.PlanarConfig.CONTIG);
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.ROWSPERSTRIP, 100);
                    tif.SetField(BitMiracle.LibTiff.Classic.TiffTag.SUBFILETYPE, BitMiracle.LibTiff.Classic.FileType.PAGE);
                    var row = new byte[200 * 3];
                    for (int x = 0; x < 200; x++) row[x * 3] = red;
                    for (int y = 0; y < 100; y++) tif.WriteScanline(row, y);
                    tif.WriteDirectory();
                }
            }

            using (var second = (Bitmap)FilesHelper.GetTiffImage(tiff, 1))
                Assert.Equal(Color.Red.ToArgb(), second.GetPixel(10, 10).ToArgb());

            Assert.Equal(2, FilesHelper.FileToThumbnail(tiff, Path.Combine(folder, "thumb"), 50, false));
            using (var thumb = Image.FromFile(Path.Combine(folder, "thumb.jpg")))
                Assert.Equal(new Size(50, 25), thumb.Size);
        }
#pragma warning restore 618

        [Fact]
        public void Hash_GivesTheUpperCaseHexDigest()
        {
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", new Hash(SHA256.Create()).GetEncryptedToken("abc"));
        }

        private static void SaveDocument(string documentId, string userName) { }

        [Fact]
        public void ExternalIntegrationLogHelper_WritesTheCallAsXml()
        {
            var method = typeof(HelperTests).GetMethod(nameof(SaveDocument), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            Assert.Equal("<xmllog><method name=\"SaveDocument\"><parameters><documentId>42</documentId><userName>ana</userName></parameters></method></xmllog>",
                ExternalIntegrationLogHelper.CreatXmlMethod(method, "42\0ana"));
        }

        [Fact]
        public void WebServiceProxyHelper_CallsASoapMethodThroughAProxyCompiledFromTheWsdl()
        {
            using (var service = new CalculatorService())
            {
                Assert.Equal("Calculator", WebServiceProxyHelper.GetServiceInstanceName(service.Url));

                var result = WebServiceProxyHelper.CallWebService(service.Url, "Add", new Dictionary<string, string> { { "a", "2" }, { "b", "40" } });
                var again = WebServiceProxyHelper.CallWebService(service.Url, "Add", new Dictionary<string, string> { { "a", "-5" }, { "b", "8" } });

                Assert.Equal(42, result);
                Assert.Equal(3, again);
            }
        }
    }
}
