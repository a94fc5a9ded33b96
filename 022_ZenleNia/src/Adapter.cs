/*
 * Holds one network adapter's settings as plain strings and flags, with no logic of its own.
 * Computer creates one for each adapter section of the ipconfig /all output and sets its
 * properties from the label rows it reads, so values arrive uppercased and lose any text from an
 * opening parenthesis on.
 */
namespace ZenleNia
{
    public class Adapter
    {
        #region Atributos

        private string _SufixDNS;
        private string _Description;
        /// <summary>
        /// Set without hyphens, e.g. 00-1A-2B-3C-4D-5E is stored as 001A2B3C4D5E.
        /// </summary>
        private string _MacAddress;
        private string _IPv4;
        private string _IPv6;
        private string _Mask;
        private string _Gateway;
        /// <summary>
        /// True only when the DHCP row's value is read as yes; it stays false if no such row
        /// appears.
        /// </summary>
        private bool _DHCP;
        private string _DHCPAddress;
        private bool _NetBIOS;
        private string _WINS;
        private string _DNS1;
        /// <summary>
        /// Taken from the unlabelled row right after the DNS servers row; stays null when no such
        /// row follows.
        /// </summary>
        private string _DNS2;

        #endregion

        #region Propriedades

        public string SufixDNS
        {
            get { return _SufixDNS; }
            set { _SufixDNS = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public string MacAddress
        {
            get { return _MacAddress; }
            set { _MacAddress = value; }
        }
        public string IPv4
        {
            get { return _IPv4; }
            set { _IPv4 = value; }
        }
        public string IPv6
        {
            get { return _IPv6; }
            set { _IPv6 = value; }
        }
        public string Mask
        {
            get { return _Mask; }
            set { _Mask = value; }
        }
        public string Gateway
        {
            get { return _Gateway; }
            set { _Gateway = value; }
        }
        public bool DHCP
        {
            get { return _DHCP; }
            set { _DHCP = value; }
        }
        public string DHCPAddress
        {
            get { return _DHCPAddress; }
            set { _DHCPAddress = value; }
        }
        public bool NetBIOS
        {
            get { return _NetBIOS; }
            set { _NetBIOS = value; }
        }
        public string WINS
        {
            get { return _WINS; }
            set { _WINS = value; }
        }
        public string DNS1
        {
            get { return _DNS1; }
            set { _DNS1 = value; }
        }
        public string DNS2
        {
            get { return _DNS2; }
            set { _DNS2 = value; }
        }

        #endregion

    }
}
