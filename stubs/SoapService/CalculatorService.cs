// Stand-in for an ASMX web service (the kind that WebServiceProxyHelper calls for a process' WebService step):
// an HttpListener on 127.0.0.1 that serves its WSDL at "?wsdl" (SOAP 1.2 binding, document/literal) and answers
// the SOAP operation Add(a, b) with a + b.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SoapService
{
    public class CalculatorService : IDisposable
    {
        private const string Tns = "http://tempuri.org/";
        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; private set; }

        public CalculatorService()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = "http://127.0.0.1:" + port + "/Calculator.asmx";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            try
            {
                while (_listener.IsListening)
                {
                    var context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }

        private void Answer(HttpListenerContext context)
        {
            string body, contentType;
            if (context.Request.HttpMethod == "GET" && context.Request.Url.Query.Equals("?wsdl", StringComparison.OrdinalIgnoreCase))
            {
                body = Wsdl();
                contentType = "text/xml; charset=utf-8";
            }
            else
            {
                XDocument request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = XDocument.Parse(reader.ReadToEnd());
                var add = request.Descendants(XName.Get("Add", Tns)).First();
                int a = (int)add.Element(XName.Get("a", Tns)), b = (int)add.Element(XName.Get("b", Tns));
                body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">" +
                       "<soap12:Body><AddResponse xmlns=\"" + Tns + "\"><AddResult>" + (a + b) + "</AddResult></AddResponse></soap12:Body></soap12:Envelope>";
                contentType = "application/soap+xml; charset=utf-8";
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Wsdl()
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
"<wsdl:definitions xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:soap12=\"http://schemas.xmlsoap.org/wsdl/soap12/\" xmlns:s=\"http://www.w3.org/2001/XMLSchema\" xmlns:tns=\"" + Tns + "\" targetNamespace=\"" + Tns + "\">" +
"<wsdl:types><s:schema elementFormDefault=\"qualified\" targetNamespace=\"" + Tns + "\">" +
"<s:element name=\"Add\"><s:complexType><s:sequence><s:element minOccurs=\"1\" maxOccurs=\"1\" name=\"a\" type=\"s:int\"/><s:element minOccurs=\"1\" maxOccurs=\"1\" name=\"b\" type=\"s:int\"/></s:sequence></s:complexType></s:element>" +
"<s:element name=\"AddResponse\"><s:complexType><s:sequence><s:element minOccurs=\"1\" maxOccurs=\"1\" name=\"AddResult\" type=\"s:int\"/></s:sequence></s:complexType></s:element>" +
"</s:schema></wsdl:types>" +
"<wsdl:message name=\"AddSoapIn\"><wsdl:part name=\"parameters\" element=\"tns:Add\"/></wsdl:message>" +
"<wsdl:message name=\"AddSoapOut\"><wsdl:part name=\"parameters\" element=\"tns:AddResponse\"/></wsdl:message>" +
"<wsdl:portType name=\"CalculatorSoap\"><wsdl:operation name=\"Add\"><wsdl:input message=\"tns:AddSoapIn\"/><wsdl:output message=\"tns:AddSoapOut\"/></wsdl:operation></wsdl:portType>" +
"<wsdl:binding name=\"CalculatorSoap12\" type=\"tns:CalculatorSoap\"><soap12:binding transport=\"http://schemas.xmlsoap.org/soap/http\"/>" +
"<wsdl:operation name=\"Add\"><soap12:operation soapAction=\"" + Tns + "Add\" style=\"document\"/><wsdl:input><soap12:body use=\"literal\"/></wsdl:input><wsdl:output><soap12:body use=\"literal\"/></wsdl:output></wsdl:operation></wsdl:binding>" +
"<wsdl:service name=\"Calculator\"><wsdl:port name=\"CalculatorSoap12\" binding=\"tns:CalculatorSoap12\"><soap12:address location=\"" + Url + "\"/></wsdl:port></wsdl:service>" +
"</wsdl:definitions>";
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
