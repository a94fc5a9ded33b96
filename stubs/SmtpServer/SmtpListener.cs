// Stand-in for an SMTP server (the mail relay that MailHelper and MailHelperV2 send through): a tiny SMTP
// listener on 127.0.0.1 that takes each message (HELO/EHLO, MAIL FROM, RCPT TO, DATA, QUIT) and stores its
// envelope and raw text, so that a caller can read back what was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServer
{
    public class SmtpMessage
    {
        public string From { get; set; }
        public List<string> Recipients { get; } = new List<string>();
        public string Data { get; set; }
    }

    public class SmtpListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<SmtpMessage> _messages = new List<SmtpMessage>();

        public int Port { get; private set; }

        public SmtpListener()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Waits until a message arrives (or the time runs out) and returns it.</summary>
        public SmtpMessage WaitForMessage(int index, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            lock (_messages)
            {
                while (_messages.Count <= index)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_messages, left))
                        return null;
                }
                return _messages[index];
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost SMTP ready");
                var message = new SmtpMessage();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch (command)
                    {
                        case "EHLO":
                        case "HELO":
                            writer.WriteLine("250 localhost");
                            break;
                        case "MAIL":
                            message = new SmtpMessage { From = Address(line) };
                            writer.WriteLine("250 OK");
                            break;
                        case "RCPT":
                            message.Recipients.Add(Address(line));
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            message.Data = data.ToString();
                            lock (_messages)
                            {
                                _messages.Add(message);
                                Monitor.PulseAll(_messages);
                            }
                            writer.WriteLine("250 OK queued");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        default:
                            writer.WriteLine("250 OK");
                            break;
                    }
                }
            }
        }

        private static string Address(string line)
        {
            int start = line.IndexOf('<'), end = line.LastIndexOf('>');
            return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
