// Stand-in for the eContent Upload web service (ASMX, webscan/services/upload.asmx) that 023's upload service calls:
// an HttpListener on the address of appSetting "address" (127.0.0.1) answering the SOAP 1.1 operations StartTransmission,
// SaveFile and Completed. Chunks are kept under <folder>/<protocol>/; Completed checks that every chunk of the count sent
// arrived, joins them into the file it names (<folder>/<protocol>/<protocol>.XML), checks size and hash code (computed as the
// client computes it) and keeps the control file beside it. Each call is logged in <folder>/upload.log.
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace UploadService
{
    public class UploadServer : IDisposable
    {
        private static readonly XNamespace Tns = "http://tempuri.org/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly object _logLock = new object();

        public UploadServer(string address, string folder)
        {
            _folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(_folder);
            _listener.Prefixes.Add(new Uri(address).GetLeftPart(UriPartial.Authority) + "/");
            _listener.Start();
            new Thread(() =>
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
            }) { IsBackground = true }.Start();
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                XElement call;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    call = XDocument.Parse(reader.ReadToEnd()).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
                string name = call.Name.LocalName, protocol = (string)call.Element(Tns + "protocol");
                string result;
                if (name == "StartTransmission")
                    result = StartTransmission(protocol);
                else if (name == "SaveFile")
                    result = SaveFile(protocol, Convert.FromBase64String((string)call.Element(Tns + "buffer")), (int)call.Element(Tns + "index"), (int)call.Element(Tns + "totalChunks"));
                else if (name == "Completed")
                    result = Completed((string)call.Element(Tns + "fileName"), protocol, (string)call.Element(Tns + "hashCode"),
                        Convert.FromBase64String((string)call.Element(Tns + "controlFile")), (long)call.Element(Tns + "fileSize"));
                else
                    throw new InvalidOperationException("Operação desconhecida: " + name);

                body = "<" + name + "Response xmlns=\"" + Tns + "\">" + (result == null ? "" : "<" + name + "Result>" + result + "</" + name + "Result>") + "</" + name + "Response>";
            }
            catch (Exception ex)
            {
                Log("Fault " + ex.Message);
                context.Response.StatusCode = 500;
                body = new XElement("{http://schemas.xmlsoap.org/soap/envelope/}Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)).ToString();
            }

            var bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                body + "</soap:Body></soap:Envelope>");
            try
            {
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (IOException) { }
            catch (HttpListenerException) { }
        }

        /// <summary>A new transmission of the protocol: chunks of an earlier one are dropped.</summary>
        private string StartTransmission(string protocol)
        {
            string folder = ProtocolFolder(protocol);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            Log("StartTransmission " + protocol);
            return null;
        }

        /// <summary>Keeps the chunk; refused for a protocol whose transmission was not started or an index out of the count.</summary>
        private string SaveFile(string protocol, byte[] buffer, int index, int totalChunks)
        {
            string folder = ProtocolFolder(protocol);
            bool ok = Directory.Exists(folder) && index >= 0 && index < totalChunks;
            if (ok)
                File.WriteAllBytes(Path.Combine(folder, index + "_of_" + totalChunks + ".part"), buffer);
            Log("SaveFile " + protocol + " " + index + "/" + totalChunks + " " + buffer.Length + (ok ? "" : " refused"));
            return ok ? "true" : "false";
        }

        /// <summary>Joins the chunks into the file when all of them arrived and the file has the size and hash code sent.</summary>
        private string Completed(string fileName, string protocol, string hashCode, byte[] controlFile, long fileSize)
        {
            string folder = ProtocolFolder(protocol), error = null;
            var parts = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.part").Select(p => Path.GetFileNameWithoutExtension(p).Split(new[] { "_of_" }, StringSplitOptions.None))
                .Select(p => new { Index = int.Parse(p[0]), Total = int.Parse(p[1]) }).OrderBy(p => p.Index).ToList() : null;

            byte[] content = null;
            if (parts == null || parts.Count == 0)
                error = "no chunks";
            else if (parts.Any(p => p.Total != parts[0].Total) || !parts.Select(p => p.Index).SequenceEqual(Enumerable.Range(0, parts[0].Total)))
                error = "chunks " + parts.Count + " of " + parts[0].Total;
            else
            {
                content = parts.SelectMany(p => File.ReadAllBytes(Path.Combine(folder, p.Index + "_of_" + p.Total + ".part"))).ToArray();
                if (content.Length != fileSize)
                    error = "size " + content.Length + " <> " + fileSize;
                else if (HashCode(content) != hashCode)
                    error = "hash code";
            }

            if (error == null)
            {
                string path = Path.Combine(_folder, fileName.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, content);
                File.WriteAllBytes(Path.ChangeExtension(path, ".upl"), controlFile);
                foreach (var part in Directory.GetFiles(folder, "*.part"))
                    File.Delete(part);
            }
            Log("Completed " + protocol + " " + (error ?? "ok"));
            return error == null ? "true" : "false";
        }

        /// <summary>The client's hash code: the hash codes of the UTF-8 text of each 9,999,999-byte block, joined, hashed.</summary>
        private static string HashCode(byte[] content)
        {
            string text = "";
            for (int offset = 0; offset < content.Length; offset += 9999999)
                text += Encoding.UTF8.GetString(content, offset, Math.Min(9999999, content.Length - offset)).GetHashCode().ToString();
            return text.GetHashCode().ToString();
        }

        private string ProtocolFolder(string protocol)
        {
            if (string.IsNullOrEmpty(protocol) || protocol.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Protocolo inválido: " + protocol);
            return Path.Combine(_folder, protocol);
        }

        private void Log(string line)
        {
            lock (_logLock)
                File.AppendAllText(Path.Combine(_folder, "upload.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + line + Environment.NewLine);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        static void Main()
        {
            using (new UploadServer(ConfigurationManager.AppSettings["address"], ConfigurationManager.AppSettings["folder"]))
            {
                Console.WriteLine("Upload service on " + ConfigurationManager.AppSettings["address"] + ", files kept in " + Path.GetFullPath(ConfigurationManager.AppSettings["folder"]));
                if (Console.In.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
