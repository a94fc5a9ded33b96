/*
 * Builds a description of the host and its network adapters by running ipconfig /all and parsing
 * its text output. Computer's constructor does all the work. It counts section headers to tell the
 * host block apart from each adapter block, then fills one Adapter, a plain property bag, per
 * adapter section. Labels are matched in Portuguese, English and Spanish, so output in another
 * language leaves the fields empty. Results are read back through HostName and Adapters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace Fenbeto.Econtent.Ecm.Library.Capture.Helpers
{
    /// <summary>
    /// Holds values as uppercase text cut from ipconfig lines, with MacAddress stored without
    /// hyphens and DHCP and NetBIOS reduced to booleans.
    /// </summary>
    public class Adapter
    {
        string _SufixDNS;
        string _Description;
        string _MacAddress;
        string _IPv4;
        string _IPv6;
        string _Mask;
        string _Gateway;
        bool _DHCP;
        string _DHCPAddress;
        bool _NetBios;

        string _DNS1;
        string _DNS2;
        string _WINS;
                
        public string SufixDNS { get { return _SufixDNS; } set { _SufixDNS = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        public string MacAddress { get { return _MacAddress; } set { _MacAddress = value; } }
        public string IPv4 { get { return _IPv4; } set { _IPv4 = value; } }
        public string IPv6 { get { return _IPv6; } set { _IPv6 = value; } }
        public string Mask { get { return _Mask; } set { _Mask = value; } }
        public string Gateway { get { return _Gateway; } set { _Gateway = value; } }
        public bool DHCP { get { return _DHCP; } set { _DHCP = value; } }
        public string DHCPAddress { get { return _DHCPAddress; } set { _DHCPAddress = value; } }
        public bool NetBIOS { get { return _NetBios; } set { _NetBios = value; } }
        public string DNS1 { get { return _DNS1; } set { _DNS1 = value; } }
        public string DNS2 { get { return _DNS2; } set { _DNS2 = value; } }
        public string WINS { get { return _WINS; } set { _WINS = value; } }
    }

public class Computer
{
    string _HostName;
    List<Adapter> _Adapters = new List<Adapter>();

    /// <summary>
    /// Runs ipconfig synchronously, blocking until it closes its output, then parses line by line.
    /// </summary>
    public Computer()
    {
        Int32 i = 0;
        Int32 _i = -1;
        Adapter objAdp = null;

        Process objProcess = new Process();
        objProcess.EnableRaisingEvents = false;
        objProcess.StartInfo.UseShellExecute = false;
        objProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        objProcess.StartInfo.CreateNoWindow = true;
        objProcess.StartInfo.FileName = "ipconfig";
        objProcess.StartInfo.Arguments = "/all";
        objProcess.StartInfo.RedirectStandardOutput = true;
        // ASCII decoding turns accented letters in localized labels into '?', which is why the
        // patterns below match those positions with a wildcard class.
        objProcess.StartInfo.StandardOutputEncoding = Encoding.ASCII;
        objProcess.Start();

        // Uppercasing lets every pattern be written in capitals. Removing CR makes the split on LF
        // yield clean lines.
        String[] srOutput = objProcess.StandardOutput.ReadToEnd().ToUpper().Replace("\r", "").Split('\n');

        for (int lineIndex = 0; lineIndex < srOutput.Length; lineIndex++)
        {
            String line = srOutput[lineIndex];
            // Section headers start at column 0, so their second character is a letter, while
            // detail lines are indented and have a space there. i counts headers: 1 is the global
            // IP configuration block and 2 onward are adapters.
            char c = line.Length == 0 || line.StartsWith("\t") ? ' ' : line[1];
            if (Char.IsLetterOrDigit(c)) i++;

            // In lines longer than 15 characters, the colon search starts at index 15 to reach the
            // separator after the dotted label. The colons inside an IPv6 value come after that
            // separator, so they are kept in the value.
            int ic = line.IndexOf(":",line.Length > 15 ? 15 : 0);
            ic = (ic >= 0) ? ic + 1 : 0;
            String ValueProp = (ic > 0) ? line.Substring(ic).Trim() : "";

            if (ValueProp.IndexOf("(") > 0) ValueProp = ValueProp.Substring(0, ValueProp.IndexOf("("));

            // The host name is taken only inside the first section.
            if (i == 1)
                if (Regex.IsMatch(line, "NOME DO HOST") ||
                    Regex.IsMatch(line, "HOST NAME") ||
                    Regex.IsMatch(line, "NOMBRE DE HOST"))
                    this._HostName = ValueProp.Trim();

            if (i > 1)
            {
                // A new header changes i, which closes the current adapter and starts another. _i
                // begins at -1, so the first adapter section only creates an object.
                if (_i != i)
                {
                    if (objAdp != null && _i > 0)
                        this.Adapters.Add(objAdp);

                    objAdp = new Adapter();
                    _i = i;
                }
                

                if (Regex.IsMatch(line, "SUFIXO DNS") ||
                    Regex.IsMatch(line, "DNS SUFFIX") ||
                    Regex.IsMatch(line, "SUFIJO DNS"))
                    objAdp.SufixDNS = ValueProp;


                // [^/d] matches any single character except '/' or 'd', which accepts the '?' left
                // where an accented letter was.
                if (Regex.IsMatch(line, "DESCRI[^/d]{2}O") ||
                    Regex.IsMatch(line, "DESCRIPTION") ||
                    Regex.IsMatch(line, "DESCRIPCI[^/d]N"))
                    objAdp.Description = ValueProp;


                // Hyphens are removed, so "AA-BB-CC" is stored as "AABBCC".
                if (Regex.IsMatch(line, "ENDERE[^/d]{1}O F[^/d]{1}SICO") ||
                    Regex.IsMatch(line, "PHYSICAL ADDRESS") ||
                    Regex.IsMatch(line, "DIRECCI[^/d]{1}N F[^/d]{1}SICA"))
                    objAdp.MacAddress = ValueProp.Replace("-", "");


                // The value counts as true for "SIM", "YES", or an S followed by one more
                // character, which covers the Spanish answer whose accent decodes to '?'.
                if (Regex.IsMatch(line, "DHCP ATIVADO") ||
                    Regex.IsMatch(line, "DHCP ENABLED") ||
                    Regex.IsMatch(line, "DHCP HABILITADO"))
                    objAdp.DHCP = (ValueProp == "SIM" ? true :
                        ValueProp == "YES" ? true :
                        Regex.IsMatch(ValueProp, "S[^/d]{1}") ? true : false);

                // Takes the IPv4 line in each language, rejecting any line that mentions IPV6 so
                // the IPv6 address cannot overwrite it.
                if ((Regex.IsMatch(line, "ENDERE[^/d]{1}O IP")
                    && !Regex.IsMatch(line, "IPV6"))
                    || (Regex.IsMatch(line, "IP(V4)? ADDRESS")
                    && !Regex.IsMatch(line, "IPV6"))
                    || (Regex.IsMatch(line, "DIRECCI[^/d]N IP")
                    && !Regex.IsMatch(line, "IPV6")))
                    objAdp.IPv4 = ValueProp;


                if (Regex.IsMatch(line, "ENDERE[^/d]{1}O IPV6") ||
                    Regex.IsMatch(line, "IPV6 ADDRESS") ||
                    Regex.IsMatch(line, "DIRECCI[^/d]N IPV6"))
                    objAdp.IPv6 = ValueProp;


                if (Regex.IsMatch(line, "M[^/d]{1}SCARA DE SUB-REDE") ||
                    Regex.IsMatch(line, "SUBNET MASK") ||
                    Regex.IsMatch(line, "M[^/d]{1}SCARA DE SUBRED"))
                    objAdp.Mask = ValueProp;


                // Any line containing GATEWAY qualifies, so a later matching line in the same
                // section overwrites an earlier one.
                if (Regex.IsMatch(line, "GATEWAY") ||
                    Regex.IsMatch(line, "PUERTA DE ENLACE PREDETERMINADA"))
                    objAdp.Gateway = ValueProp;


                if (Regex.IsMatch(line, "SERVIDOR DHCP") ||
                    Regex.IsMatch(line, "DHCP SERVER"))
                    objAdp.DHCPAddress = ValueProp;


                if (Regex.IsMatch(line, "SERVIDORES DNS") ||
                    Regex.IsMatch(line, "DNS SERVERS"))
                    objAdp.DNS1 = ValueProp;
                // The second DNS server sits alone on the line after the DNS label. The ". ."
                // check rejects a following dotted label line. lineIndex-1 stays in range because
                // i > 1 requires at least one earlier header line.
                if ((Regex.IsMatch(srOutput[lineIndex - 1], "SERVIDORES DNS")||
                    Regex.IsMatch(srOutput[lineIndex - 1], "DNS SERVERS")) && !line.Contains(". ."))
                    objAdp.DNS2 = line.Trim();

                if (Regex.IsMatch(line, "SERVIDOR WINS") ||
                    Regex.IsMatch(line, "WINS SERVER"))
                    objAdp.WINS = ValueProp;

                // Only "HABILITADO" or "ENABLED" gives true, and any other value gives false.
                if (Regex.IsMatch(line, "NETBIOS"))
                    objAdp.NetBIOS = (ValueProp == "HABILITADO" ? true :
                        ValueProp == "ENABLED" ? true : false);
            }
        }

        // The last adapter has no following header to close it, so it is added once the loop ends.
        if (objAdp != null && _i > 0)
            this.Adapters.Add(objAdp);
        }

    public string HostName { get { return _HostName; } set { _HostName = value; } }

    public List<Adapter> Adapters { get { return _Adapters; } set { _Adapters = value; } }
}
}
