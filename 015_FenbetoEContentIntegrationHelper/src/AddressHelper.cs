using System;
using System.Management;

namespace Fenbeto.EContent.Integration.Helper
{
    public static class AddressHelper
    {
        /// <summary>
        /// Endereço do servidor com o protocolo (http:// quando não informado).
        /// </summary>
        public static string GetVirtualPath(string address)
        {
            address = address.Trim().TrimEnd('/');
            return address.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) ? address : "http://" + address;
        }

        /// <summary>
        /// Endereço do serviço DesktopIntegration do servidor eContent.
        /// </summary>
        public static string GetEContentVirtualPath(string address)
        {
            return GetVirtualPath(address) + "/Services/DesktopIntegration.svc";
        }

        /// <summary>
        /// Verifica se o endereço responde como um servidor eContent.
        /// </summary>
        public static bool IsEContent(string address)
        {
            if (string.IsNullOrEmpty(address))
                return false;
            try
            {
                return !string.IsNullOrEmpty(DesktopIntegrationServiceHelper.TestConnect(address));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Número de série do disco da máquina (WMI); fora do Windows, o nome da máquina.
        /// </summary>
        public static string PhysicalMediaSerialNumber
        {
            get
            {
                try
                {
                    foreach (ManagementObject media in new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia").Get())
                        if (media["SerialNumber"] != null)
                            return media["SerialNumber"].ToString().Trim();
                }
                catch (Exception)
                {
                }
                return Environment.MachineName;
            }
        }
    }
}
