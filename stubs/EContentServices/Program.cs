// Stand-in for the eContent server's web services: hosts them on the address of appSetting "address"
// (e.g. http://127.0.0.1:8085/) until Enter is pressed or the process is stopped: DesktopIntegration.svc, SilentLogin.svc and the
// page pages/applicationlist.aspx (the applications of appSetting "applications", "id:code:alias,...", as XML, for a
// token this server issued).
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace EContentServices
{
    public class EContentServer : IDisposable
    {
        private readonly ServiceHost _desktopIntegration;
        private readonly HttpListener _pages = new HttpListener();
        public readonly SilentLoginService SilentLogin;

        /// <summary>Serves DesktopIntegration at &lt;address&gt;Services/DesktopIntegration.svc.</summary>
        public EContentServer(string address, NameValueCollection settings)
        {
            _desktopIntegration = new ServiceHost(new DesktopIntegrationService(settings), new Uri(address.TrimEnd('/') + "/Services/DesktopIntegration.svc"));
            _desktopIntegration.AddServiceEndpoint(typeof(IDesktopIntegration), new BasicHttpBinding(), "");
            _desktopIntegration.Open();

            var service = (DesktopIntegrationService)_desktopIntegration.SingletonInstance;
            SilentLogin = SilentLoginService.Open(address, service);
            _pages.Prefixes.Add("http://*:" + new Uri(address).Port + "/pages/");
            _pages.Start();
            new Thread(() =>
            {
                try
                {
                    while (_pages.IsListening)
                        ApplicationList(_pages.GetContext(), service, settings["applications"] ?? "");
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        private static void ApplicationList(HttpListenerContext context, DesktopIntegrationService service, string applications)
        {
            var list = new XElement("applications");
            if (service.GetUserUserLoggedEntity(context.Request.QueryString["token"]) == null)
                context.Response.StatusCode = 403;
            else
                list.Add(applications.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Split(':'))
                    .Select(a => new XElement("application", new XAttribute("id", a[0]), new XAttribute("code", a[1]), new XAttribute("alias", a[2]))));
            var body = Encoding.UTF8.GetBytes(list.ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _pages.Close();
            _desktopIntegration.Close();
            SilentLogin.Close();
        }

        static void Main()
        {
            using (new EContentServer(ConfigurationManager.AppSettings["address"], ConfigurationManager.AppSettings))
            {
                Console.WriteLine("eContent services on " + ConfigurationManager.AppSettings["address"]);
                if (Console.In.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
