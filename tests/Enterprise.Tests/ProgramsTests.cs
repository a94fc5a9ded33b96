using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Enterprise.Tests
{
    public class ProgramsTests
    {
        [Fact]
        public void RemoveOldDesktopVersions_RunsEachUninstallerWithTheSwitches()
        {
            var root = ProgramRunner.NewFolder();
            foreach (var version in new[] { "Desktop Integration 1.0", "Desktop Integration 2.0", "Other 3.0" })
            {
                var folder = Path.Combine(root, version);
                Directory.CreateDirectory(folder);
                var uninstaller = Path.Combine(folder, "unins000.exe");
                File.WriteAllText(uninstaller, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/ran.txt\"\n");
                Process.Start("chmod", "+x \"" + uninstaller + "\"").WaitForExit();
            }

            var output = ProgramRunner.Run("Fenbeto.Remove.Old.Desktop.Versions.exe", root, "/VERYSILENT /NORESTART");

            Assert.Contains("versões anteriores", output);
            Assert.Equal("/VERYSILENT /NORESTART", File.ReadAllText(Path.Combine(root, "Desktop Integration 1.0", "ran.txt")).Trim());
            Assert.True(File.Exists(Path.Combine(root, "Desktop Integration 2.0", "ran.txt")));
            Assert.False(File.Exists(Path.Combine(root, "Other 3.0", "ran.txt")));
        }

        [Fact]
        public void StopProcess_KillsTheProcessesWithTheGivenName()
        {
            var folder = ProgramRunner.NewFolder();
            var name = "entstop" + Path.GetRandomFileName().Substring(0, 6);
            var program = Path.Combine(folder, name);
            File.Copy("/bin/sleep", program);
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            var sleeper = Process.Start(new ProcessStartInfo(program, "60") { UseShellExecute = false });
            Thread.Sleep(300);

            ProgramRunner.Run("StopProcess.exe", name);

            Assert.True(sleeper.WaitForExit(5000));
        }

        [Fact]
        public void UpdateConfig_SetsAppSettingsIgnoringTheKeyCase()
        {
            var config = Path.Combine(ProgramRunner.NewFolder(), "app.config");
            new XDocument(new XElement("configuration", new XElement("appSettings",
                new XElement("add", new XAttribute("key", "serverUpload"), new XAttribute("value", "old")),
                new XElement("add", new XAttribute("key", "other"), new XAttribute("value", "same"))))).Save(config);

            ProgramRunner.Run("Fenbeto.Update.Config.exe", config, "SERVERUPLOAD=http://127.0.0.1/a=b");

            var settings = XDocument.Load(config).Root.Element("appSettings").Elements("add");
            Assert.Collection(settings,
                e => Assert.Equal("http://127.0.0.1/a=b", e.Attribute("value").Value),
                e => Assert.Equal("same", e.Attribute("value").Value));
        }
    }
}
