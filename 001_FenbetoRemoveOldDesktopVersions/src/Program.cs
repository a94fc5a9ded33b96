/*
 * Runs each unins000.exe found in the "Desktop Integration*" subfolders of the directory named by
 * the first argument, passing the optional second argument to each.
 */
namespace Fenbeto.Remove.Old.Desktop.Versions
{
    using System;
    using System.Diagnostics;
    using System.IO;

    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length == 0)
                return;

            string path = args[0];
            // Without a second argument, the uninstallers start with no arguments.
            string parameters = string.Empty;
            if (args.Length > 1)
                parameters = args[1];

            if (!Directory.Exists(path))
                return;

            string[] systemPaths = Directory.GetDirectories(path, "Desktop Integration*");
            if (systemPaths.Length != 0)
                Console.WriteLine("Foram encontradas versões anteriores e serão removidas.");

            foreach (string systemPath in systemPaths)
            {
                string uninstallerPath = Path.Combine(systemPath, "unins000.exe");
                // Folders without an uninstaller are skipped, and WaitForExit keeps two
                // uninstallers from running at the same time.
                if (File.Exists(uninstallerPath))
                    Process.Start(uninstallerPath, parameters).WaitForExit();
            }
        }
    }
}
