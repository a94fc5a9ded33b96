/*
 * Builds, for the current web request, the browser name, browser version, operating system and an
 * XML text of access details meant for authentication logs. The constructor reads
 * HttpContext.Current, so it must run inside a request. It sets the browser fields first and then
 * passes them to GetAccessDetails, which may replace an IE version using the raw headers. GetSO
 * and GetTrueIEVersion parse user-agent text, and GetIpServer resolves this machine's own address
 * through DNS.
 */
using System.Web;
using System.Xml.Linq;
using System.Net;
using System.Linq;
using System.Net.Sockets;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Classe que encapsula as informações contigas em uma estrutura de requisição para montar logs de autenticação.
    /// </summary>
    public class AccessLogInformation
    {
        /// <summary>
        /// Nome do navegador utilizado.
        /// </summary>
        public string BrowserName { get; private set; }

        /// <summary>
        /// Versão do navegador utilizado.
        /// </summary>
        public string BrowserVersion { get; private set; }

        /// <summary>
        /// Nome do sistema operacional.
        /// </summary>
        public string OperatingSystem { get; private set; }

        /// <summary>
        /// Detalhes do acesso.
        /// </summary>
        public string AccessDetails { get; private set; }

        /// <summary>
        /// Contrutor.
        /// </summary>
        public AccessLogInformation(string clientMachine, string operatingSystem, string navigator)
        {           
            string browserName = string.Empty;
            string browserVersion = string.Empty;

            // Despite its name, this holds the full user-agent header; when it is null, control
            // goes to the browser capabilities branch.
            string edgeCoreVersion = HttpContext.Current.Request.UserAgent;

            if(edgeCoreVersion != null && edgeCoreVersion.Contains("Edge"))
            {
                string userAgent = HttpContext.Current.Request.UserAgent;

                browserName = "Edge";

                int pos = userAgent.IndexOf("Edge/"); //O trecho relevante do userAgent contém Edge/{version} (MS edge 38.14393.0.0) 
                // Takes everything after the five characters of "Edge/", so "...Edge/38.14393"
                // yields "38.14393", along with any text that follows it.
                browserVersion = userAgent.Substring(pos + 5);
            }
            else if (edgeCoreVersion != null && edgeCoreVersion.Contains("Trident"))
            {
                browserName = "InternetExplorer"; 
                browserVersion = GetTrueIEVersion(HttpContext.Current.Request.UserAgent);
            }
            else
            {
                browserName = HttpContext.Current.Request.Browser.Browser;
                browserVersion = HttpContext.Current.Request.Browser.Version;
            }

            this.BrowserName = browserName;
            this.BrowserVersion = browserVersion;
            // Only the property falls back to GetSO here; the raw operatingSystem argument goes to
            // GetAccessDetails, which applies the same fallback on its own.
            this.OperatingSystem = string.IsNullOrEmpty(operatingSystem) ? GetSO() : operatingSystem;

            this.AccessDetails = GetAccessDetails(browserName, browserVersion, clientMachine, operatingSystem, navigator);
        }       

        private string GetAccessDetails(string browserName, string browserVersion, string clientMachine, string operatingSystem, string navigator)
        {
            string accessDetails = string.Empty;
            string allRaw = HttpContext.Current.Request.ServerVariables["ALL_RAW"];

            try
            {
                // A name of "ie" or "InternetExplorer", whether set above or reported by the
                // browser capabilities, gets its version recomputed from ALL_RAW, the whole raw
                // header block, and its name normalized.
                string bname = browserName.ToLower();
                if (bname == "ie" || bname == "internetexplorer")
                {
                    browserVersion = GetTrueIEVersion(allRaw);
                    browserName = "InternetExplorer";
                }

                XElement xmlResult = new XElement("details");
                xmlResult.Add(new XElement("browsername", browserName));
                xmlResult.Add(new XElement("browserVersion", browserVersion));
                xmlResult.Add(new XElement("operatingSystem", string.IsNullOrEmpty(operatingSystem) ? GetSO() : operatingSystem));
                xmlResult.Add(new XElement("navigatorUserAgent", string.IsNullOrEmpty(navigator) ? HttpContext.Current.Request.UserAgent : navigator));
                xmlResult.Add(new XElement("clientMachine", clientMachine));
                xmlResult.Add(new XElement("isSSL", HttpContext.Current.Request.IsSecureConnection ? "true" : "false"));
                xmlResult.Add(new XElement("ipServer", GetIpServer()));
                // CDATA keeps the raw header text as written instead of escaping it inside the
                // element.
                xmlResult.Add(new XElement("allRaw", new XCData(allRaw)));

                accessDetails = xmlResult.ToString();
            }
            catch (System.Exception ex)
            {
                // The new exception's message carries the caught exception's full text, including
                // its stack trace.
                throw new System.Exception(ex.ToString());
            }

            return accessDetails;
        }

        private string GetTrueIEVersion(string allRaw)
        {
            // Maps the Trident engine token to an IE version, testing 4.0 through 7.0 in order;
            // "Trident/6.0" gives "10.0", and text with none of these tokens gives "7.0".
            if (allRaw.Contains("Trident/4.0"))
            {
                return "8.0";
            }
            else if (allRaw.Contains("Trident/5.0"))
            {
                return "9.0";
            }
            else if (allRaw.Contains("Trident/6.0"))
            {
                return "10.0";
            }
            else if (allRaw.Contains("Trident/7.0"))
            {
                return "11.0";
            }

            return "7.0";
        }

        private string GetSO()
        {
            string os = "Unknown OS";

            string userAgent = HttpContext.Current.Request.UserAgent;

            if(userAgent != null && userAgent.IndexOf("Win") != -1)
            {
                int startIndex = userAgent.IndexOf("Win");
                int length;
                // 64-bit agents end the Windows token at the next semicolon and others at the next
                // closing parenthesis: "(Windows NT 10.0; Win64; x64)" gives "Windows NT 10.0",
                // and "(compatible; MSIE 7.0; Windows NT 6.1)" gives "Windows NT 6.1".
                if (userAgent.IndexOf("WOW64") != -1 || userAgent.IndexOf("Win64") != -1)
                {
                    length = userAgent.IndexOf(";", startIndex);
                }
                else
                {
                    length = userAgent.IndexOf(")", startIndex);
                }

                // Turns the end index into a length; when no delimiter follows, IndexOf returns
                // -1, the length is negative and os stays "Unknown OS".
                length-=startIndex;
                if(length > 0)
                {
                    os = userAgent.Substring(startIndex, length);
                }
            }
            else if (userAgent != null && userAgent.IndexOf("Mac") != -1)
            {
                os = "MacOS";
            }
            else if (userAgent != null && userAgent.IndexOf("X11") != -1)
            {
                // Checked after Mac, so an agent holding both X11 and Linux is reported as UNIX.
                os = "UNIX";
            }
            else if (userAgent != null && userAgent.IndexOf("Linux") != -1)
            {
                os = "Linux";
            }

            return os;
        }

        /// <summary>
        /// Obter IP do servidor.
        /// </summary>
        /// <returns>Retorna string com o IP do servidor.</returns>
        private string GetIpServer()
        {
            string ipServer = string.Empty;

            // Looks up this server's own host name, so a DNS failure surfaces as an exception from
            // Dns.GetHostEntry.
            IPHostEntry serverHost = Dns.GetHostEntry(Dns.GetHostName());
            ipServer = serverHost.AddressList.Where(x => x.AddressFamily == AddressFamily.InterNetwork).Select(x => x.ToString()).FirstOrDefault();

            // Falls back to the first IPv6 address only when no IPv4 address exists; with neither,
            // null is returned.
            if (string.IsNullOrEmpty(ipServer))
            {
                ipServer = serverHost.AddressList.Where(x => x.AddressFamily == AddressFamily.InterNetworkV6).Select(x => x.ToString()).FirstOrDefault();
            }

            return ipServer;
        }
    }
}
