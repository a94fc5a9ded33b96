using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;

namespace BelnoDor.FenbetoWebServiceUpload
{
    /// <summary>
    /// Proxy do serviço ASMX de upload do eContent (webscan/services/upload.asmx, SOAP 1.1, document/literal): início da
    /// transmissão, pacotes do arquivo e encerramento. Escrito sobre HttpWebRequest: no Mono o SoapHttpClientProtocol troca o
    /// sistema de configuração do AppDomain do serviço e o appSettings do BelnoDor.exe.config deixa de ser lido
    /// </summary>
    public partial class Upload
    {
        private static readonly XNamespace Tns = "http://tempuri.org/";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public Upload()
        {
            this.Timeout = 100000;
        }

        public string Url { get; set; }
        public IWebProxy Proxy { get; set; }
        public int Timeout { get; set; }

        public void StartTransmission(string protocol)
        {
            this.Invoke("StartTransmission", "protocol", protocol);
        }

        public bool SaveFile(string protocol, byte[] buffer, int index, int totalChunks, long? indId, string identifier, int appId, string workstation,
            DateTime endDocumentDt, long fileSize, int maxAttempts, string url, string closureUser, string directory)
        {
            return XmlConvert.ToBoolean(this.Invoke("SaveFile", "protocol", protocol, "buffer", buffer, "index", index, "totalChunks", totalChunks, "indId", indId,
                "identifier", identifier, "appId", appId, "workstation", workstation, "endDocumentDt", endDocumentDt, "fileSize", fileSize,
                "maxAttempts", maxAttempts, "url", url, "closureUser", closureUser, "directory", directory));
        }

        public bool Completed(string fileName, string protocol, string hashCode, byte[] controlFile, long? indId, string identifier, int appId, string workstation,
            DateTime endDocumentDt, long fileSize, int maxAttempts, string url, string closureUser, string directory)
        {
            return XmlConvert.ToBoolean(this.Invoke("Completed", "fileName", fileName, "protocol", protocol, "hashCode", hashCode, "controlFile", controlFile,
                "indId", indId, "identifier", identifier, "appId", appId, "workstation", workstation, "endDocumentDt", endDocumentDt, "fileSize", fileSize,
                "maxAttempts", maxAttempts, "url", url, "closureUser", closureUser, "directory", directory));
        }

        /// <summary>
        /// Chama a operação com os parâmetros (nome, valor, ...) e retorna o texto do seu resultado
        /// </summary>
        private string Invoke(string methodName, params object[] parameters)
        {
            XElement call = new XElement(Tns + methodName);
            for (int i = 0; i < parameters.Length; i += 2)
            {
                object value = parameters[i + 1] is byte[] ? Convert.ToBase64String((byte[])parameters[i + 1]) : parameters[i + 1];
                call.Add(new XElement(Tns + (string)parameters[i], value ?? new XAttribute(Xsi + "nil", true)));
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.Url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"" + Tns + methodName + "\"";
            request.Proxy = this.Proxy;
            request.Timeout = this.Timeout;
            using (Stream stream = request.GetRequestStream())
            {
                new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "xsi", Xsi), new XElement(Soap + "Body", call))).Save(stream);
            }

            XElement body;
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    body = XDocument.Load(response.GetResponseStream()).Root.Element(Soap + "Body");
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null || ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.InternalServerError)
                {
                    throw;
                }
                body = XDocument.Load(ex.Response.GetResponseStream()).Root.Element(Soap + "Body");
            }

            XElement fault = body.Element(Soap + "Fault");
            if (fault != null)
            {
                throw new SoapException((string)fault.Element("faultstring"), SoapException.ServerFaultCode);
            }
            XElement result = body.Elements().First().Element(Tns + methodName + "Result");
            return result == null ? null : result.Value;
        }
    }
}
