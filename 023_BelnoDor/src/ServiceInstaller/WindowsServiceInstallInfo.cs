using Fenbeto.EContent.CloudCapture.Helper.Enums;

namespace ServiceInstaller
{
    /// <summary>
    /// Dados da instalação de um serviço Windows: pasta e executável do serviço e a conta em que ele roda
    /// </summary>
    public class WindowsServiceInstallInfo
    {
        public WindowsServiceInstallInfo(string windowsServicePath, string windowsServiceAssemblyName, WindowsServiceAccountType wsAccountType)
        {
            WindowsServicePath = windowsServicePath;
            WindowsServiceAssemblyName = windowsServiceAssemblyName;
            WsAccountType = wsAccountType;
        }

        public string WindowsServicePath { get; private set; }
        public string WindowsServiceAssemblyName { get; private set; }
        public WindowsServiceAccountType WsAccountType { get; private set; }
    }
}
