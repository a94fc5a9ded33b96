// Stand-in for the eContent server's SilentLogin WCF service (Services/SilentLogin.svc), the operation that the
// AutoStore hook (006) calls: ExecuteAction with an <eContent> request whose userToken must be one the
// DesktopIntegration stand-in issued; the PREINDEX event keeps the document's fields under a new protocol (indId).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;

namespace EContentServices
{
    [ServiceContract]
    public interface ISilentLogin
    {
        [OperationContract] string ExecuteAction(string xml);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SilentLoginService : ISilentLogin
    {
        private readonly DesktopIntegrationService _users;
        private ServiceHost _host;

        /// <summary>The pre-indexed documents by protocol: application code, user and fields as the request sent them.</summary>
        public Dictionary<long, XElement> PreIndexes { get; } = new Dictionary<long, XElement>();

        public SilentLoginService(DesktopIntegrationService users)
        {
            _users = users;
        }

        /// <summary>Serves the service at &lt;address&gt;Services/SilentLogin.svc until Close.</summary>
        public static SilentLoginService Open(string address, DesktopIntegrationService users)
        {
            var service = new SilentLoginService(users);
            service._host = new ServiceHost(service, new Uri(address.TrimEnd('/') + "/Services/SilentLogin.svc"));
            service._host.AddServiceEndpoint(typeof(ISilentLogin), new BasicHttpBinding(), "");
            service._host.Open();
            return service;
        }

        public void Close() => _host.Close();

        public string ExecuteAction(string xml)
        {
            var request = XElement.Parse(xml);
            var header = request.Element("header");
            var user = _users.GetUserUserLoggedEntity((string)header?.Element("userToken"));
            if (user == null)
                return new XElement("error", "Token inválido.").ToString();

            var results = new XElement("result");
            foreach (var action in request.Descendants("event"))
            {
                if ((string)action.Attribute("name") != "PREINDEX")
                    return new XElement("error", "Evento não suportado: " + (string)action.Attribute("name")).ToString();
                lock (PreIndexes)
                {
                    var protocol = PreIndexes.Keys.DefaultIfEmpty(0).Max() + 1;
                    PreIndexes.Add(protocol, new XElement("document", new XAttribute("application", (string)header.Element("application")?.Attribute("code") ?? ""),
                        new XAttribute("user", user.LogOn), action.Element("content")?.Element("fields")));
                    results.Add(new XElement("protocol", protocol));
                }
            }
            return results.ToString();
        }
    }
}
