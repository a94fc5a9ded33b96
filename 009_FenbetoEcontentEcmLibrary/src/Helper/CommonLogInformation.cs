using System;
using System.Web;
using System.Net;
using System.Linq;
using System.Net.Sockets;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Classe que encapsula as informações em comum contidas nos logs das aplicações.
    /// </summary>
    public class CommonLogInformation
    {
        /// <summary>
        /// Indica se a conexão foi realizada via SSL.
        /// </summary>
        public bool IsSsl { get; set; }

        /// <summary>
        /// Nomde da máquina que realizou a operação.
        /// </summary>
        public string MachineClient { get; set; }

        /// <summary>
        /// Endereço IP da máquina que realizou a operação.
        /// </summary>
        public string IpClient { get; set; }

        /// <summary>
        /// Nome do servidor que realizou a operação.
        /// </summary>
        public string ServerName { get; private set; }

        /// <summary>
        /// Endereço IP do servidor que realizou a operação.
        /// </summary>
        public string IpServer { get; private set; }

        /// <summary>
        /// Url que foi acessada na operação.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Versão do Systray instalado no cliente
        /// </summary>
        public string SystrayVersion { get; set; }

        /// <summary>
        /// Construtor.
        /// </summary>
        public CommonLogInformation()
        {
            // Every constructor fills in the server name and IP from the local machine, so each
            // instance costs a DNS lookup.
            this.ServerName = Environment.MachineName;
            this.IpServer = GetIpServer();
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="isSsl">Indica se a conexão foi realizada via SSL.</param>
        /// <param name="machineClient">Nomde da máquina que realizou a operação.</param>
        /// <param name="ipClient">Endereço IP da máquina que realizou a operação.</param>
        /// <param name="url">Url que foi acessada na operação.</param>
        public CommonLogInformation(bool isSsl, string machineClient, string ipClient, string url)
        {
            this.IsSsl = isSsl;
            this.MachineClient = machineClient;
            this.IpClient = ipClient;
            this.ServerName = Environment.MachineName;
            // A resolver exception thrown by GetIpServer escapes the constructor.
            this.IpServer = GetIpServer();
            this.Url = url;
            // This is set to null explicitly, so this overload records that no Systray version was
            // reported.
            this.SystrayVersion = null;
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="isSsl">Indica se a conexão foi realizada via SSL.</param>
        /// <param name="machineClient">Nomde da máquina que realizou a operação.</param>
        /// <param name="ipClient">Endereço IP da máquina que realizou a operação.</param>
        /// <param name="url">Url que foi acessada na operação.</param>
        public CommonLogInformation(bool isSsl, string machineClient, string ipClient, string url, string systrayVersion)
        {
            this.IsSsl = isSsl;
            this.MachineClient = machineClient;
            this.IpClient = ipClient;
            this.ServerName = Environment.MachineName;
            this.IpServer = GetIpServer();
            this.Url = url;
            this.SystrayVersion = systrayVersion;
        }

        /// <summary>
        /// Obter IP do servidor.
        /// </summary>
        /// <returns>Retorna string com o IP do servidor.</returns>
        private string GetIpServer()
        {
            string ipServer = string.Empty;

            // The first IPv4 address of the host is taken, with IPv6 only as a fallback. The
            // result is null when the host has neither.
            IPHostEntry serverHost = Dns.GetHostEntry(Dns.GetHostName());
            ipServer = serverHost.AddressList.Where(x => x.AddressFamily == AddressFamily.InterNetwork).Select(x => x.ToString()).FirstOrDefault();

            if (string.IsNullOrEmpty(ipServer))
            {
                ipServer = serverHost.AddressList.Where(x => x.AddressFamily == AddressFamily.InterNetworkV6).Select(x => x.ToString()).FirstOrDefault();
            }

            return ipServer;
        }

        public void GetUser_IP()
        {
            string VisitorsIPAddr = string.Empty;
            //Recupera o IP do visitante
            if (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
            {
                string x = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
            }
            else if (System.Web.HttpContext.Current.Request.UserHostAddress.Length != 0)
            {
                string x = System.Web.HttpContext.Current.Request.UserHostAddress;
            }
        }
    }
}
