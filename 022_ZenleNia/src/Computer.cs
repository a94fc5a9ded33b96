/*
 * Builds a picture of the local machine by running ipconfig /all, reading its whole output and
 * walking it row by row. Unindented rows mark sections: the first section supplies the host name,
 * and each later section becomes one Adapter filled from the label rows beneath it. Labels are
 * matched in Portuguese, English and Spanish, and all work happens in the constructor, so a new
 * Computer holds its results at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace ZenleNia
{
    public class Computer
    {
        #region Atributos

        private string _HostName;
        private List<Adapter> _Adapters = new List<Adapter>();

        #endregion

        #region Construtores

        public Computer()
        {
            // Variáveis auxiliares

            int cardCount = 0;
            int lastCard = -1;
            int indexOfSeparator;
            string infoData;
            Adapter adapter = null;

            // Processo para identificação das informações no Computador

            Process process = new Process()
            {
                EnableRaisingEvents = false,
                StartInfo =
                    {
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                        FileName = "ipconfig",
                        Arguments = "/all",
                        RedirectStandardOutput = true,
                        StandardOutputEncoding = System.Text.Encoding.ASCII
                    }
            };

            process.Start();
            // Uppercasing first makes every label match and every stored value uppercase; removing
            // carriage returns lets a split on line feeds give clean rows.
            string[] ipconfigRows = process.StandardOutput.ReadToEnd().ToUpper().Replace("\r", "").Split('\n');

            for (int i = 0; i < ipconfigRows.Length; i++)
            {
                // A row counts as a section header when its second character is a letter or digit;
                // indented label rows, empty rows and rows starting with a tab do not count, so
                // cardCount 1 is the host section and each later value is one adapter.
                if (Char.IsLetterOrDigit((ipconfigRows[i].Length == 0 || ipconfigRows[i].StartsWith("\t") ? ' ' : ipconfigRows[i][1])))
                {
                    cardCount++;
                }

                // When the row is longer than 15 characters, the colon search starts at column 15,
                // and the value is everything after the first colon found, so an IPv6 address
                // keeps its own colons. With no colon, IndexOf gives -1, the sum is 0 and infoData
                // is empty.
                indexOfSeparator = ipconfigRows[i].IndexOf(":", ipconfigRows[i].Length > 15 ? 15 : 0) + 1;
                infoData = (indexOfSeparator > 0) ? ipconfigRows[i].Substring(indexOfSeparator).Trim() : "";

                if (infoData.IndexOf("(") > 0)
                {
                    infoData = infoData.Substring(0, infoData.IndexOf("("));
                }

                // Primeira informação (HOST NAME)

                if (cardCount == 1)
                {
                    if (Regex.IsMatch(ipconfigRows[i], @"NOME DO HOST") || Regex.IsMatch(ipconfigRows[i], @"HOST NAME") || Regex.IsMatch(ipconfigRows[i], @"NOMBRE DE HOST"))
                    {
                        _HostName = infoData.Trim();
                    }
                }

                // Informações placas de rede detectadas

                if (cardCount > 1)
                {
                    // A change in cardCount starts a new section, so the Adapter built so far is
                    // stored and a fresh one begun. With lastCard at -1 and adapter null, the
                    // first section only creates; the last Adapter is stored after the loop, since
                    // no later header triggers it.
                    if (lastCard != cardCount)
                    {
                        if (adapter != null && lastCard > 0)
                        {
                            Adapters.Add(adapter);
                        }
                        adapter = new Adapter();
                        lastCard = cardCount;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"SUFIXO DNS") || Regex.IsMatch(ipconfigRows[i], @"DNS SUFFIX") || Regex.IsMatch(ipconfigRows[i], @"SUFIJO DNS"))
                    {
                        adapter.SufixDNS = infoData;
                    }

                    // Each bracketed class accepts any one character but a slash or d, so the
                    // accented letter matches whatever the ASCII decoding turned it into.
                    if (Regex.IsMatch(ipconfigRows[i], @"DESCRI[^/d]{2}O") || Regex.IsMatch(ipconfigRows[i], @"DESCRIPTION") || Regex.IsMatch(ipconfigRows[i], @"DESCRIPCI[^/d]{1}N"))
                    {
                        adapter.Description = infoData;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"ENDERE[^/d]{1}O F[^/d]{1}SICO") || Regex.IsMatch(ipconfigRows[i], @"PHYSICAL ADDRESS") || Regex.IsMatch(ipconfigRows[i], @"DIRECCI[^/d]{1}N F[^/d]{1}SICA"))
                    {
                        adapter.MacAddress = infoData.Replace("-", "");
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"DHCP ATIVADO") || Regex.IsMatch(ipconfigRows[i], @"DHCP ENABLED") || Regex.IsMatch(ipconfigRows[i], @"DHCP HABILITADO"))
                    {
                        // S followed by any other character also counts as yes, which takes in the
                        // Spanish reply.
                        adapter.DHCP = (infoData == "SIM" || infoData == "YES" || Regex.IsMatch(infoData, @"S[^/d]{1}"));
                    }

                    if ((Regex.IsMatch(ipconfigRows[i], @"ENDERE[^/d]{1}O IP") && !Regex.IsMatch(ipconfigRows[i], @"IPV6")) ||
                        (Regex.IsMatch(ipconfigRows[i], @"IP(V4)? ADDRESS") && !Regex.IsMatch(ipconfigRows[i], @"IPV6")) ||
                        (Regex.IsMatch(ipconfigRows[i], @"DIRECCI[^/d]N IP") && !Regex.IsMatch(ipconfigRows[i], @"IPV6")))
                    {
                        adapter.IPv4 = infoData;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"ENDERE[^/d]{1}O IPV6") || Regex.IsMatch(ipconfigRows[i], @"IPV6 ADDRESS") || Regex.IsMatch(ipconfigRows[i], @"DIRECCI[^/d]N IPV6"))
                    {
                        adapter.IPv6 = infoData;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"M[^/d]{1}SCARA DE SUB-REDE") || Regex.IsMatch(ipconfigRows[i], @"SUBNET MASK") || Regex.IsMatch(ipconfigRows[i], @"M[^/d]{1}SCARA DE SUBRED"))
                    {
                        adapter.Mask = infoData;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"GATEWAY") || Regex.IsMatch(ipconfigRows[i], @"PUERTA DE ENLACE PREDETERMINADA"))
                    {
                        adapter.Gateway = infoData;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"SERVIDOR DHCP") || Regex.IsMatch(ipconfigRows[i], @"DHCP SERVER"))
                    {
                        adapter.DHCPAddress = infoData;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"SERVIDORES DNS") || Regex.IsMatch(ipconfigRows[i], @"DNS SERVERS"))
                    {
                        adapter.DNS1 = infoData;
                    }

                    // A row right after the DNS servers row that lacks the dotted label and colon
                    // is taken whole, trimmed, as the second server. Reading i - 1 stays in range
                    // because cardCount reaches 2 only after two header rows.
                    if ((Regex.IsMatch(ipconfigRows[i - 1], @"SERVIDORES DNS") || Regex.IsMatch(ipconfigRows[i - 1], @"DNS SERVERS")) && !Regex.IsMatch(ipconfigRows[i], @"\.\s*:"))
                    {
                        adapter.DNS2 = ipconfigRows[i].Trim();
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"SERVIDOR WINS") || Regex.IsMatch(ipconfigRows[i], @"WINS SERVER"))
                    {
                        adapter.WINS = infoData;
                    }

                    if (Regex.IsMatch(ipconfigRows[i], @"NETBIOS"))
                    {
                        adapter.NetBIOS = (infoData == "HABILITADO" || infoData == "ENABLED");
                    }
                }
            }

            // Finaliza o último cartão de rede

            if (adapter != null && lastCard > 0)
            {
                Adapters.Add(adapter);
            }

        }

        #endregion

        #region Propriedades

        public string HostName
        {
            get { return _HostName; }
            set { _HostName = value; }
        }
        public List<Adapter> Adapters
        {
            get { return _Adapters; }
            set { _Adapters = value; }
        }

        #endregion

    }
}
