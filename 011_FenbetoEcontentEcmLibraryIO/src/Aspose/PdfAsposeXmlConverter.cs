/*
 * Turns fiscal XML into PDF bytes by filling the form fields of a PDF template loaded from a path.
 * For an NF-e, the item count sets how many template copies are filled. Each copy gets the shared
 * header data, the billing installments, its own slice of up to ten items and a Code 128 barcode
 * of the access key, and then only its first page is appended to one output document. For an event
 * XML, a single template is filled from a fixed field list, the signer name taken from the
 * embedded certificate and the parts of the access key. Both paths lock the form fields as
 * read-only and then save to a memory stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Entities;
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using Aspose.BarCode.Generation;
using System.Drawing.Imaging;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose
{
    /// <summary>
    /// XML to PDF Aspose Converter
    /// </summary>
    public partial class PdfAsposeXmlConverter : IPdfAsposeXmlConverter
    {
        /// <summary>
        /// Page size of the item table, used both to compute the page count and to slice items per
        /// page. For example, 23 det elements give ceiling(2.3) = 3 pages holding 10, 10 and 3
        /// items.
        /// </summary>
        private const int ItemsPerPage = 10;

        /// <summary>
        /// Xml to ByteArray - Pdf
        /// </summary>
        /// <param name="danfePath">DANFE path</param>
        /// <param name="xml">NFE XML to convert</param>
        /// <param name="version">Document version</param>
        /// <returns>NFE Byte[] file</returns>
        public byte[] ConvertNFeXmlToByteArray(string danfePath, XElement xml, string version)
        {
            // All lookups use the root's default namespace, so items declared under another
            // namespace are not counted or rendered.
            XNamespace xmlNamespace = xml.GetDefaultNamespace();

            // The division is done in decimal so the fraction survives until Math.Ceiling. With no
            // det elements the count is 0, the loop never runs and no template page is added.
            var pageCount = Convert.ToInt32(Math.Ceiling((decimal)xml.Descendants(xmlNamespace + "det").Count() / new decimal(ItemsPerPage)));

            // Starts empty and collects one filled template page per iteration.
            var pdfDocument = new Document();

            for (int i = 0; i < pageCount; i++)
            {
                // The template is reloaded on every iteration so each copy starts with blank
                // fields. Refilling one shared instance would overwrite the values of pages
                // already added.
                var page = new Document(danfePath);

                // The first infNFe element is the root for the fields, and First() throws if it is
                // missing. The authorization protocol is optional and is passed as null when the
                // XML has no infProt.
                FillFieldsNFePage(i, pageCount, xml.Descendants(xmlNamespace + "infNFe").First(), xmlNamespace, version, xml.Descendants(xmlNamespace + "infProt").Any() ? xml.Descendants(xmlNamespace + "infProt").First() : null, ref page);

                // Aspose page collections are 1-based, so this takes only the first page of the
                // filled copy. Any further template pages are dropped.
                pdfDocument.Pages.Add(page.Pages[1]);
            }

            // Runs once, after every page has been added, so fields from all copies are locked.
            DisablePdfFields(pdfDocument);

            //Save pdf to byte[]
            using (var ms = new MemoryStream())
            {
                pdfDocument.Save(ms);
                // ToArray copies the buffer out before the stream is disposed.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Xml to ByteArray - Pdf
        /// </summary>
        /// <param name="danfePath">PDF template path</param>
        /// <param name="xml">Event XML to convert</param>
        /// <param name="version">Document version</param>
        /// <returns>PDF Byte[] file</returns>
        public byte[] ConvertCNFeXmlToByteArray(string danfePath, XElement xml, string version)
        {
            // The namespace is fixed here rather than read from the root, so only elements in
            // exactly this namespace match.
            XNamespace xmlNamespace = XNamespace.Get("http://www.portalfiscal.inf.br/nfe");

            var pdfDocument = new Document(danfePath);

            // The first retEvento element is passed on as the response part of the event. First()
            // throws when there is none.
            XElement infCteXml = xml.Descendants(xmlNamespace + "retEvento").First();

            // The template document is filled in place and becomes the output.
            FillFieldsCNFeDocument(xml, xmlNamespace, version, infCteXml, ref pdfDocument);

            DisablePdfFields(pdfDocument);

            //Save pdf to byte[]
            using (var ms = new MemoryStream())
            {
                pdfDocument.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Completes the PDF fields of the NF-e
        /// </summary>
        /// <param name="page">Pdf Page</param>
        /// <param name="pageCount">Total pages qty</param>
        /// <param name="xml">XML</param>
        /// <param name="xmlNamespace">XML base namespace</param>
        /// <param name="version">Document version</param>
        /// <param name="infoProtXml">Protocol information</param>
        /// <param name="pdfDocument">(Ref) PDF Document</param>
        private void FillFieldsNFePage(int page, int pageCount, XElement xml, XNamespace xmlNamespace, string version, XElement infoProtXml, ref Document pdfDocument)
        {
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(new NameTable());
            // XPath 1.0 cannot match a default namespace without a prefix, so every path in this
            // method goes through the "ns" prefix bound here.
            xmlNamespaceManager.AddNamespace("ns", xmlNamespace.ToString());

            // Every "NFe" in the Id attribute is removed to get the bare key, for example
            // "NFe3519…" gives "3519…". A missing Id attribute throws.
            string accessKey = xml.Attribute("Id").Value.Replace("NFe", string.Empty);
            SetFieldOnPdfDocument(pdfDocument, "ChaveAcesso", accessKey);
            // The page number is 1-based over the total, so page index 1 of 3 gives "2/3".
            SetFieldOnPdfDocument(pdfDocument, "FolhaNF", string.Format(CultureInfo.CurrentCulture, "{0}/{1}", (page + 1), pageCount));

            // Gets the required NF-e to fill the fields
            foreach (var view in GetPDFFieldCollection(xmlNamespace, version))
            {
                // Only the DadosNFe field is read from the protocol element. Every other field is
                // read from infNFe.
                string fieldValue = string.Equals(view.Name, "DadosNFe", StringComparison.CurrentCultureIgnoreCase) ? view.GetValue(infoProtXml, xmlNamespaceManager) : view.GetValue(xml, xmlNamespaceManager);

                // A null value writes nothing, and the template field keeps its blank content.
                if (fieldValue != null)
                    SetFieldOnPdfDocument(pdfDocument, view.Name, fieldValue);
            }

            // The installment block runs only when at least one dup exists under cobr.
            if (xml.XPathSelectElement("ns:cobr/ns:dup", xmlNamespaceManager) != null)
            {
                // Installment fields are numbered from 1, unlike item rows, which start at 0.
                int qtdDuplicatas = 1;

                foreach (var fatura in xml.XPathSelectElement("ns:cobr", xmlNamespaceManager).Elements(xmlNamespace + "dup"))
                {
                    // The due date is parsed with the current culture and rendered as dd/MM/yyyy.
                    // An unparsable date leaves DtVencimento empty while the number and value
                    // still go into the same slot.
                    if (fatura.Element(xmlNamespace + "dVenc") != null && DateTime.TryParse(fatura.Element(xmlNamespace + "dVenc").Value, out var dueDate))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "DtVencimento.{0}", qtdDuplicatas), dueDate.ToString("dd/MM/yyyy"));

                    // The number is written as-is. A missing nDup passes null through GetValue.
                    SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "NumDuplicata.{0}", qtdDuplicatas), GetValue(fatura.Element(xmlNamespace + "nDup")));

                    // XML amounts use a dot decimal, so parsing uses the invariant culture. The
                    // output format then uses the current culture, so 1234.5 renders as "1234,50"
                    // under a comma-decimal culture.
                    if (fatura.Element(xmlNamespace + "vDup") != null && decimal.TryParse(fatura.Element(xmlNamespace + "vDup").Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out var parsedValue))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "ValorDuplicata.{0}", qtdDuplicatas), string.Format("{0:0.00}", parsedValue));

                    // The counter advances for every dup, whatever was written, so slot N always
                    // matches the Nth installment.
                    qtdDuplicatas++;
                }
            }

            int i = 0;

            // Item do produto para preenchimento dos campos do PDF
            foreach (var prod in xml.Elements(xmlNamespace + "det").Skip(page * ItemsPerPage).Take(ItemsPerPage))
            {

                // Product columns need a prod element. The ICMS and IPI blocks below run
                // independently of it.
                if (prod.XPathSelectElement("ns:prod", xmlNamespaceManager) != null)
                {
                    SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "CodProd.{0}", i), GetValue(prod.XPathSelectElement("ns:prod/ns:cProd", xmlNamespaceManager)));
                    SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "DescProd.{0}", i), GetValue(prod.XPathSelectElement("ns:prod/ns:xProd", xmlNamespaceManager)));
                    SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "NCMProd.{0}", i), GetValue(prod.XPathSelectElement("ns:prod/ns:NCM", xmlNamespaceManager)));
                    SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "CFOPProd.{0}", i), GetValue(prod.XPathSelectElement("ns:prod/ns:CFOP", xmlNamespaceManager)));
                    SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "UniProd.{0}", i), GetValue(prod.XPathSelectElement("ns:prod/ns:uCom", xmlNamespaceManager)));
                    var productQuantity = prod.XPathSelectElement("ns:prod/ns:qCom", xmlNamespaceManager);

                    // For versions 3.10 and 4.00 the quantity keeps up to four decimals with
                    // trailing zeros dropped, so 2.5000 renders as "2.5" with the current
                    // culture's separator. Other versions always show two decimals.
                    if ((version == "3.10") || (version == "4.00"))
                    {
                        if (productQuantity != null && decimal.TryParse(productQuantity.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out decimal quantity))
                            SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "QtdProd.{0}", i), quantity.ToString("0.####"));
                    }
                    else if (productQuantity != null && decimal.TryParse(productQuantity.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out decimal decQuantity))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "QtdProd.{0}", i), string.Format("{0:0.00}", decQuantity));

                    // Unit price and line total are read separately and each is written only if it
                    // parses.
                    var value = prod.XPathSelectElement("ns:prod/ns:vUnCom", xmlNamespaceManager);
                    var totalLine = prod.XPathSelectElement("ns:prod/ns:vProd", xmlNamespaceManager);

                    if (value != null && decimal.TryParse(value.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out decimal decimalValue))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "VlrUnitProd.{0}", i), string.Format("{0:0.00}", decimalValue));

                    // The out variable from the unit price is reused, which is harmless because it
                    // is overwritten only on a successful parse.
                    if (totalLine != null && decimal.TryParse(totalLine.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out decimalValue))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "VlrTotalProd.{0}", i), string.Format("{0:0.00}", decimalValue));
                }

                // The ICMS group is handled only when it has at least one child element.
                var icms = prod.XPathSelectElement("ns:imposto/ns:ICMS", xmlNamespaceManager);
                if (icms != null && icms.Elements().Any())
                {
                    // The first child is the regime-specific group, and its element name decides
                    // which tags are read below.
                    var taxType = icms.Elements().First();
                    // The CST column joins origin and CST, for example "0" + "00" gives "000". A
                    // missing part adds nothing because a null string concatenates as empty.
                    string cst = GetValue(taxType.Element(xmlNamespace + "orig")) + GetValue(taxType.Element(xmlNamespace + "CST"));
                    SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "CSTProd.{0}", i), cst);

                    string stringRate = string.Empty;
                    XElement valueBasic;
                    XElement valueIcms;
                    // ICMS60 items show the retained substitution base and value with a fixed
                    // "0,00" rate instead of reading a rate tag.
                    if (taxType.Name.LocalName.ToUpperInvariant() == "ICMS60")
                    {
                        // Version 1.10 uses vBCST/vICMSST, and every other version uses the
                        // vBCSTRet/vICMSSTRet tag names.
                        string basicXmlTag = string.Equals(version, "1.10", StringComparison.CurrentCultureIgnoreCase) ? "vBCST" : "vBCSTRet";
                        string icmsXmlTag = string.Equals(version, "1.10", StringComparison.CurrentCultureIgnoreCase) ? "vICMSST" : "vICMSSTRet";

                        valueBasic = taxType.Element(xmlNamespace + basicXmlTag);
                        valueIcms = taxType.Element(xmlNamespace + icmsXmlTag);
                        stringRate = "0,00";
                    }
                    else
                    {
                        // Other ICMS groups take base, value and rate from vBC, vICMS and pICMS.
                        valueBasic = taxType.Element(xmlNamespace + "vBC");
                        valueIcms = taxType.Element(xmlNamespace + "vICMS");
                        var stringValue = taxType.Element(xmlNamespace + "pICMS");

                        // If pICMS is missing or unparsable, stringRate stays empty and the rate
                        // column is skipped below.
                        if (stringValue != null && decimal.TryParse(stringValue.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out var rateValue))
                            stringRate = string.Format("{0:0.00}", rateValue);
                    }

                    // Base and value are each written only when present and parseable, formatted
                    // to two decimals.
                    if (valueBasic != null && decimal.TryParse(valueBasic.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out var parsedValue))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "BCICMSProd.{0}", i), string.Format("{0:0.00}", parsedValue));

                    if (valueIcms != null && decimal.TryParse(valueIcms.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out parsedValue))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "VlrICMSProd.{0}", i), string.Format("{0:0.00}", parsedValue));

                    if (!string.IsNullOrEmpty(stringRate))
                        SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "AliqICMSProd.{0}", i), stringRate);
                }

                // Only the taxed IPITrib branch is shown. Other IPI children are ignored.
                var ipi = prod.XPathSelectElement("ns:imposto/ns:IPI", xmlNamespaceManager);
                if (ipi != null && ipi.Elements().Any())
                {
                    var ipiTrib = ipi.Element(xmlNamespace + "IPITrib");
                    if (ipiTrib != null && ipiTrib.Elements().Any())
                    {
                        // IPI value and rate are written as raw XML text, not reformatted to two
                        // decimals like the ICMS amounts.
                        string ipiValue = GetValue(ipiTrib.Element(xmlNamespace + "vIPI"));
                        string ipiRate = GetValue(ipiTrib.Element(xmlNamespace + "pIPI"));

                        if (!string.IsNullOrEmpty(ipiValue))
                            SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "VlrIPIProd.{0}", i), ipiValue);

                        if (!string.IsNullOrEmpty(ipiRate))
                            SetFieldOnPdfDocument(pdfDocument, string.Format(CultureInfo.InvariantCulture, "AliqIPIProd.{0}", i), ipiRate);
                    }
                }
                // The row index advances for every det, including those without prod, so item N on
                // the page always lands in row N-1.
                i++;
            } // Fim foreach

            // The barcode encodes the same access key written to ChaveAcesso, using Code 128.
            using (var barcode = new BarcodeGenerator(EncodeTypes.Code128, accessKey))
            {
                barcode.Parameters.Barcode.BarHeight.Pixels = 80;
                // The key text under the bars is suppressed because the key already appears in its
                // own field.
                barcode.Parameters.Barcode.CodeTextParameters.Location = CodeLocation.None;
                var barcodeImage = barcode.GenerateBarCodeImage();
                using (var ms = new MemoryStream())
                {
                    // The image is encoded as JPEG into memory so PdfFileMend can read it as a
                    // stream.
                    barcodeImage.Save(ms, ImageFormat.Jpeg);
                    var pdfFileMend = new PdfFileMend();
                    pdfFileMend.BindPdf(pdfDocument);
                    // Stamps the barcode on page 1 of this filled copy. The four numbers are the
                    // lower-left and upper-right corners of the image rectangle in PDF units.
                    pdfFileMend.AddImage(ms, 1, 370, 707, 585, 807);
                }
            }
        }

        /// <summary>
        /// Completes the PDF fields of the NF-e event
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="xmlNamespace">XML base namespace</param>
        /// <param name="version">Document version</param>
        /// <param name="infoResXml">Authorities information</param>
        /// <param name="pdfDocument">(Ref) PDF Document</param>
        private void FillFieldsCNFeDocument(XElement xml, XNamespace xmlNamespace, string version, XElement infoResXml, ref Document pdfDocument)
        {
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(new NameTable());
            // Same "ns" prefix binding as the NF-e path, needed for the namespaced XPath queries.
            xmlNamespaceManager.AddNamespace("ns", xmlNamespace.ToString());

            // Standard XML Signature namespace, where the signer's embedded certificate lives.
            var signatureNamespaces = XNamespace.Get("http://www.w3.org/2000/09/xmldsig#");

            // The first embedded certificate is base64-decoded. Missing or malformed content
            // throws before any field is filled.
            X509Certificate certificate = new X509Certificate(Convert.FromBase64String(xml.Descendants(signatureNamespaces + "X509Certificate").First().Value));

            string cert = certificate.Subject.ToString();
            int indexCerti = cert.IndexOf(":", StringComparison.Ordinal);
            // A subject without a colon leaves EmitenteNome unfilled.
            if (indexCerti != -1)
            {
                // Keeps the text before the first colon of the subject and then removes every
                // "CN=". For example, "CN=EXAMPLE:123, O=X" becomes "EXAMPLE".
                cert = cert.Substring(0, indexCerti);
                cert = cert.Replace("CN=", string.Empty);
                SetFieldOnPdfDocument(pdfDocument, "EmitenteNome", cert);
            }

            // Gets the required event data to fill the fields
            foreach (var cTe in GetCPDFFieldCollection(xmlNamespace, version))
            {
                // Entries tagged retEvento are read from the response element. All others are read
                // from the full XML.
                string fieldValue = string.Equals(cTe.TagType, "retEvento", StringComparison.CurrentCultureIgnoreCase) ? cTe.GetValue(infoResXml, xmlNamespaceManager) : cTe.GetValue(xml, xmlNamespaceManager);

                if (fieldValue != null)
                {
                    if (string.Equals(cTe.Name, "Ambiente", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Code "1" becomes "1 - Produção", and any other value is shown as "2 -
                        // Homologação".
                        fieldValue = string.Equals(fieldValue, "1", StringComparison.CurrentCultureIgnoreCase) ? "1 - Produção" : "2 - Homologação";
                    }

                    SetFieldOnPdfDocument(pdfDocument, cTe.Name, fieldValue);

                    // Besides the full key, its parts are written to their own fields.
                    if (string.Equals(cTe.Name, "ChaveAcesso", StringComparison.CurrentCultureIgnoreCase))
                    {
                        var separatedKey = SeparateAccessKey(fieldValue);
                        foreach (var key in separatedKey)
                        {
                            SetFieldOnPdfDocument(pdfDocument, key.Key, key.Value);
                        }
                        separatedKey.Clear();
                    }

                }
            }
        }

        /// <summary>
        /// Function to return the PDF fields of the fiscal document.
        /// N.B.: This method defines the tags searched in the XML
        /// </summary>
        /// <param name="xmlNamespace">XML base namespace</param>
        /// <param name="version">Document version</param>
        /// <returns>NFeViewCollection</returns>
        private NFeViewCollection GetPDFFieldCollection(XNamespace xmlNamespace, string version)
        {
            // Each entry pairs a form field name with the path its value comes from. The loop in
            // FillFieldsNFePage applies the entries in this order.
            NFeViewCollection nFeViewModels = new NFeViewCollection();

            nFeViewModels.Add("RazaoSocial",                    "//ns:emit/ns:xNome");
            nFeViewModels.AddAddress("EnderecoEmitente",        "//ns:emit/ns:enderEmit", xmlNamespace);
            nFeViewModels.AddLong("IEEmitente",                 "//ns:emit/ns:IE");
            nFeViewModels.AddLong("IESubs",                     "//ns:emit/ns:IEST");
            nFeViewModels.AddCNPJ("CNPJEmitent",                "//ns:emit/ns:CNPJ");
            nFeViewModels.AddLong("IM",                         "//ns:emit/ns:IM");

            nFeViewModels.Add("NFNumero",                       "//ns:ide/ns:nNF");
            nFeViewModels.Add("NFSerie",                        "//ns:ide/ns:serie");
            nFeViewModels.Add("EntradaSaida",                   "//ns:ide/ns:tpNF");
            nFeViewModels.Add("NaturezaOperacao",               "//ns:ide/ns:natOp");

            // Versions 4.00 and 3.10 carry date-time elements, so exit date and hour both come
            // from dhSaiEnt. Older versions use separate date elements and a raw hour string.
            if ((version == "4.00") || (version == "3.10"))
            {
                nFeViewModels.AddDate("DtEmissao",              "//ns:ide/ns:dhEmi");
                nFeViewModels.AddDate("DtSaida",                "//ns:ide/ns:dhSaiEnt");
                nFeViewModels.AddHour("HoraSaida",              "//ns:ide/ns:dhSaiEnt");
            }
            else
            {
                nFeViewModels.AddDate("DtEmissao",              "//ns:ide/ns:dEmi");
                nFeViewModels.AddDate("DtSaida",                "//ns:ide/ns:dSaiEnt");
                nFeViewModels.Add("HoraSaida",                  "//ns:ide/ns:hSaiEnt");
            }

            nFeViewModels.Add("NomeDest",                       "//ns:dest/ns:xNome");
            // CNPJDest has two entries, fed from CNPJ and then CPF. The same applies to CNPJTransp
            // below, with the CPF entry applied after the CNPJ one.
            nFeViewModels.AddCNPJ("CNPJDest",                   "//ns:dest/ns:CNPJ");
            nFeViewModels.AddCPF("CNPJDest",                    "//ns:dest/ns:CPF");
            nFeViewModels.AddLong("IEDest",                     "//ns:dest/ns:IE");
            nFeViewModels.AddLong("InscSuframaDest",            "//ns:dest/ns:ISUF");
            nFeViewModels.Add("EnderecoDest",                   "//ns:dest/ns:enderDest/ns:xLgr");
            nFeViewModels.Add("NumeroDest",                     "//ns:dest/ns:enderDest/ns:nro");
            nFeViewModels.Add("BairroDest",                     "//ns:dest/ns:enderDest/ns:xBairro");
            nFeViewModels.AddCEP("CEPDest",                     "//ns:dest/ns:enderDest/ns:CEP");
            nFeViewModels.Add("MunicipioDest",                  "//ns:dest/ns:enderDest/ns:xMun");
            nFeViewModels.Add("FoneDest",                       "//ns:dest/ns:enderDest/ns:fone");
            nFeViewModels.Add("UFDest",                         "//ns:dest/ns:enderDest/ns:UF");

            nFeViewModels.AddDecimal("BaseICMS",                "//ns:total/ns:ICMSTot/ns:vBC");
            nFeViewModels.AddDecimal("ValorICMS",               "//ns:total/ns:ICMSTot/ns:vICMS");
            nFeViewModels.AddDecimal("BaseICMSST",              "//ns:total/ns:ICMSTot/ns:vBCST");
            nFeViewModels.AddDecimal("ValorICMSST",             "//ns:total/ns:ICMSTot/ns:vST");
            nFeViewModels.AddDecimal("ValorProdutos",           "//ns:total/ns:ICMSTot/ns:vProd");
            nFeViewModels.AddDecimal("ValorFrete",              "//ns:total/ns:ICMSTot/ns:vFrete");
            nFeViewModels.AddDecimal("ValorSeguro",             "//ns:total/ns:ICMSTot/ns:vSeg");
            nFeViewModels.AddDecimal("ValorDesconto",           "//ns:total/ns:ICMSTot/ns:vDesc");
            nFeViewModels.AddDecimal("ValorOutras",             "//ns:total/ns:ICMSTot/ns:vOutro");
            nFeViewModels.AddDecimal("ValorTotalIPI",           "//ns:total/ns:ICMSTot/ns:vIPI");
            nFeViewModels.AddDecimal("ValorTotalNota",          "//ns:total/ns:ICMSTot/ns:vNF");

            nFeViewModels.AddDecimal("ValorServicos",           "//ns:total/ns:ISSQNtot/ns:vServ");
            nFeViewModels.AddDecimal("BaseISSQN",               "//ns:total/ns:ISSQNtot/ns:vBC");
            nFeViewModels.AddDecimal("ValorISSQN",              "//ns:total/ns:ISSQNtot/ns:vISS");

            nFeViewModels.Add("NomeTransp",                     "//ns:transp/ns:transporta/ns:xNome");
            nFeViewModels.AddCNPJ("CNPJTransp",                 "//ns:transp/ns:transporta/ns:CNPJ");
            nFeViewModels.AddCPF("CNPJTransp",                  "//ns:transp/ns:transporta/ns:CPF");
            nFeViewModels.Add("EnderecoTransp",                 "//ns:transp/ns:transporta/ns:xEnder");
            nFeViewModels.Add("MunicipioTransp",                "//ns:transp/ns:transporta/ns:xMun");
            nFeViewModels.Add("UFTransp",                       "//ns:transp/ns:transporta/ns:UF");
            nFeViewModels.AddLong("IETransp",                   "//ns:transp/ns:transporta/ns:IE");
            nFeViewModels.Add("FreteConta",                     "//ns:transp/ns:modFrete");

            nFeViewModels.Add("PlacaVeiculo",                   "//ns:transp/ns:veicTransp/ns:placa");
            nFeViewModels.Add("UFVeiculo",                      "//ns:transp/ns:veicTransp/ns:UF");

            nFeViewModels.Add("QuantidadeTransp",               "//ns:transp/ns:vol/ns:qVol");
            nFeViewModels.Add("Especie",                        "//ns:transp/ns:vol/ns:esp");
            nFeViewModels.Add("Marca",                          "//ns:transp/ns:vol/ns:marca");
            nFeViewModels.Add("PesoBruto",                      "//ns:transp/ns:vol/ns:pesoB");
            nFeViewModels.Add("PesoLiquido",                    "//ns:transp/ns:vol/ns:pesoL");

            // The additional-information and protocol entries also receive the namespace, unlike
            // the plain entries.
            nFeViewModels.AddInfo("Informacoes",                "//ns:infAdic", xmlNamespace);

            nFeViewModels.AddnProt("DadosNFe",                  "//ns:infProt", xmlNamespace);

            nFeViewModels.Add("CodigoANTT",                     string.Empty);
            nFeViewModels.Add("NumeroTransp",                   string.Empty);

            return nFeViewModels;
        }

        /// <summary>
        /// Function to return the PDF fields of the fiscal document.
        /// </summary>
        /// <param name="xmlNamespace">XML base namespace</param>
        /// <param name="version">Document version</param>
        /// <returns>CNFeViewCollection</returns>
        private CNFeViewCollection GetCPDFFieldCollection(XNamespace xmlNamespace, string version)
        {
            // Each entry is a tag type, a form field name and a path. The tag type decides which
            // element the path is read against.
            CNFeViewCollection cTeViewCollection = new CNFeViewCollection
            {
                { "envEvento",    "ChaveAcesso",       "//ns:infEvento/ns:chNFe" },
                { "envEvento",    "NrProtocol",        "//ns:infEvento/ns:nProt" }
            };

            // Entries tagged envEvento read from the full XML, and retEvento ones read from the
            // response element.
            cTeViewCollection.AddCNPJ("envEvento", "EmitenteCnpj",              "//ns:infEvento/ns:CNPJ");
            cTeViewCollection.AddDateHour("envEvento", "DataHora",              "//ns:infEvento/ns:dhEvento");
            cTeViewCollection.Add("envEvento", "Ambiente",                      "//ns:infEvento/ns:tpAmb");
            cTeViewCollection.Add("retEvento", "CodStatusResposta",             "//ns:infEvento/ns:cStat");
            cTeViewCollection.Add("retEvento", "CodTpEvento",                   "//ns:infEvento/ns:tpEvento");
            cTeViewCollection.Add("retEvento", "DescStatusResposta",            "//ns:infEvento/ns:xMotivo");
            cTeViewCollection.Add("retEvento", "DescTpEvento",                  "//ns:infEvento/ns:xEvento");
            cTeViewCollection.AddCNPJ("retEvento", "DestinatarioCnpj",          "//ns:infEvento/ns:CNPJDest");
            cTeViewCollection.Add("retEvento", "DestinatarioEmail",             "//ns:infEvento/ns:emailDest");
            return cTeViewCollection;
        }

        /// <summary>
        /// Separates the access key by checking the rules defined in the methodology
        /// </summary>
        /// <param name="chNfe">NFe Key</param>
        /// <returns>Dictionary access key divided</returns>
        private Dictionary<string, string> SeparateAccessKey(string chNfe)
        {
            Dictionary<string, string> naCh = new Dictionary<string, string>();
            // Fixed offsets into the access key: characters 2–5 hold year and month, 22–24 the
            // series, 25–33 the number and 34 the emission type. A key shorter than 35 characters
            // throws.
            string strMesAno = chNfe.Substring(2, 4);
            var serie = chNfe.Substring(22, 3);
            var nrNota = chNfe.Substring(25, 9);
            string tipoEmissao = chNfe.Substring(34, 1);
            string ano = strMesAno.Substring(0, 2);

            // Reorders YYMM into MM/YY, so "2403" becomes "03/24".
            strMesAno = strMesAno.Substring(2, 2) + "/" + ano;

            //Dictionary database key access names
            naCh.Add("NotaFiscalMesAno", strMesAno);
            naCh.Add("NotaFiscalSerie", serie);
            naCh.Add("NotaFiscalNr", nrNota);

            // Maps the emission type digit to its label. Any other character gets the fallback
            // text, so the TipoEmissao field is always set.
            switch (tipoEmissao)
            {
                case "1":
                    naCh.Add("TipoEmissao", "1 - Emissão normal");
                    break;
                case "2":
                    naCh.Add("TipoEmissao", "2 - Contingência FS-IA");
                    break;
                case "3":
                    naCh.Add("TipoEmissao", "3 - Contingência SCAN");
                    break;
                case "4":
                    naCh.Add("TipoEmissao", "4 - Contingência DPEC");
                    break;
                case "5":
                    naCh.Add("TipoEmissao", "5 - Contingência FS-DA");
                    break;
                case "6":
                    naCh.Add("TipoEmissao", "6 - Contingência SVC-AN");
                    break;
                case "7":
                    naCh.Add("TipoEmissao", "7 - Contingência SVC-RS");
                    break;
                default:
                    naCh.Add("TipoEmissao", "Tipo de emissão não encontrado");
                    break;
            }
            return naCh;
        }

        /// <summary>
        /// Returns the value of the element. Null if not exists
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>Element value or null</returns>
        private string GetValue(XElement element) => element?.Value;

        /// <summary>
        /// Ensures that all fields are readonly
        /// </summary>
        /// <param name="pdfDocument">Pdf document</param>
        private void DisablePdfFields(Document pdfDocument)
        {
            // Fields already read-only are left alone. The rest are switched to read-only so the
            // output cannot be edited in a viewer.
            var editableFields = pdfDocument.Form.Fields.Where(i => !i.ReadOnly);
            foreach (var field in editableFields)
            {
                field.ReadOnly = true;
            }
        }
    }
}
