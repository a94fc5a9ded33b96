using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Enterprise.Tests
{
    /// <summary>Starts a program of the suite as its users do: mono X.exe args.</summary>
    internal static class ProgramRunner
    {
        public static string Run(string exeName, params string[] args)
        {
            var exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, exeName);
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output + error;
            }
        }

        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "enterprise-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
