using System;
using System.Configuration;
using System.Net.Sockets;

namespace Fenbeto.Econtent.Ecm.Library.IO.Entities
{
    /// <summary>
    /// Time from an NTP server (SNTP, RFC 4330). The server is the appSetting "NtpServer" ("host" or "host:port").
    /// </summary>
    public class NtpServerInterface
    {
        public static string Server { get; set; } = ConfigurationManager.AppSettings["NtpServer"] ?? "pool.ntp.org";

        /// <summary>
        /// Asks the server for the time
        /// </summary>
        /// <returns>UTC time of the server</returns>
        public DateTime GetNTPTime()
        {
            var parts = Server.Split(':');
            var request = new byte[48];
            request[0] = 0x1B; // LI 0, version 3, mode 3 (client)

            using (var udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = 3000;
                udp.Connect(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 123);
                udp.Send(request, request.Length);
                var remote = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                var answer = udp.Receive(ref remote);

                // Transmit timestamp: seconds and fraction since 1900-01-01, big-endian
                ulong seconds = (ulong)answer[40] << 24 | (ulong)answer[41] << 16 | (ulong)answer[42] << 8 | answer[43];
                ulong fraction = (ulong)answer[44] << 24 | (ulong)answer[45] << 16 | (ulong)answer[46] << 8 | answer[47];
                var milliseconds = seconds * 1000 + fraction * 1000 / 0x100000000UL;
                return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);
            }
        }
    }
}
