using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WelvoRia;
using Xunit;

namespace Enterprise.Tests
{
    public class WelvoRiaTests
    {
        [Fact]
        public void RewriteXML_EmbedsAttachmentsThatBinaryToFileWritesBack_AndConvertToXmlReadsTheHeader()
        {
            var folder = ProgramRunner.NewFolder();
            var content = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(folder, "page1.tif"), content);
            var xml = Path.Combine(folder, "doc.xml");
            new XDocument(new XElement("cvgwebscan", new XElement("document", new XAttribute("id", "42"), new XAttribute("appcode", "APP"),
                new XElement("creation", new XAttribute("userid", "1"), new XElement("computer", new XElement("hostname", "station1"))),
                new XElement("closure", new XAttribute("date", "01/02/2026 10:00:00"), new XElement("upload", new XElement("server", "http://127.0.0.1"))),
                new XElement("fields", new XElement("field", new XAttribute("name", "CPF"), new XAttribute("value", "123"))),
                new XElement("attachments", new XAttribute("attachMode", "1"), new XElement("attach", new XAttribute("path", "page1.tif"))))))
                .Save(xml);

            BinaryFile.RewriteXML(xml);

            var rewritten = XDocument.Load(xml).Root.Element("document");
            Assert.Equal("123", rewritten.Element("fields").Element("field").Attribute("value").Value);
            Assert.Equal(".tif", rewritten.Element("attachments").Element("attach").Element("file").Attribute("extension").Value);

            var header = BinaryFile.ConvertToXml(xml);
            Assert.Equal("42", header.Root.Attribute("id").Value);
            Assert.Equal("http://127.0.0.1", header.Root.Element("closure").Element("upload").Element("server").Value);

            var output = Path.Combine(folder, "out");
            Directory.CreateDirectory(output);
            BinaryFile.BinaryToFile(xml, output);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(output, "page1.tif")));
        }
    }
}
