using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using EContentServices;
using Fenbeto.EContent.CloudCapture.Helper;
using Fenbeto.EContent.Systray.Entities;
using Fenbeto.EContent.Systray.Helper;
using Newtonsoft.Json;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>016, the tray program and its helpers, on a user profile the test makes (USERPROFILE points at it).</summary>
    [Collection("USERPROFILE")]
    public class SystrayTests : IDisposable
    {
        private readonly string _profile, _savedProfile;

        public SystrayTests()
        {
            _savedProfile = Environment.GetEnvironmentVariable("USERPROFILE");
            _profile = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", _profile);
        }

        public void Dispose() => Environment.SetEnvironmentVariable("USERPROFILE", _savedProfile);

        private string ZeevDocs => Path.Combine(_profile, "Zeev Docs");

        [Fact]
        public void TrayProgram_ShowsTheTransmissionNotificationsAndReloadsThePreferencesSentOverThePipes()
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fenbeto.EContent.Systray.exe") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["USERPROFILE"] = _profile;
            info.EnvironmentVariables["LANG"] = "pt_BR.UTF-8";
            var lines = new BlockingCollection<string>();
            using (var tray = new Process { StartInfo = info })
            {
                tray.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
                tray.Start();
                tray.BeginOutputReadLine();
                try
                {
                    Func<string, string> wait = end =>
                    {
                        string line;
                        while (lines.TryTake(out line, 30000))
                            if (line.EndsWith(end)) return line;
                        return null;
                    };
                    Assert.NotNull(wait("bandeja iniciada"));
                    Assert.True(File.Exists(Path.Combine(ZeevDocs, "IntegrationConfiguration.xml")));

                    // 023's PipeClient connects, then stops on WaitForPipeDrain (not on Mono): the tray gets an empty notification.
                    var client = new PipeClient();
                    Assert.False(client.SendTransmissionNotification("Documento DOC1 transmitido"));
                    Assert.IsType<PlatformNotSupportedException>(client.PipeException);
                    Assert.NotNull(wait("documento: "));

                    // The same message written without WaitForPipeDrain reaches the tray.
                    using (var pipe = new NamedPipeClientStream(Environment.MachineName, "TransmissionNotification", PipeDirection.Out))
                    {
                        pipe.Connect(3000);
                        using (var writer = new StreamWriter(pipe))
                            writer.WriteLine("Documento DOC1 transmitido");
                    }
                    Assert.NotNull(wait("documento: Documento DOC1 transmitido"));

                    // The preferences saved without the icon, a line on "ReloadConfiguration" hides it.
                    var configuration = new Fenbeto.EContent.Integration.Helper.IntegrationConfigurationHelper();
                    configuration.SavePreference(configuration.Preference.TransmissionPath, false, true, true, null, null, null);
                    using (var pipe = new NamedPipeClientStream(Environment.MachineName, "ReloadConfiguration", PipeDirection.Out))
                    {
                        pipe.Connect(3000);
                        using (var writer = new StreamWriter(pipe))
                            writer.WriteLine();
                    }
                    Assert.NotNull(wait("oculto"));
                }
                finally
                {
                    tray.Kill();
                }
            }
        }

        /// <summary>Runs a callback in an application domain configured as the tray program (settings, WCF endpoint); the callback
        /// hands its error back as the domain's "error". The domain is not unloaded: Mono crashes unloading a domain that hosted WCF.</summary>
        private static AppDomain RunAsProgram(string appSettings, CrossAppDomainDelegate callback)
        {
            var config = Path.Combine(ProgramRunner.NewFolder(), "app.config");
            File.WriteAllText(config, "<configuration><appSettings>" + appSettings + "</appSettings><system.serviceModel><client><endpoint " +
                "name=\"MetadataExchangeHttpBinding_IDesktopIntegration\" address=\"http://127.0.0.1/\" binding=\"basicHttpBinding\" " +
                "contract=\"DesktopIntegrationService.IDesktopIntegration\" /></client></system.serviceModel></configuration>");
            var domain = AppDomain.CreateDomain(Path.GetRandomFileName(), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            domain.DoCallBack(callback);
            Assert.Null(domain.GetData("error"));
            return domain;
        }

        [Fact]
        public void RestructureHelper_FinishesAnInterruptedClosing()
        {
            var log = Path.Combine(ProgramRunner.NewFolder(), "log.xml");
            RunAsProgram("<add key=\"users\" value=\"maria:maria123\" /><add key=\"TransmissionLog\" value=\"" + log + "\" />", Restructure);

            string id = "DOC20261211030000000TEST0001", broken = "DOC20261211030000000TEST0002", logFolder = Path.Combine(ZeevDocs, "Log", "EndDocument");
            var document = XDocument.Load(Path.Combine(ZeevDocs, "TransmissionFiles", "CWD_NOTAS_" + id + ".xml")).Descendants("document").Single();
            Assert.Equal("42", document.Attribute("indid").Value);
            Assert.Equal("123", document.Descendants("field").Single(f => f.Attribute("name").Value == "NUMERO").Attribute("value").Value);
            Assert.Single(document.Descendants("attach"));
            Assert.False(Directory.EnumerateFiles(Path.Combine(ZeevDocs, "TempCapture", id)).Any());
            Assert.False(File.Exists(Path.Combine(logFolder, id + "_1.txt")));
            var entries = File.ReadAllLines(log).Select(XElement.Parse).ToList();
            var entry = entries.Single(e => e.Name == "transmissionDoc");
            Assert.Equal(id + " 42 maria", $"{entry.Attribute("identifier").Value} {entry.Attribute("indexId").Value} {entry.Attribute("userLogin").Value}");

            // A closing whose log is empty can't be finished: the server is told, the capture folder goes beside the log.
            Assert.StartsWith("ContinueEndDocument() - Could not find log file", entries.Single(e => e.Name == "restructureError").Value);
            Assert.False(Directory.Exists(Path.Combine(ZeevDocs, "TempCapture", broken)));
            Assert.True(File.Exists(Path.Combine(logFolder, broken, "page1.jpg")));
        }

        /// <summary>In the domain: the stand-in server on a free port, closings interrupted two hours ago, one pass of the recovery.</summary>
        private static void Restructure()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var server = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                using (new EContentServer(server + "/", System.Configuration.ConfigurationManager.AppSettings))
                {
                    var zeevDocs = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "Zeev Docs");
                    var logFolder = Directory.CreateDirectory(Path.Combine(zeevDocs, "Log", "EndDocument")).FullName;
                    Action<string, bool> interrupted = (id, logged) =>
                    {
                        var capture = Directory.CreateDirectory(Path.Combine(zeevDocs, "TempCapture", id)).FullName;
                        var page = Path.Combine(capture, "page1.jpg");
                        using (var image = new Bitmap(40, 20))
                            image.Save(page, ImageFormat.Jpeg);
                        var lockFile = Path.Combine(capture, "lock.oqtecm");
                        File.WriteAllText(lockFile, JsonConvert.SerializeObject(new LockEntity
                        {
                            Identifier = id, ServerAddress = server, ServerUpload = server + "/webscan/services/upload.asmx", UserLogon = "maria", UserId = 1,
                            AppId = 3, AppCode = "NOTAS", AppAlias = "Notas", Source = "Capture", Mode = "0", BytesPerPacket = 360000, UploadThreads = 1,
                            ErrorAttempt = 3, Field = "[{\"Name\":\"NUMERO\",\"Value\":\"123\",\"Display\":\"123\",\"MultiSelect\":false}]", Date = DateTime.Now.AddHours(-2)
                        }));
                        File.SetLastWriteTime(lockFile, DateTime.Now.AddHours(-2)); // Mono's creation time is the older of change and write times
                        File.WriteAllText(Path.Combine(logFolder, id + "_1.txt"), !logged ? "" : JsonConvert.SerializeObject(new EndProcessLogEntity
                        { IndexId = 42, Content = new System.Collections.Generic.List<EndFileEntity> { new EndFileEntity { FullPath = page, NotTreatedImage = page } } }));
                    };
                    interrupted("DOC20261211030000000TEST0001", true);
                    interrupted("DOC20261211030000000TEST0002", false);

                    Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                    var restructure = new RestructureHelper(0);
                    restructure.EventX.Set();
                    restructure.VerifyDocumentSituation();
                }
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("error", e.ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NotEndedInfoHelper_ListsTheUnfinishedBatchesWithPages()
        {
            var folder = ProgramRunner.NewFolder();
            foreach (var id in new[] { "LOTE1", "LOTE2", "LOTE3" })
                NotEndedInfoHelper.CreateAndSaveXml(id, "batch", "http://srv", 3, "NOTAS", "Notas", 2, "maria", 10, "pdf", 5, folder);
            File.WriteAllText(Path.Combine(folder, "LOTE1", "page1.tif"), "p");
            File.WriteAllText(Path.Combine(folder, "LOTE2", "page1.tif"), "p");
            File.WriteAllText(Path.Combine(folder, "LOTE2", "lock.oqtecm"), "{}");

            // LOTE2 is being closed (locked); LOTE3 has no pages and its folder goes.
            var notEnded = NotEndedInfoHelper.GetNotEnded(folder).Single();
            Assert.Equal("LOTE1 batch http://srv 3 NOTAS Notas 2 maria 10 pdf 5", $"{notEnded.Identification} {notEnded.Type} {notEnded.Server} {notEnded.AppId} " +
                $"{notEnded.AppCode} {notEnded.AppAlias} {notEnded.UserId} {notEnded.UserName} {notEnded.DocumentLimits} {notEnded.FileKindLimit} {notEnded.FilesLimit}");
            Assert.Equal(DateTime.Today, notEnded.CreationDate.Date);
            Assert.False(Directory.Exists(Path.Combine(folder, "LOTE3")));

            NotEndedInfoHelper.UpdateLimit(folder, "LOTE1", 20, 7, "tif");
            var restored = NotEndedInfoHelper.RestoreIdentifiers("LOTE1", folder);
            Assert.Equal("20 tif 7", $"{restored.DocumentLimits} {restored.FileKindLimit} {restored.FilesLimit}");
        }

        [Fact]
        public void OfficePlugin_RegistersTheAddInForTheCurrentUser()
        {
            var domain = RunAsProgram("<add key=\"Version\" value=\"4.3.2\" />", RegisterWordAddIn);
            Assert.Equal("True False 3 3", domain.GetData("result"));
        }

        /// <summary>In the domain (Mono keeps the registry in ~/.mono/registry): the Word add-in registered, found, its LoadBehavior set back to 3.</summary>
        private static void RegisterWordAddIn()
        {
            const string addIn = @"Software\Microsoft\Office\Word\AddIns\Fenbeto.OfficeAddin.Word2013";
            try
            {
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software").Dispose(); // always there on Windows
                OfficePlugin.InsertRegistryKeys(Fenbeto.EContent.Systray.Helper.Enums.OfficeType.MicrosoftWord);
                var result = $"{OfficePlugin.HasInstalledOfficePluginCurrentUser(".docx")} {OfficePlugin.HasInstalledOfficePluginCurrentUser(".xlsx")}";
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(addIn, true))
                {
                    result += " " + key.GetValue("LoadBehavior");
                    key.SetValue("LoadBehavior", 2);
                }
                OfficePlugin.InsertRegistryKeys(Fenbeto.EContent.Systray.Helper.Enums.OfficeType.MicrosoftWord);
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(addIn))
                    AppDomain.CurrentDomain.SetData("result", result + " " + key.GetValue("LoadBehavior"));
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("error", e.ToString());
            }
            finally
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(addIn, false);
            }
        }

        [Fact]
        public void ImageHandler_ViewsRotatesCropsAndMakesThumbnails()
        {
            var folder = ProgramRunner.NewFolder();
            string jpg = Path.Combine(folder, "page.jpg"), png = Path.Combine(folder, "page.png"), tif = Path.Combine(folder, "page.tif");
            using (var image = new Bitmap(200, 100))
            {
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 100, 0, 100, 100);
                }
                image.Save(jpg, ImageFormat.Jpeg);
                image.Save(png, ImageFormat.Png);
                image.Save(tif, ImageFormat.Tiff);
            }
            Func<Stream, Size> size = s => { using (s) using (var i = Image.FromStream(s)) return i.Size; };

            Assert.Equal(new Size(200, 100), size(ImageHandler.GetResponseWithImage(tif, "1", "0")));
            // A rotation is saved in the file.
            Assert.Equal(new Size(100, 200), size(ImageHandler.GetResponseWithImage(jpg, "1", "90")));
            using (var rotated = new Bitmap(jpg))
                Assert.Equal(new Size(100, 200), rotated.Size);

            // The crop is drawn on the image shown at half its width: 25x25 at (50, 0) is 50x50 at (100, 0), the black half.
            var cropped = Path.Combine(folder, "crop.png");
            ImageHandler.Crop(cropped, png, 25, 25, 50, 0, 100, "1");
            using (var crop = new Bitmap(cropped))
            {
                Assert.Equal(new Size(50, 50), crop.Size);
                Assert.Equal(Color.Black.ToArgb(), crop.GetPixel(25, 25).ToArgb());
            }

            Assert.Equal(new Size(50, 25), size(ImageHandler.GetThumbnailImage(png, 50)));
            Assert.Equal(new Size(60, 80), size(ImageHandler.GetDefaultThumbnailImage(60)));
            Assert.Null(ImageHandler.GetResponseWithImage(Path.Combine(folder, "missing.jpg"), "1", "0"));
        }
    }
}
