using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace ZenleNia
{
    /// <summary>
    /// Gerenciamento de arquivos da estação (implementação de iFileManager).
    /// Os caminhos salvos ficam em "paths.xml" dentro de FolderPath.
    /// </summary>
    public class FileManager : iFileManager
    {
        private const string PathsFile = "paths.xml";

        public FileManager()
        {
            FolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Zeev Docs");
        }

        public string FolderPath { get; set; }

        public bool AutoCleanPaths { get; set; }

        public string UploadPaths
            => new XElement("paths",
                    new XElement("upload", Path.Combine(FolderPath, "Upload")),
                    new XElement("download", Path.Combine(FolderPath, "Dwn"))).ToString();

        public string OpenFileDialog(bool multiSelect, string initialDirectory, string extensions)
        {
            // Sem janela: lista os arquivos da pasta inicial que atendem às extensões (ex.: "*.pdf;*.tif")
            var patterns = (string.IsNullOrEmpty(extensions) ? "*.*" : extensions).Split(';', '|').Where(p => p.Contains("*"));
            var files = patterns.SelectMany(p => Directory.GetFiles(initialDirectory, p.Trim())).Distinct().ToList();
            return string.Join(";", multiSelect ? files : files.Take(1));
        }

        public bool FileExists(string FilePath) => File.Exists(FilePath);

        public bool FolderExists(string FolderPath) => Directory.Exists(FolderPath);

        public string getNewFileName(string Id, string appCode)
            => string.Format("{0}_{1}_{2:yyyyMMddHHmmssfff}", appCode, Id, DateTime.Now);

        public string getFolderFilesName(string extension)
            => string.Join(";", Directory.GetFiles(FolderPath, "*" + extension).Select(Path.GetFileName));

        public string getFoldersName()
            => string.Join(";", Directory.GetDirectories(FolderPath).Select(Path.GetFileName));

        public string getDriverName() => Path.GetPathRoot(Path.GetFullPath(FolderPath));

        public string CreateFolder()
        {
            Directory.CreateDirectory(FolderPath);
            return FolderPath;
        }

        public void FileCopy(string Source, string Destination) => File.Copy(Source, Destination, true);

        public void DeleteFile(string FilePath)
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);
        }

        public string FileInfo(string PathFile)
        {
            var info = new FileInfo(PathFile);
            return new XElement("file",
                new XAttribute("name", info.Name),
                new XAttribute("size", info.Length),
                new XAttribute("created", info.CreationTime.ToString("dd/MM/yyyy HH:mm:ss")),
                new XAttribute("modified", info.LastWriteTime.ToString("dd/MM/yyyy HH:mm:ss"))).ToString();
        }

        public int FileBit(string path) => IntPtr.Size * 8;

        public string ComputerInfo() => SystemInfo();

        /// <summary>
        /// Informações da estação: &lt;computer&gt; com hostname, usuário, sistema e endereços IP
        /// </summary>
        public string SystemInfo()
        {
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address.ToString());

            return new XElement("computer",
                new XElement("hostname", Dns.GetHostName()),
                new XElement("username", Environment.UserName),
                new XElement("os", Environment.OSVersion.ToString()),
                new XElement("ip", string.Join(";", addresses))).ToString();
        }

        public void SavePath(string path, string user)
        {
            var paths = LoadPaths();
            paths.Root.Elements("path").Where(e => (string)e.Attribute("value") == path).Remove();
            paths.Root.Add(new XElement("path", new XAttribute("value", path), new XAttribute("user", user ?? string.Empty)));
            paths.Save(Path.Combine(CreateFolder(), PathsFile));
        }

        public void DeletePath(string path)
        {
            var paths = LoadPaths();
            paths.Root.Elements("path").Where(e => (string)e.Attribute("value") == path).Remove();
            paths.Save(Path.Combine(CreateFolder(), PathsFile));
            if (AutoCleanPaths && Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public string GetPathsCollection()
            => JsonConvert.SerializeObject(LoadPaths().Root.Elements("path")
                .Select(e => new Dictionary<string, string> { { "path", (string)e.Attribute("value") }, { "user", (string)e.Attribute("user") } }));

        public string ReadLocalXmlFile(string filePath)
            => JsonConvert.SerializeXNode(XDocument.Load(filePath));

        public string GetProxyHost() => ProxyUri()?.Host ?? string.Empty;

        public string GetProxyPort() => ProxyUri()?.Port.ToString() ?? string.Empty;

        public string GetByPassOnLocal()
            => (WebRequest.DefaultWebProxy as WebProxy ?? WebProxy.GetDefaultProxy())?.BypassProxyOnLocal.ToString() ?? string.Empty;

        private XDocument LoadPaths()
        {
            string file = Path.Combine(FolderPath, PathsFile);
            return File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("paths"));
        }

        private static Uri ProxyUri()
        {
            var target = new Uri("http://localhost/");
            var proxy = WebRequest.DefaultWebProxy;
            if (proxy == null || proxy.IsBypassed(target))
                return null;
            var uri = proxy.GetProxy(target);
            return uri == target ? null : uri;
        }
    }
}
