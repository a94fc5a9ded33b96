using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using Microsoft.Win32;

namespace BelnoDor
{
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void OnCommitted(System.Collections.IDictionary savedState)
        {
            ServiceController serviceController = new ServiceController("FENBETO Upload Service");
            serviceController.Start();
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);

            using (RegistryKey system = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\Fenbeto Upload Service", true))
            {
                system.SetValue("Start", 2);
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    system.SetValue("DelayedAutostart", 1, RegistryValueKind.DWord);
                }
            }
        }
   
    }
}
