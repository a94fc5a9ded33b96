using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Fenbeto.EContent.CloudCapture.Helper.Enums;

namespace ServiceInstaller
{
    /// <summary>
    /// Instala e desinstala no Gerenciador de Serviços do Windows os serviços do executável, pelos seus instaladores
    /// ([RunInstaller(true)]), na conta informada
    /// </summary>
    public class WindowsServiceInstallUtil
    {
        private readonly WindowsServiceInstallInfo info;

        public WindowsServiceInstallUtil(WindowsServiceInstallInfo wsInstallInfo)
        {
            info = wsInstallInfo;
        }

        public void Install()
        {
            using (TransactedInstaller installer = CreateInstaller())
            {
                installer.Install(new Hashtable());
            }
        }

        public void Uninstall()
        {
            using (TransactedInstaller installer = CreateInstaller())
            {
                installer.Uninstall(null);
            }
        }

        private TransactedInstaller CreateInstaller()
        {
            string assemblyPath = Path.Combine(info.WindowsServicePath, info.WindowsServiceAssemblyName);
            TransactedInstaller installer = new TransactedInstaller();
            installer.Context = new InstallContext(Path.ChangeExtension(assemblyPath, ".InstallLog"), new[] { "/assemblypath=" + assemblyPath });

            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t) &&
                t.GetCustomAttributes(typeof(System.ComponentModel.RunInstallerAttribute), false).Cast<System.ComponentModel.RunInstallerAttribute>().Any(a => a.RunInstaller)))
            {
                Installer projectInstaller = (Installer)Activator.CreateInstance(type);
                foreach (ServiceProcessInstaller process in projectInstaller.Installers.OfType<ServiceProcessInstaller>())
                {
                    process.Account = ToServiceAccount(info.WsAccountType);
                }
                installer.Installers.Add(projectInstaller);
            }
            return installer;
        }

        private static ServiceAccount ToServiceAccount(WindowsServiceAccountType accountType)
        {
            switch (accountType)
            {
                case WindowsServiceAccountType.LocalService: return ServiceAccount.LocalService;
                case WindowsServiceAccountType.NetworkService: return ServiceAccount.NetworkService;
                case WindowsServiceAccountType.LocalSystem: return ServiceAccount.LocalSystem;
                default: return ServiceAccount.User;
            }
        }
    }
}
