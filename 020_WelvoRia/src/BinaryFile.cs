namespace WelvoRia
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    public class BinaryFile
    {

        public static void RewriteXML(string directoyFile)
        {
            try
            {
                XmlDocument xDocument = new XmlDocument();
                xDocument.Load(directoyFile);
                RewriteXML(xDocument, directoyFile);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        public static void RewriteXML(XmlDocument xDocument, string directoyFile)
        {
            try
            {
                if (xDocument != null)
                {
                    string xpath = "/cvgwebscan/document";
                    XmlNode node = xDocument.SelectSingleNode(xpath);
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.Encoding = Encoding.UTF8;
                    using (XmlWriter writer = XmlWriter.Create(directoyFile, settings))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("cvgwebscan");
                        writer.WriteStartElement(node.Name);
                        for (int i = 0; i < node.Attributes.Count; i++)
                        {
                            writer.WriteAttributeString(node.Attributes[i].Name, node.Attributes[i].Value);
                        };
                        foreach (XmlNode node_ in node.ChildNodes)
                        {
                            switch (node_.Name)
                            {
                                case "fields":
                                    RewriteFields(writer, node_);
                                    break;
                                case "attachments":
                                    RewriteAttach(writer, node_, directoyFile);
                                    break;

                                default:
                                    RewriteCreationAndClosure(writer, node_);
                                    break;
                            }
                        }
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private static void RewriteCreationAndClosure(XmlWriter creationWrite, XmlNode creationNode)
        {
            try
            {
                creationWrite.WriteStartElement(creationNode.Name);
                if (creationNode.Attributes.Count > 0)
                {
                    for (int i = 0; i < creationNode.Attributes.Count; i++)
                    {
                        creationWrite.WriteAttributeString(creationNode.Attributes[i].Name, creationNode.Attributes[i].Value);
                    }
                }
                if (creationNode.HasChildNodes)
                {
                    for (int i = 0; i < creationNode.ChildNodes.Count; i++)
                    {
                        creationWrite.WriteStartElement(creationNode.ChildNodes[i].Name);
                        if (creationNode.ChildNodes[i].HasChildNodes)
                        {
                            for (int k = 0; k < creationNode.ChildNodes[i].ChildNodes.Count; k++)
                            {
                                if (creationNode.ChildNodes[i].ChildNodes[k].Attributes.Count > 0)
                                {
                                    creationWrite.WriteStartElement(creationNode.ChildNodes[i].ChildNodes[k].Name);
                                    for (int j = 0; j < creationNode.ChildNodes[i].ChildNodes[k].Attributes.Count; j++)
                                    {
                                        creationWrite.WriteAttributeString(creationNode.ChildNodes[i].ChildNodes[k].Attributes[j].Name, creationNode.ChildNodes[i].ChildNodes[k].Attributes[j].Value);
                                    }
                                    creationWrite.WriteString(creationNode.ChildNodes[i].ChildNodes[k].InnerText);
                                    creationWrite.WriteEndElement();
                                }
                                else
                                {
                                    creationWrite.WriteElementString(creationNode.ChildNodes[i].ChildNodes[k].Name, creationNode.ChildNodes[i].ChildNodes[k].InnerText);
                                }
                            }
                        }
                        creationWrite.WriteEndElement();
                    }
                }
                creationWrite.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private static void RewriteFields(XmlWriter fieldsWrite, XmlNode fieldsNode)
        {
            try
            {
                fieldsWrite.WriteStartElement(fieldsNode.Name);
                if (fieldsNode.HasChildNodes)
                {
                    for (int i = 0; i < fieldsNode.ChildNodes.Count; i++)
                    {
                        fieldsWrite.WriteStartElement(fieldsNode.ChildNodes[i].Name);
                        if (fieldsNode.ChildNodes[i].Attributes.Count > 0)
                        {
                            for (int k = 0; k < fieldsNode.ChildNodes[i].Attributes.Count; k++)
                            {
                                fieldsWrite.WriteAttributeString(fieldsNode.ChildNodes[i].Attributes[k].Name, fieldsNode.ChildNodes[i].Attributes[k].Value);
                            }
                        }
                        fieldsWrite.WriteEndElement();
                    }
                }
                fieldsWrite.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private static void RewriteAttach(XmlWriter attachWrite, XmlNode attachNode, string directoyFile)
        {
            try
            {
                attachWrite.WriteStartElement(attachNode.Name);
                string metadataFilename = string.Empty;
                string attachExtension = string.Empty;
                int readerLength = ConfigurationManager.AppSettings["BinaryToBase64"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["BinaryToBase64"]): 1000000;
                if (attachNode.Attributes.Count > 0)
                {
                    for (int i = 0; i < attachNode.Attributes.Count; i++)
                    {
                        attachWrite.WriteAttributeString(attachNode.Attributes[i].Name, attachNode.Attributes[i].Value);
                    }
                }
                if (attachNode.HasChildNodes)
                {
                    for (int i = 0; i < attachNode.ChildNodes.Count; i++)
                    {
                        attachWrite.WriteStartElement(attachNode.ChildNodes[i].Name);
                        for (int j = 0; j < attachNode.ChildNodes[i].Attributes.Count; j++)
                        {
                            attachWrite.WriteAttributeString(attachNode.ChildNodes[i].Attributes[j].Name, attachNode.ChildNodes[i].Attributes[j].Value);
                            if (attachNode.ChildNodes[i].Attributes[j].Name == "path")
                            {
                                metadataFilename = attachNode.ChildNodes[i].Attributes[j].Value;
                            }
                        }

                        metadataFilename = Path.Combine(Path.GetDirectoryName(directoyFile), metadataFilename);
                        attachExtension = Path.GetExtension(metadataFilename);
                        attachWrite.WriteStartElement("file");
                        attachWrite.WriteAttributeString("extension", attachExtension);
                       
                        using (BinaryReader attachReader = new BinaryReader(File.Open(metadataFilename, FileMode.Open)))
                        {
                            long length = attachReader.BaseStream.Length;
                            byte[] bytes;
                            int readerByte = (int)Math.Min(readerLength, length);

                            long index = 0;
                            attachReader.BaseStream.Seek(index, SeekOrigin.Begin);

                            long archiveLength = attachReader.BaseStream.Length;
                            long currentByte = 0;
                            while (currentByte < archiveLength)
                            {
                                index = currentByte + readerByte;
                                if (index > archiveLength)
                                    index = archiveLength;

                                bytes = attachReader.ReadBytes((int)(index - currentByte));
                                attachWrite.WriteString(Convert.ToBase64String(bytes));
                                attachWrite.WriteString("|");
                                attachWrite.Flush();
                                currentByte += bytes.Length;
                            }
                        }
                        attachWrite.WriteEndElement();
                        if (attachNode.ChildNodes[i].HasChildNodes)
                        {
                            for (int j = 0; j < attachNode.ChildNodes[i].ChildNodes.Count; j++)
                            {
                                attachWrite.WriteStartElement(attachNode.ChildNodes[i].ChildNodes[j].Name);
                                for (int k = 0; k < attachNode.ChildNodes[i].ChildNodes[j].Attributes.Count; k++)
                                {
                                    attachWrite.WriteAttributeString(attachNode.ChildNodes[i].ChildNodes[j].Attributes[k].Name, attachNode.ChildNodes[i].ChildNodes[j].Attributes[k].Value);
                                }

                                if (attachNode.ChildNodes[i].ChildNodes[j].HasChildNodes)
                                {
                                    for (int l = 0; l < attachNode.ChildNodes[i].ChildNodes[j].ChildNodes.Count; l++)
                                    {
                                        attachWrite.WriteStartElement(attachNode.ChildNodes[i].ChildNodes[j].ChildNodes[l].Name);

                                        for (int m = 0; m < attachNode.ChildNodes[i].ChildNodes[j].ChildNodes[l].Attributes.Count; m++)
                                        {
                                            attachWrite.WriteAttributeString(attachNode.ChildNodes[i].ChildNodes[j].ChildNodes[l].Attributes[m].Name, attachNode.ChildNodes[i].ChildNodes[j].ChildNodes[l].Attributes[m].Value);
                                        }
                                        attachWrite.WriteCData(attachNode.ChildNodes[i].ChildNodes[j].ChildNodes[l].InnerText);
                                        attachWrite.WriteEndElement();
                                    }
                                }
                                attachWrite.WriteEndElement();
                            }
                        }
                        attachWrite.WriteEndElement();

                    }
                }
                attachWrite.WriteEndElement();
            }
            catch(Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }
 
        public static void BinaryToFile(string sourceFile, string destinFile)
        {
            try
            {
                string metadataFilepath = destinFile;
                string metadataFilename;
                string attachTag = "attach";
                string pathTag = "path";
                int extraTag = 0;
                int readerLength = ConfigurationManager.AppSettings["Base64ToBinary"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["Base64ToBinary"]) : 1000000;
                byte symbolBegin = Convert.ToByte('<');
                byte symbolClosure = Convert.ToByte('>');
                byte symbolSpace = Convert.ToByte(' ');
                byte symbolEqual = Convert.ToByte('=');
                byte symbolLine = Convert.ToByte('|');
                byte symbolSpMarksQuotation = Convert.ToByte('"');
                byte symbolSpMarksTilde = Convert.ToByte('\'');

                BinaryWriter attachWriter = null;
                using (BinaryReader binReader = new BinaryReader(File.Open(sourceFile, FileMode.Open)))
                {
                    long length = binReader.BaseStream.Length;
                    byte[] binReaderByte;
                    byte caracter;

                    //Tags
                    StringBuilder auxTag = new StringBuilder();
                    bool isTag = false;

                    //Tag path
                    StringBuilder auxPath = new StringBuilder();
                    bool isPath = false;

                    //Caminho dos arquivos que serão escritos
                    StringBuilder auxFilePath = new StringBuilder();
                    bool isFilePath = false;

                    //String da leitura do arquivo codificado em texto
                    StringBuilder encodedText = new StringBuilder();
                    bool isEncodedText = false;
                    bool isRunning = false;

                    binReader.BaseStream.Seek(0, SeekOrigin.Begin);

                    long byteReading = 0;
                    while (byteReading < length)
                    {
                        binReaderByte = binReader.ReadBytes(readerLength);
                        for (long i = 0; i < binReaderByte.Length; i++)
                        {
                            caracter = binReaderByte[i];
                            if (!isRunning)
                            {
                                if (!isTag && caracter.Equals(symbolBegin)) // Auxiliar Tag
                                {
                                    isTag = true;
                                    auxTag.Clear();
                                    isPath = false;
                                    auxPath.Clear();
                                    isFilePath = false;
                                    auxFilePath.Clear();
                                }
                                if (isTag) //Preenche Tag
                                {
                                    if (isTag && caracter.Equals(symbolSpace)) //verifica se tem space e finaliza Tag
                                    {
                                        isTag = false;
                                    }
                                    if (isTag && auxTag.Length > attachTag.Length)
                                    {
                                        isTag = false;
                                        auxTag.Clear();
                                        isPath = false;
                                        auxPath.Clear();
                                        isFilePath = false;
                                        auxFilePath.Clear();
                                    }

                                    if (isTag && !caracter.Equals(symbolBegin))
                                    {
                                        auxTag.Append(Convert.ToChar(caracter));
                                    }
                                }
                                if (!isTag && attachTag.Equals(auxTag.ToString()))
                                {

                                    if (!isPath && caracter.Equals(symbolSpace))
                                    {
                                        isPath = true;
                                        auxPath.Clear();
                                        isFilePath = false;
                                        auxFilePath.Clear();
                                    }
                                    if (isPath)
                                    {
                                        if (isPath && caracter.Equals(symbolEqual))
                                        {
                                            isPath = false;
                                        }
                                        if (isPath && auxPath.Length > pathTag.Length)
                                        {
                                            isPath = false;
                                            auxPath.Clear();
                                            isFilePath = false;
                                            auxFilePath.Clear();
                                        }
                                        if (isPath && !caracter.Equals(symbolSpace))
                                        {
                                            auxPath.Append(Convert.ToChar(caracter));
                                        }
                                    }
                                    if (!isPath && pathTag.Equals(auxPath.ToString()))
                                    {
                                        if (!isFilePath)
                                        {
                                            if (caracter.Equals(symbolSpMarksQuotation))
                                            {
                                                isFilePath = true;
                                                auxFilePath.Clear();
                                            }
                                            if (caracter.Equals(symbolSpMarksTilde))
                                            {
                                                isFilePath = true;
                                                auxFilePath.Clear();
                                            }
                                        }
                                        else
                                        {
                                            if (caracter.Equals(symbolSpMarksQuotation))
                                                isFilePath = false;
                                            if (caracter.Equals(symbolSpMarksTilde))
                                                isFilePath = false;
                                        }
                                        if (isFilePath && !caracter.Equals(symbolSpMarksQuotation) && !caracter.Equals(symbolSpMarksTilde))
                                        {
                                            auxFilePath.Append(Convert.ToChar(caracter));
                                        }
                                        if (!isFilePath && auxFilePath.Length > 0 && !isRunning)
                                        {
                                            metadataFilename = auxFilePath.ToString();
                                            isRunning = true;
                                            attachWriter = new BinaryWriter(File.Open(Path.Combine(metadataFilepath, metadataFilename), FileMode.Create));
                                        }
                                    }
                                }
                            }
                            if (isRunning)
                            {
                                if (!isEncodedText && caracter.Equals(symbolClosure))
                                {
                                    extraTag += 1;
                                    if (extraTag == 2)
                                    {
                                        isEncodedText = true;
                                        encodedText.Clear();
                                    }
                                }


                                if (isEncodedText)
                                {
                                    if (!caracter.Equals(symbolClosure) && !caracter.Equals(symbolLine) && !caracter.Equals(symbolBegin))
                                    {
                                        encodedText.Append(Convert.ToChar(caracter));
                                    }
                                    if (caracter.Equals(symbolLine))
                                    {
                                        attachWriter.Write(Convert.FromBase64String(encodedText.ToString()));
                                        encodedText.Clear();
                                    }
                                    if (caracter.Equals(symbolBegin))
                                    {
                                        attachWriter.Close();
                                        isTag = false;
                                        auxTag.Clear();
                                        isPath = false;
                                        auxPath.Clear();
                                        isFilePath = false;
                                        auxFilePath.Clear();
                                        isEncodedText = false;
                                        encodedText.Clear();
                                        extraTag = 0;
                                        isRunning = false;
                                    }
                                }
                            }
                        }
                        byteReading += binReaderByte.Length;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        public static Dictionary<string, long> BinaryToFile(BinaryReader binReader, Dictionary<string, long> filePathList)
        {
            try
            {
                string attachTag = "attach";
                string pathTag = "path";
                int extraTag = 0;
                int readerLength = ConfigurationManager.AppSettings["Base64ToBinary"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["Base64ToBinary"]) : 1000000;
                int iFile = 0;
                string metadataFilepath = string.Empty;
                byte symbolBegin = Convert.ToByte('<');
                byte symbolClosure = Convert.ToByte('>');
                byte symbolSpace = Convert.ToByte(' ');
                byte symbolEqual = Convert.ToByte('=');
                byte symbolLine = Convert.ToByte('|');
                byte symbolSpMarksQuotation = Convert.ToByte('"');
                byte symbolSpMarksTilde = Convert.ToByte('\'');

                //Tags
                StringBuilder auxTag = new StringBuilder();
                bool isTag = false;

                //Tag path
                StringBuilder auxPath = new StringBuilder();
                bool isPath = false;

                //Caminho dos arquivos que serão escritos
                StringBuilder auxFilePath = new StringBuilder();
                bool isFilePath = false;

                //String da leitura do arquivo codificado em texto
                StringBuilder encodedText = new StringBuilder();
                bool isEncodedText = false;
                bool isRunning = false;

                binReader.BaseStream.Seek(0, SeekOrigin.Begin);
                BinaryWriter attachWriter = null;
                byte[] binReaderByte;
                byte caracter;
                long length = binReader.BaseStream.Length;

                long byteReading = 0;
                while (byteReading < length)
                {
                    binReaderByte = binReader.ReadBytes(readerLength);
                    for (long i = 0; i < binReaderByte.Length; i++)
                    {
                        caracter = binReaderByte[i];
                        if (!isRunning)
                        {
                            if (!isTag && caracter.Equals(symbolBegin)) // Auxiliar Tag
                            {
                                isTag = true;
                                auxTag.Clear();
                                isPath = false;
                                auxPath.Clear();
                                isFilePath = false;
                                auxFilePath.Clear();
                            }
                            if (isTag) //Preenche Tag
                            {
                                if (isTag && caracter.Equals(symbolSpace)) //verifica se tem space e finaliza Tag
                                {
                                    isTag = false;
                                }
                                if (isTag && auxTag.Length > attachTag.Length)
                                {
                                    isTag = false;
                                    auxTag.Clear();
                                    isPath = false;
                                    auxPath.Clear();
                                    isFilePath = false;
                                    auxFilePath.Clear();
                                }
                                if (isTag && !caracter.Equals(symbolBegin))
                                {
                                    auxTag.Append(Convert.ToChar(caracter));
                                }
                            }
                            if (!isTag && attachTag.Equals(auxTag.ToString()))
                            {

                                if (!isPath && caracter.Equals(symbolSpace))
                                {
                                    isPath = true;
                                    auxPath.Clear();
                                    isFilePath = false;
                                    auxFilePath.Clear();
                                }
                                if (isPath)
                                {
                                    if (isPath && caracter.Equals(symbolEqual))
                                    {
                                        isPath = false;
                                    }
                                    if (isPath && auxPath.Length > pathTag.Length)
                                    {
                                        isPath = false;
                                        auxPath.Clear();
                                        isFilePath = false;
                                        auxFilePath.Clear();
                                    }
                                    if (isPath && !caracter.Equals(symbolSpace))
                                    {
                                        auxPath.Append(Convert.ToChar(caracter));
                                    }
                                }
                                if (!isPath && pathTag.Equals(auxPath.ToString()))
                                {
                                    if (!isFilePath)
                                    {
                                        if (caracter.Equals(symbolSpMarksQuotation))
                                        {
                                            isFilePath = true;
                                            auxFilePath.Clear();
                                        }
                                        if (caracter.Equals(symbolSpMarksTilde))
                                        {
                                            isFilePath = true;
                                            auxFilePath.Clear();
                                        }
                                    }
                                    else
                                    {
                                        if (caracter.Equals(symbolSpMarksQuotation))
                                            isFilePath = false;
                                        if (caracter.Equals(symbolSpMarksTilde))
                                            isFilePath = false;
                                    }
                                    if (isFilePath && !caracter.Equals(symbolSpMarksQuotation) && !caracter.Equals(symbolSpMarksTilde))
                                    {
                                        auxFilePath.Append(Convert.ToChar(caracter));
                                    }
                                    if (!isFilePath && auxFilePath.Length > 0 && !isRunning)
                                    {
                                        metadataFilepath = filePathList.Keys.ElementAt(iFile);
                                        isRunning = true;
                                        attachWriter = new BinaryWriter(File.Open(metadataFilepath, FileMode.Create));
                                    }
                                }
                            }
                        }
                        if (isRunning)
                        {
                            if (!isEncodedText && caracter.Equals(symbolClosure))
                            {
                                extraTag += 1;
                                if (extraTag == 2)
                                {
                                    isEncodedText = true;
                                    encodedText.Clear();
                                }
                            }
                            if (isEncodedText)
                            {
                                if (!caracter.Equals(symbolClosure) && !caracter.Equals(symbolLine) && !caracter.Equals(symbolBegin))
                                {
                                    encodedText.Append(Convert.ToChar(caracter));
                                }
                                if (caracter.Equals(symbolLine))
                                {
                                    attachWriter.Write(Convert.FromBase64String(encodedText.ToString()));
                                    encodedText.Clear();
                                }
                                if (caracter.Equals(symbolBegin))
                                {
                                    if (encodedText.Length > 0)
                                        attachWriter.Write(Convert.FromBase64String(encodedText.ToString()));

                                    filePathList[metadataFilepath] = attachWriter.BaseStream.Length;
                                    attachWriter.Flush();
                                    attachWriter.Dispose();

                                    isTag = false;
                                    auxTag.Clear();
                                    isPath = false;
                                    auxPath.Clear();
                                    isFilePath = false;
                                    auxFilePath.Clear();
                                    isEncodedText = false;
                                    encodedText.Clear();
                                    extraTag = 0;
                                    isRunning = false;
                                    iFile += 1;
                                    metadataFilepath = string.Empty;
                                }
                            }
                        }
                    }
                    byteReading += binReaderByte.Length;
                }

                return filePathList;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        public static XDocument ConvertToXml(string path)
        {
            XDocument metadata = new XDocument();
            try
            {
                byte symbolBegin = Convert.ToByte('<');
                byte symbolSpace = Convert.ToByte(' ');
                string atualString = null;
                
                using (BinaryReader binReader = new BinaryReader(File.Open(path, FileMode.Open), Encoding.UTF8))
                {
                    StringBuilder auxTag = new StringBuilder();
                    StringBuilder encodedText = new StringBuilder();

                    bool isTag = false;

                    string document = null;
                    binReader.BaseStream.Seek(0, SeekOrigin.Begin);
                    byte[] binReaderByte = binReader.ReadBytes(1500);

                    document = "document";
                    byte caracter;

                    bool append = false;
                    for (long i = 0; i < binReaderByte.Length; i++)
                    {
                        caracter = binReaderByte[i];
                        if (!isTag && caracter.Equals(symbolBegin)) // Auxiliar Tag
                        {
                            isTag = true;
                            auxTag.Clear();
                        }

                        if (isTag) //Preenche Tag
                        {
                            if (isTag && caracter.Equals(symbolSpace)) //verifica se tem space e finaliza Tag
                            {
                                isTag = false;
                            }
                            if (isTag && auxTag.Length > document.Length)
                            {
                                isTag = false;
                                auxTag.Clear();
                            }
                            if (isTag && !caracter.Equals(symbolBegin))
                            {
                                auxTag.Append(Convert.ToChar(caracter));
                            }
                        }


                        if (append)
                        {
                            encodedText.Append(Convert.ToChar(caracter));
                        }
                        if (auxTag.ToString().Equals("d"))
                        {
                            append = true;
                            encodedText.Append("<d");
                        }
                        if (auxTag.ToString().Equals("/closure>"))
                        {
                            encodedText.Append("</document>");
                            Byte[] bytes = Encoding.Default.GetBytes(encodedText.ToString());
                            atualString = Encoding.UTF8.GetString(bytes);
                            break;
                        }
                    }                    
                }
                if (!String.IsNullOrEmpty(atualString))
                {
                    metadata = XDocument.Parse(atualString);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return metadata;
        }
    }
}
