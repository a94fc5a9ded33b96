using SolraFen;
using System;
using System.IO;
using System.ServiceProcess;

namespace BelnoDor
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        static void Main(string[] args)
        {
            
            if (args.Length > 0)
            {
                //Configurar proxy de todos os usuários locais:
                //Exemplo de uso: BelnoDor.exe PROXY 192.168.0.144 8080 0
                if (string.Equals(args[0].ToUpperInvariant(), "PROXY", StringComparison.CurrentCultureIgnoreCase) ||
                    string.Equals(args[0].ToUpperInvariant(), "/PROXY", StringComparison.CurrentCultureIgnoreCase))
                {

                    if (args.Length < 4)
                        return;

                    //Validar parâmetros:
                    string Host = args[1];
                    string Port = args[2];
                    string ByPass = args[3];

                    bool invalidParameter = false;

                    if (string.IsNullOrEmpty(Host))
                        invalidParameter = true;

                    int Iport;
                    if (string.IsNullOrEmpty(Port) || !int.TryParse(Port, out Iport))
                        invalidParameter = true;

                    if (!int.TryParse(ByPass, out Iport))
                        Iport = 5;

                    if (string.IsNullOrEmpty(ByPass) || (Iport != 0 && Iport != 1))
                        invalidParameter = true;

                    if (invalidParameter)
                        return;

                    //Chamar a operação:
                    try
                    {
                        ConnectUsers cp = new ConnectUsers();
                        cp.UpdateProxyAllUsers(Host, Port, ByPass);
                    }
                    catch { }

                    return;
                }

                //Instalação do serviço:

                foreach (var item in args)
                {
                    switch (item.ToUpperInvariant())
                    {
                        case "/I":
                            try
                            {
                                ServiceInstaller.WindowsServiceInstallUtil install = new ServiceInstaller.WindowsServiceInstallUtil(
                                    new ServiceInstaller.WindowsServiceInstallInfo
                                    (
                                    Path.GetDirectoryName(typeof(Program).Assembly.Location),
                                    "BelnoDor.exe",
                                    Fenbeto.EContent.CloudCapture.Helper.Enums.WindowsServiceAccountType.LocalSystem
                                    )
                            );
                                install.Install();
                            }
                            catch(Exception){

                                ServiceInstaller.WindowsServiceInstallUtil install = new ServiceInstaller.WindowsServiceInstallUtil(
                                    new ServiceInstaller.WindowsServiceInstallInfo
                                    (
                                    Path.GetDirectoryName(typeof(Program).Assembly.Location),
                                    "BelnoDor.exe",
                                    Fenbeto.EContent.CloudCapture.Helper.Enums.WindowsServiceAccountType.LocalService
                                    )
                            );
                                install.Install();
                            }
                            break;
                        case "/U":
                            try
                            {
                                var serviceProcess = new ServiceController("FENBETO Upload Service");
                                serviceProcess.Stop();
                            }
                            catch (Exception) { }
                            try
                            {
                                ServiceInstaller.WindowsServiceInstallUtil install = new ServiceInstaller.WindowsServiceInstallUtil(
                                    new ServiceInstaller.WindowsServiceInstallInfo
                                     (
                                     Path.GetDirectoryName(typeof(Program).Assembly.Location),
                                     "BelnoDor.exe",
                                     Fenbeto.EContent.CloudCapture.Helper.Enums.WindowsServiceAccountType.LocalSystem
                                     )
                            );

                                install.Uninstall();
                            }
                            catch (Exception) {

                                ServiceInstaller.WindowsServiceInstallUtil install = new ServiceInstaller.WindowsServiceInstallUtil(
                                    new ServiceInstaller.WindowsServiceInstallInfo
                                     (
                                     Path.GetDirectoryName(typeof(Program).Assembly.Location),
                                     "BelnoDor.exe",
                                     Fenbeto.EContent.CloudCapture.Helper.Enums.WindowsServiceAccountType.LocalService
                                     )
                            );

                                install.Uninstall();
                            }
                            break;
                        case "/START":
                            try
                            {

                                var serviceProcess = new ServiceController("FENBETO Upload Service");
                                serviceProcess.Start();
                            }
                            catch (Exception) { }
                            break;
                        case "/STOP":
                            try
                            {

                                var serviceProcess = new ServiceController("FENBETO Upload Service");
                                serviceProcess.Stop();
                            }
                            catch (Exception) { }
                            break;
                        default:
                            break;
                    }

                }
            }
            else
            {
                ServiceBase.Run(new ServiceUpload());
            }
        }
    }
}
