/*
 * Declares two conversions that take a template path, an XML element and a version string, and
 * return bytes.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces
{
    public interface IPdfAsposeXmlConverter
    {
        byte[] ConvertNFeXmlToByteArray(string danfePath, XElement xml, string version);
        byte[] ConvertCNFeXmlToByteArray(string danfePath, XElement xml, string version);
    }
}
