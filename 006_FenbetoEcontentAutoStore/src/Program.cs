/*
 * Command-line entry point that dispatches on the first argument, ignoring case. /send loads the
 * profile named in the second argument and collects files from the path in the third through
 * AutoStoreHelper.GetFiles. It sends them with EndDocument and deletes them once that call
 * returns. /desktopintegration collects files the same way and launches the integration executable
 * beside this one with a /send command line. /c does nothing, and errors or unknown commands are
 * only written to the event log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Fenbeto.Econtent.AutoStore
{
    /// <summary>
    /// Check the documentation on the platform to build your executable.
    /// </summary>
    class Program
    {
        /* Exemple to integrate with xerox (full path)
            Fenbeto.Econtent.AutoStore.exe /send "/profile" "file"
            exemple: Fenbeto.Econtent.AutoStore.exe /send "C:\Users\<user>\AppData\Local\Fenbeto\eContent_Design\Profiles\Autostore.profile" "C:\Scan\document.pdf"
         */
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                AutoStoreHelper.WriteEventViewer("(Paramêtros ausentes) - Não foi possível iniciar o serviço, por favor contate o suporte.");
                return;
            }

            var command = args[0].ToLowerInvariant();
            switch (command)
            {
                case "/send":
                    // A profile and a file path are both required; fewer arguments end silently
                    // with nothing logged.
                    if (args.Length <= 2)
                        break;

                    var profileName = args[1];
                    var filesSend = AutoStoreHelper.GetFiles(args[2]);

                    if(filesSend == null || filesSend.Length == 0)
                    {
                        AutoStoreHelper.WriteEventViewer("Arquivo(s) não encontrado(s)!");
                        break;
                    }

                    // Leading slashes are stripped, so a "/profile" argument names the same
                    // profile as "profile".
                    var helper = new AutoStoreHelper(profileName.TrimStart('/'));

                    // A null configuration means the profile could not be loaded and the reason
                    // was already logged, so the files are kept.
                    if (helper.ProfileConfiguration == null)
                        break;
            
                    try
                    {
                        helper.EndDocument(filesSend);
                    }
                    catch (Exception ex)
                    {
                        AutoStoreHelper.WriteEventViewer($"Erro ao encerrar documento - {ex.ToString()}");
                        break;
                    }

                    //Limpa os arquivos
                    foreach(var f in filesSend)
                    {
                        // Files are deleted only when EndDocument did not throw. A failed
                        // pre-index is logged inside EndDocument without throwing, so the files
                        // are deleted in that case too.
                        if (File.Exists(f))
                            File.Delete(f);
                    }
                    break;
                case "/desktopintegration":
                    if (args.Length < 2)
                        break;

                    var filesDesktop = AutoStoreHelper.GetFiles(args[1]);

                    if (filesDesktop == null || filesDesktop.Length == 0)
                    {
                        AutoStoreHelper.WriteEventViewer("Arquivo(s) não encontrado(s)!");
                        break;
                    }
          
                    var argsDesktop = "/send ";

                    foreach(var f in filesDesktop)
                    {
                        // Each path is quoted, giving for example /send "C:\Scan\a.pdf"
                        // "C:\Scan\b.pdf" with a trailing space.
                        argsDesktop += "\"" + f + "\" ";
                    }

                    var script = Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar))
                                        + Path.DirectorySeparatorChar + "Fenbeto.EContent.Integration.exe";
                    var psi = new ProcessStartInfo(script, argsDesktop);

                    // The process is started without waiting, so this program exits right away
                    // regardless of how the other program ends.
                    Process.Start(psi);
                    break;
                case "/c":
                    break;
                default:
                    AutoStoreHelper.WriteEventViewer("(Comando inexistente) - Não foi possível iniciar o serviço, por favor contate o suporte.");
                    break;
            }
        }
    }
}
