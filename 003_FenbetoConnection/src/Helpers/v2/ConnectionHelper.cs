/*
 * Supplies a connection string and provider type, and creates FenbetoConnection objects from them.
 * If an IAzureBiz is given, the connection string comes from it and the provider is always
 * SqlServer. Without one, both values are read from the application's configuration file: the
 * first element with a default attribute under a connectionStrings section. Each value is
 * decrypted with TripleDES using the CriptografyKey app setting, and the raw text is used when
 * decryption throws. The file is loaded and parsed again on every property read.
 */
using Fenbeto.Econtent.Ecm.Library.Azure.Interfaces;
using Fenbeto.Security.Criptography;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Fenbeto.Connection.Helpers.v2
{
    public class ConnectionHelper : IConnectionHelper
    {
        /// <summary>
        /// An app setting that is missing or not a string gives string.Empty as the key.
        /// </summary>
        private string CriptografyKey =>
            ConfigurationManager.AppSettings["CriptografyKey"] is string key ? key : string.Empty;

        private readonly IAzureBiz _azureBiz;

        public ConnectionHelper(IAzureBiz azureBiz) => this._azureBiz = azureBiz;

        /// <summary>
        /// Search from the connection string
        /// </summary>
        public string ConnectionString =>
            this._azureBiz != null ?
                this._azureBiz.ConnectionString :
                this.GetAttributeValue(this.GetConnection(), "connectionString");

        /// <summary>
        /// Gets the type of the provider. Container Fenbeto.Connection.Enums.DataProvider.
        /// </summary>
        public Enums.DataProvider ProviderType =>
            this._azureBiz != null ?
                Enums.DataProvider.SqlServer :
                this.ParseProvider(this.GetAttributeValue(this.GetConnection(), "providerName"));

        /// <summary>
        /// Each read creates a new connection that reads its settings from this helper.
        /// </summary>
        public IFenbetoConnection FenbetoConnection => new FenbetoConnection(this);

        /// <summary>
        /// Skips the helper's own settings and uses the given string and provider.
        /// </summary>
        public IFenbetoConnection GetByConnectionStringAndDataProvider(string connectionString, Enums.DataProvider dataProvider)
            => new FenbetoConnection(connectionString, dataProvider);

        private IEnumerable<XElement> GetConnections()
        {
            var document = XDocument.Load(this.GetConfigPath());

            // Keeps the root's direct children named connectionStrings, in any letter case.
            return document.Root.Elements().Where(e => e.Name.ToString().Equals("connectionStrings", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Takes the first child of any matching section that has a default attribute, whatever
        /// that attribute's value. If none exists, the result is null and reading an attribute from
        /// it throws.
        /// </summary>
        private XElement GetConnection() => this.GetConnections().Elements().Where(e =>
               e.Attributes(XName.Get("default")).FirstOrDefault() != null).FirstOrDefault();

        private Enums.DataProvider ParseProvider(string providerName)
        {
            // "oracle" in any letter case selects Oracle.
            if (providerName.Equals("oracle", StringComparison.InvariantCultureIgnoreCase))
                return Enums.DataProvider.Oracle;

            // Every other name maps to SqlServer, "sql" included.
            return providerName.Equals("sql", StringComparison.InvariantCultureIgnoreCase)
                ? Enums.DataProvider.SqlServer
                : Enums.DataProvider.SqlServer;
        }

        private string GetAttributeValue(XElement element, string attribute)
        {
            // The named attribute must exist on the element, or reading Value throws.
            string value = element.Attributes(XName.Get(attribute)).FirstOrDefault().Value;
            // Any exception from building the decryptor or from decrypting returns the stored text
            // unchanged, so plain and encrypted values both work.
            try
            {
                var client = new TripleDESText(this.CriptografyKey);
                return client.Decrypt(value);
            }
            catch (Exception)
            {
                return value;
            }
        }

        private string GetConfigPath()
        {
            Assembly exefile = Assembly.GetExecutingAssembly();

            // A code base path containing "assembly" makes the machine configuration file the
            // source. Any other path uses the configuration file of the executing assembly.
            if (exefile.CodeBase.ToLower(CultureInfo.CurrentCulture).Contains("assembly"))
            {
                var config = ConfigurationManager.OpenMachineConfiguration();

                string path = config.FilePath;

                return path;
            }
            else
            {
                // CodeBase is a file URI, and LocalPath turns it into a file system path that
                // OpenExeConfiguration accepts.
                string exepath = new Uri(exefile.CodeBase).LocalPath;
                return ConfigurationManager.OpenExeConfiguration(exepath).FilePath;
            }
        }

    }
}
