using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Fenbeto.Econtent.Ecm.Library.IO.Entities
{
    /// <summary>
    /// A PDF field of the fiscal document and the XML tag (XPath) that fills it
    /// </summary>
    public class NFeView
    {
        public string Name { get; set; }
        public string XPath { get; set; }
        public Func<XElement, string> Format { get; set; } = element => element.Value;

        /// <summary>
        /// Formatted value of the tag; null when the tag is missing
        /// </summary>
        public string GetValue(XElement xml, XmlNamespaceManager xmlNamespaceManager)
        {
            if (xml == null || string.IsNullOrEmpty(XPath)) return null;
            var element = xml.XPathSelectElement(XPath, xmlNamespaceManager);
            return element == null ? null : Format(element);
        }

        internal static string Mask(XElement element, string mask) =>
            long.TryParse(element.Value, out var number) ? number.ToString(mask) : element.Value;

        internal static string Date(XElement element, string format) =>
            DateTimeOffset.TryParse(element.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.DateTime.ToString(format) : element.Value;

        internal static string Join(XElement element, XNamespace ns, string separator, params string[] tags) =>
            string.Join(separator, tags.Select(t => element.Element(ns + t)?.Value).Where(v => !string.IsNullOrEmpty(v)));
    }

    /// <summary>
    /// PDF fields of the NF-e (DANFE)
    /// </summary>
    public class NFeViewCollection : List<NFeView>
    {
        public void Add(string name, string xPath, Func<XElement, string> format = null) =>
            Add(new NFeView { Name = name, XPath = xPath, Format = format ?? (e => e.Value) });

        public void AddLong(string name, string xPath) => Add(name, xPath, e => NFeView.Mask(e, "0"));
        public void AddCNPJ(string name, string xPath) => Add(name, xPath, e => NFeView.Mask(e, @"00\.000\.000\/0000\-00"));
        public void AddCPF(string name, string xPath) => Add(name, xPath, e => NFeView.Mask(e, @"000\.000\.000\-00"));
        public void AddCEP(string name, string xPath) => Add(name, xPath, e => NFeView.Mask(e, @"00000\-000"));
        public void AddDate(string name, string xPath) => Add(name, xPath, e => NFeView.Date(e, "dd/MM/yyyy"));
        public void AddHour(string name, string xPath) => Add(name, xPath, e => NFeView.Date(e, "HH:mm:ss"));

        public void AddDecimal(string name, string xPath) =>
            Add(name, xPath, e => decimal.TryParse(e.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? string.Format("{0:0.00}", value) : e.Value);

        public void AddAddress(string name, string xPath, XNamespace ns) =>
            Add(name, xPath, e => string.Join(" - ", new[] { NFeView.Join(e, ns, ", ", "xLgr", "nro", "xCpl"), NFeView.Join(e, ns, "/", "xBairro"),
                NFeView.Join(e, ns, "/", "xMun", "UF"), NFeView.Join(e, ns, "", "CEP") }.Where(v => v.Length > 0)));

        public void AddInfo(string name, string xPath, XNamespace ns) => Add(name, xPath, e => NFeView.Join(e, ns, " ", "infAdFisco", "infCpl"));

        public void AddnProt(string name, string xPath, XNamespace ns) =>
            Add(name, xPath, e => string.Join(" - ", new[] { e.Element(ns + "nProt")?.Value,
                e.Element(ns + "dhRecbto") == null ? null : NFeView.Date(e.Element(ns + "dhRecbto"), "dd/MM/yyyy HH:mm:ss") }.Where(v => v != null)));
    }

    /// <summary>
    /// A PDF field of the NF-e event and the XML (envEvento or retEvento) that holds its tag
    /// </summary>
    public class CNFeView : NFeView
    {
        public string TagType { get; set; }
    }

    /// <summary>
    /// PDF fields of the NF-e event
    /// </summary>
    public class CNFeViewCollection : List<CNFeView>
    {
        public void Add(string tagType, string name, string xPath, Func<XElement, string> format = null) =>
            Add(new CNFeView { TagType = tagType, Name = name, XPath = xPath, Format = format ?? (e => e.Value) });

        public void AddCNPJ(string tagType, string name, string xPath) => Add(tagType, name, xPath, e => NFeView.Mask(e, @"00\.000\.000\/0000\-00"));
        public void AddDateHour(string tagType, string name, string xPath) => Add(tagType, name, xPath, e => NFeView.Date(e, "dd/MM/yyyy HH:mm:ss"));
    }
}
