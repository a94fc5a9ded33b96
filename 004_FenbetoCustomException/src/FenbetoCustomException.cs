using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Web;
using System.Xml.Linq;
using System.Windows.Forms;
using System.IO;

namespace Fenbeto.CustomException
{
    /// <summary>
    /// 	This class is the exhibition of custom exceptions for business rules not implemented in Framework. thrown by an
    /// assembly programmer.
    /// </summary>
    [Serializable]
    public class FenbetoCustomException : Exception, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FenbetoCustomException"/> class.
        /// </summary>
        public FenbetoCustomException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenbetoCustomException"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message.</param>
        /// <param name="aditionalInformation">The aditional information.</param>
        public FenbetoCustomException(string code, string message, object aditionalInformation)
            : base(message)
        {
            this.InitializeSettings();

            this.Code = code;
            this.AditionalInformation = aditionalInformation;
            this.TypeException = "BusinessRule";
            this.RegisteredLog = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenbetoCustomException"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message.</param>
        /// <param name="aditionalInformation">The aditional information.</param>
        /// <param name="unexpectedException">The unexpected exception.</param>
        public FenbetoCustomException(string code, string message, object aditionalInformation, Exception unexpectedException)
            : base(message)
        {
            this.Code = code;
            this.InitializeCustomException(aditionalInformation, unexpectedException);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenbetoCustomException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenbetoCustomException(string code, string message)
            : base(message)
        {
            this.Code = code;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenbetoCustomException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref
        /// name="innerException"/> parameter is not null, the current exception is raised in a catch block that handles
        /// the inner exception.</param>
        /// <remarks>
        /// 	An exception that is thrown as a direct result of a previous exception should include a reference to the
        /// previous exception in the <see cref="InnerException"/> property. The <see cref="InnerException"/> property
        /// returns the same value that is passed into the constructor, or a null reference (<see langword="Nothing"/> in
        /// Visual Basic) if the <see cref="InnerException"/> property does not supply the inner exception value to the
        /// constructor. <example>This example demonstrates how to create a general exception with new custom messages and
        /// explanation an exception that belonging to the .NET Framework, creating an exception using the built-in
        /// exceptions.<code source="Examples/ExceptionDefaultConstructor.cs" lang="CS"
        /// title="Exception Constructors - Default Constructor" />
        /// 	<code source="Examples/ExceptionDefaultConstructor.vb" lang="VB"
        /// title="Exception Constructors - Default Constructor" /></example>
        /// </remarks>
        public FenbetoCustomException(string code, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Code = code;
            this.InitializeCustomException(null, innerException);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenbetoCustomException"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        public FenbetoCustomException(string code)
        {
            this.Code = code;
            this.InitializeSettings();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenbetoCustomException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="initialLogName"></param>
        /// <param name="pathLog"></param>
        /// <param name="period"></param>
        /// <param name="structure">The structure.</param>
        /// <param name="logCycleSeconds">The log cycle seconds.</param>
        public FenbetoCustomException(string message, Exception innerException, string initialLogName, string pathLog, string period, string structure, string logCycleSeconds)
            : base(message, innerException)
        {
            this.InitialName = initialLogName;
            this.PathLog = pathLog;
            this.Period = period;
            this.Structure = structure;
            this.LogSecondsCycle = logCycleSeconds;

            this.InitializeCustomException(null, innerException, true);
        }

        /// <summary>
        /// The code
        /// </summary>       
        public string Code { get; private set; }

        /// <summary>
        /// The type of exception
        /// </summary>
        public string TypeException { get; private set; }

        /// <summary>
        /// The aditional information
        /// </summary>
        public object AditionalInformation { get; private set; }

        /// <summary>
        /// Gets the registered log.
        /// </summary>
        /// <value>
        /// The registered log.
        /// </value>
        public bool RegisteredLog { get; private set; }

        /// <summary>
        /// Gets the log code.
        /// </summary>
        /// <value>The log code.</value>
        public int? LogCode { get; private set; }

        /// <summary>
        /// Gets the name of the initial.
        /// </summary>
        /// <value>The name of the initial.</value>
        public string InitialName { get; set; }

        /// <summary>
        /// Gets the path log.
        /// </summary>
        /// <value>The path log.</value>
        public string PathLog { get; set; }

        /// <summary>
        /// Gets the period.
        /// </summary>
        /// <value>The period.</value>
        public string Period { get; set; }

        /// <summary>
        /// Gets the structure.
        /// </summary>
        /// <value>The structure.</value>
        public string Structure { get; set; }

        /// <summary>
        /// Gets the log seconds cycle.
        /// </summary>
        /// <value>The log seconds cycle.</value>
        public string LogSecondsCycle { get; set; }

        /// <summary>
        /// Gets the name of the file log.
        /// </summary>
        /// <value>The name of the file log.</value>
        public string FileLogName { get; set; }

        /// <summary>
        /// Gets a value indicating whether [per log code].
        /// </summary>
        /// <value>
        /// <c>true</c> if [per log code]; otherwise, <c>false</c>.
        /// </value>
        private bool PerLogCode
        {
            get
            {
                if (Period.Equals("Montly") || Period.Equals("Daily"))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns></returns>
        private Configuration GetConfiguration()
        {
            var assembly = Assembly.GetExecutingAssembly();
            if (HttpContext.Current == null)
            {
                return ConfigurationManager.OpenExeConfiguration(assembly.Location);
            }

            var uri = new UriBuilder(assembly.CodeBase);
            return ConfigurationManager.OpenExeConfiguration(Uri.UnescapeDataString(uri.Path));
        }

        /// <summary>
        /// Initializes the settings.
        /// </summary>
        private void InitializeSettings()
        {
            var configuration = this.GetConfiguration();

            this.InitialName = configuration.AppSettings.Settings["LogName"].Value.ToString();
            this.PathLog = configuration.AppSettings.Settings["Path"].Value.ToString();
            this.Period = configuration.AppSettings.Settings["Period"].Value.ToString();
            this.Structure = configuration.AppSettings.Settings["StructurePeriod"].Value.ToString();
            this.LogSecondsCycle = configuration.AppSettings.Settings["LogSecondsCycle"].Value.ToString();
        }

        /// <summary>
        /// Reads the log and confirm clicle.
        /// </summary>
        /// <param name="stackTrace">The stack trace.</param>
        /// <returns></returns>
        private bool ReadLogAndConfirmClicle(string stackTrace)
        {
            stackTrace = stackTrace.Replace("\n", string.Empty).Replace("\r", string.Empty);
            var dateComparer = DateTime.Now.AddSeconds(-Convert.ToInt32(this.LogSecondsCycle, CultureInfo.CurrentCulture));

            var logElements =
                (from xml in XElement.Load(this.GetStructLogPath()).Elements("log")
                 select new { xml, stack = string.Concat(xml.Element("stackTrace").Nodes().OfType<XText>().Select(t => t.Value)).Replace("\n", string.Empty).Replace("\r", string.Empty) } into p
                 where p.stack.Equals(stackTrace) && dateComparer < Convert.ToDateTime(p.xml.Attribute("dateOcurred").Value, CultureInfo.CurrentCulture)
                 select p.xml).ToArray();

            if (logElements.Length > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Initializes the custom exception.
        /// </summary>
        /// <param name="aditionalInformation">The aditional information.</param>
        /// <param name="unexpectedException">The unexpected exception.</param>
        /// <param name="externalSettings">External settings.</param>
        private void InitializeCustomException(object aditionalInformation, Exception unexpectedException, bool externalSettings = false)

        {
            if (!externalSettings)
            {
                this.InitializeSettings();
            }

            this.AditionalInformation = aditionalInformation;
            this.LogCode = Guid.NewGuid().GetHashCode();

            this.CreateDirectoryLog();

            if (unexpectedException == null)
            {
                this.RegisteredLog = false;
            }
            else if (this.PerLogCode)
            {
                this.RegisteredLog = true;
            }
            else
            {
                this.RegisteredLog = this.ReadLogAndConfirmClicle(unexpectedException.StackTrace ?? string.Empty);
            }

            if (this.RegisteredLog)
            {
                this.SaveLog(unexpectedException);
            }
        }

        /// <summary>
        /// Saves the log.
        /// </summary>
        /// <param name="unexpectedException">The unexpected exception.</param>
        private void SaveLog(Exception unexpectedException)
        {
            this.CreateDirectoryLog();

            var logElement = this.GenerateLog(unexpectedException);

            this.WriteLog(logElement, (unexpectedException.StackTrace ?? string.Empty).GetHashCode().ToString());
        }

        /// <summary>
        /// Discover exception by serialization process
        /// </summary>
        /// <param name="info">Contains all the data of the exception</param>
        /// <param name="context">Destination context serialization</param>
        protected FenbetoCustomException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Serialize the exception to be sent methods and applications for the subsequent desserializarla
        /// recover and recorset discover exception
        /// </summary>
        /// <param name="info">Contains all the data of the exception</param>
        /// <param name="context">Destination context serialization</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            this.HelpLink = this.HelpLink?.ToLower(CultureInfo.CurrentCulture);
            this.Source = this.Source?.ToUpper(CultureInfo.CurrentCulture);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Gets the struct log path.
        /// </summary>
        /// <returns></returns>
        private string GetStructLogPath()
        {
            var yearMonthDay = !string.IsNullOrEmpty(this.Structure) && !this.Structure.Equals("0") ? 1 : 0;
            var logDate = DateTime.Now;
            var structurePlace = string.Empty;
            var fileLogPath = string.Empty;

            switch (this.Period)
            {
                case "Montly":
                    this.FileLogName = this.InitialName + logDate.Year.ToString(CultureInfo.CurrentCulture) + "_" + logDate.Month.ToString(CultureInfo.CurrentCulture) + ".xml";
                    structurePlace = yearMonthDay == 0 ? string.Empty : logDate.Year.ToString(CultureInfo.CurrentCulture) + "\\";
                    fileLogPath = this.PathLog.TrimEnd('\\') + "\\" + structurePlace + this.FileLogName;
                    break;
                case "Daily":
                    this.FileLogName = this.InitialName + logDate.Year.ToString(CultureInfo.CurrentCulture) + logDate.Month.ToString(CultureInfo.CurrentCulture) + logDate.Day.ToString(CultureInfo.CurrentCulture) + ".xml";
                    structurePlace = yearMonthDay == 0 ? string.Empty : logDate.Year.ToString(CultureInfo.CurrentCulture) + "\\" + logDate.Month.ToString(CultureInfo.CurrentCulture) + "\\";
                    fileLogPath = this.PathLog.TrimEnd('\\') + "\\" + structurePlace + this.FileLogName;
                    break;
                default:
                    this.FileLogName = this.InitialName + logDate.Year.ToString(CultureInfo.CurrentCulture) + logDate.Month.ToString(CultureInfo.CurrentCulture) + logDate.Day.ToString(CultureInfo.CurrentCulture) + "_" + (this.LogCode.HasValue ? this.LogCode.Value.ToString(CultureInfo.CurrentCulture) : string.Empty) + ".xml";
                    structurePlace = yearMonthDay == 0 ? string.Empty : logDate.Year.ToString(CultureInfo.CurrentCulture) + "\\" + logDate.Month.ToString(CultureInfo.CurrentCulture) + "\\" + logDate.Day.ToString(CultureInfo.CurrentCulture) + "\\";
                    fileLogPath = this.PathLog.TrimEnd('\\') + "\\" + structurePlace + this.FileLogName;
                    break;
            }

            return fileLogPath.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Creates the directory log.
        /// </summary>
        private void CreateDirectoryLog()
        {
            var pathFileToDisk = this.GetStructLogPath();

            if (File.Exists(pathFileToDisk))
            {
                return;
            };

            System.IO.Directory.CreateDirectory(pathFileToDisk.Replace(this.FileLogName, "").TrimEnd('\\'));

            var logs = new XElement("logs");
            logs.Save(pathFileToDisk);
        }

        /// <summary>
        /// Writes the log.
        /// </summary>
        /// <param name="logElement">The log element.</param>
        private void WriteLog(XElement logElement, string hashcode)
        {
            var logDataBase = XElement.Load(this.GetStructLogPath());

            var existLogInDataBase =
                logDataBase.Elements()
                    .Where(p => p.Element("stackTrace").Attribute("Hascode").Value.Equals(hashcode))
                    .Select(p => p.Element("stackTrace"))
                    .FirstOrDefault();

            if (existLogInDataBase == null)
            {
                logDataBase.Add(logElement);
            }
            else
            {
                existLogInDataBase.Add(new XElement("lastOccurrence", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.CurrentCulture)));
                existLogInDataBase.Attribute("Count").Value = existLogInDataBase.Elements("lastOccurrence").Count().ToString();
            }

            logDataBase.Save(this.GetStructLogPath());
        }

        /// <summary>
        /// Generates the log.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        private XElement GenerateLog(Exception exception)
        {
            var logDateOccurred = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.CurrentCulture);

            var logElement = new XElement("log");
            logElement.Add(new XAttribute("logCode", this.LogCode));
            logElement.Add(new XAttribute("typeException", exception.GetType()));
            logElement.Add(new XAttribute("dateOcurred", logDateOccurred));

            var node = new XElement("message");
            node.Value = exception.Message;
            logElement.Add(node);

            node = new XElement("exception");
            node.Value = exception.ToString();
            logElement.Add(node);

            node = new XElement("stackTrace");
            node.Add(new XAttribute("Hascode", (exception.StackTrace ?? string.Empty).GetHashCode()));
            node.Add(new XAttribute("Count", 1));
            node.Value = exception.StackTrace ?? string.Empty;
            node.Add(new XElement("lastOccurrence", logDateOccurred));
            logElement.Add(node);

            node = new XElement("environmentInformation");
            var childnode = new XElement("computer");
            childnode.Add(new XAttribute("name", SystemInformation.ComputerName));
            node.Add(childnode);

            childnode = new XElement("display");
            childnode.Add(new XAttribute("screenSize", SystemInformation.PrimaryMonitorSize));
            node.Add(childnode);

            childnode = new XElement("processor");
            childnode.Add(new XAttribute("description", Process.GetProcesses()));
            childnode.Add(new XAttribute("count", Environment.ProcessorCount));
            node.Add(childnode);

            childnode = new XElement("operationalSystem");
            childnode.Add(new XAttribute("name", Environment.OSVersion.ToString()));
            childnode.Add(new XAttribute("version", Environment.Version.ToString()));
            childnode.Add(new XAttribute("currentUser", Environment.UserName));
            node.Add(childnode);

            childnode = new XElement("browser");
            childnode.Add(new XAttribute("name", HttpContext.Current == null ? string.Empty : HttpContext.Current.Request.Browser["Browser"]));
            childnode.Add(new XAttribute("version", HttpContext.Current == null ? string.Empty : HttpContext.Current.Request.Browser["Version"]));
            node.Add(childnode);

            childnode = new XElement("network");
            childnode.Add(new XAttribute("connected", SystemInformation.Network));
            childnode.Add(new XAttribute("domain", Environment.UserDomainName));
            node.Add(childnode);

            childnode = new XElement("adptersNetwork");
            var networkInterface = NetworkInterface.GetAllNetworkInterfaces();

            if (networkInterface != null || networkInterface.Length > 1)
            {
                foreach (var networkItem in networkInterface)
                {
                    var childItemNetwork = new XElement("adapterNetwork");
                    childItemNetwork.Add(new XAttribute("name", networkItem.Name));
                    childItemNetwork.Add(new XAttribute("description", networkItem.Description));
                    childItemNetwork.Add(new XAttribute("macAddress", networkItem.GetPhysicalAddress()));
                    childItemNetwork.Add(
                        new XAttribute("ipv4", networkItem.Supports(NetworkInterfaceComponent.IPv4)));
                    childItemNetwork.Add(
                        new XAttribute("ipv6", networkItem.Supports(NetworkInterfaceComponent.IPv6)));

                    childnode.Add(childItemNetwork);
                }
            }

            node.Add(childnode);
            logElement.Add(node);

            node = new XElement("aditionalInformation");
            node.Value = this.AditionalInformation == null ? string.Empty : this.AditionalInformation.ToString();
            logElement.Add(node);

            return logElement;
        }
    }
}
