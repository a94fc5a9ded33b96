using SolraFen;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace BelnoDor
{
    /// <summary>
    /// Serviço "FENBETO Upload Service": a cada período lê as pastas de transmissão dos usuários e envia ao serviço de upload,
    /// em pacotes (um por thread), os documentos encerrados
    /// </summary>
    public class ServiceUpload : ServiceBase
    {
        private readonly object cycleLock = new object();
        private bool stopped;

        public ServiceUpload()
        {
            this.ServiceName = "FENBETO Upload Service";
        }

        protected override void OnStart(string[] args)
        {
            double period;
            if (!double.TryParse(ConfigurationManager.AppSettings["TimerPeriod"], NumberStyles.Number, CultureInfo.InvariantCulture, out period))
            {
                period = 60000;
            }

            Global.TimerPeriod = new System.Timers.Timer(period);
            Global.TimerPeriod.Elapsed += (sender, e) => Cycle();
            Global.EndCycle();
        }

        /// <summary>
        /// Espera o ciclo em andamento terminar e para o timer
        /// </summary>
        protected override void OnStop()
        {
            lock (cycleLock)
            {
                stopped = true;
                Global.TimerPeriod.Stop();
            }
        }

        /// <summary>
        /// Um ciclo: envia os documentos de cada pasta de transmissão com o proxy configurado para o usuário (uploadPaths.xml)
        /// </summary>
        private void Cycle()
        {
            lock (cycleLock)
            {
                if (!stopped)
                {
                    Global.StartCycle();
                    SendAll();
                }
            }
        }

        private void SendAll()
        {
            try
            {
                ConnectUsers connectUsers = new ConnectUsers();
                Global.PathsEndDocument = GetPaths(connectUsers);

                foreach (string path in Global.PathsEndDocument.Where(p => Directory.Exists(p)))
                {
                    string userPath = Path.GetDirectoryName(path.TrimEnd('\\', '/'));
                    int port;
                    int.TryParse(connectUsers.GetProxyPort(userPath), out port);
                    Global.ProxyHost = connectUsers.GetProxyHost(userPath);
                    Global.ProxyPort = port;
                    Global.ProxyByPassOnLocal = connectUsers.GetByPassOnLocal(userPath) == "1";

                    foreach (string file in Directory.GetFiles(path).Where(f => f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            if (!Global.ProcessingFiles.Contains(file) && !Helper.IsFileLocked(file))
                            {
                                Transmit(file);
                            }
                        }
                        catch (Exception ex)
                        {
                            Global.AddEventViewer(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.AddEventViewer(ex);
            }
            finally
            {
                Global.EndCycle();
            }
        }

        /// <summary>
        /// Pastas de transmissão dos usuários das sessões do Windows; sem elas, a do usuário do serviço
        /// </summary>
        private static List<string> GetPaths(ConnectUsers connectUsers)
        {
            try
            {
                List<string> paths = connectUsers.GetPathsCollectionToUpload();
                paths.AddRange(connectUsers.GetAllPathsUserDisconected());
                return paths.Distinct().ToList();
            }
            catch (Exception ex)
            {
                Global.AddEventViewer(ex);
                return new List<string> { connectUsers.GetTransmissionFilePath(true) };
            }
        }

        /// <summary>
        /// Envia o documento encerrado: os pacotes que faltam no arquivo .success, em até "threads" threads, e o encerramento.
        /// Sem o arquivo de controle .upl a transmissão é nova; com ele, continua de onde parou
        /// </summary>
        private static void Transmit(string file)
        {
            SendFile sendFile = new SendFile();
            XElement closure;
            using (XmlReader reader = XmlReader.Create(file))
            {
                //Documento sem protocolo ainda não foi encerrado
                if (!reader.ReadToFollowing("document") || reader.GetAttribute("protocol") == null)
                {
                    return;
                }

                sendFile.Protocol = reader.GetAttribute("protocol");
                sendFile.Identifier = reader.GetAttribute("id");
                sendFile.Source = reader.GetAttribute("source");
                sendFile.AppId = Convert.ToInt32(reader.GetAttribute("appid"));
                sendFile.AppCode = reader.GetAttribute("appcode");
                sendFile.AppAlias = reader.GetAttribute("appalias");
                sendFile.IndId = Convert.ToInt64(reader.GetAttribute("indid"));
                reader.ReadToFollowing("closure");
                closure = (XElement)XNode.ReadFrom(reader);
            }

            XElement upload = closure.Element("upload");
            sendFile.EndDocumentDt = (string)closure.Attribute("date");
            sendFile.ClosureUserId = (int)closure.Attribute("userid");
            sendFile.ClosureUserName = (string)closure.Attribute("username");
            sendFile.Workstation = (string)closure.Element("computer").Element("hostname");
            sendFile.Url = (string)upload.Element("server");
            sendFile.Buffer = (long)upload.Element("bufferSize");
            sendFile.Threads = (int)upload.Element("threads");
            sendFile.Backup = (string)upload.Element("backup").Attribute("enabled") == "1";
            sendFile.PathBkp = (string)upload.Element("backup");
            sendFile.MaxAttempts = (int)upload.Element("error").Attribute("attempt");
            sendFile.FilePath = file;
            sendFile.Filesize = new FileInfo(file).Length;
            sendFile.HashCode = Global.GetHashCodeFromFile(file);

            int totalChunks = (int)((sendFile.Filesize + sendFile.Buffer - 1) / sendFile.Buffer);
            string pathFileUpload = Path.ChangeExtension(file, ".upl");
            if (!File.Exists(pathFileUpload))
            {
                if (sendFile.Backup && !string.IsNullOrEmpty(sendFile.PathBkp))
                {
                    Directory.CreateDirectory(sendFile.PathBkp);
                    File.Copy(file, Path.Combine(sendFile.PathBkp, Path.GetFileName(file)), true);
                }

                sendFile.StartTransmission();
                FenbetoFileControl.FileControl sflc = new FenbetoFileControl.FileControl();
                sflc.writeINIValue("DOCUMENT", "STATUS", "TRANSMITING", pathFileUpload);
                sflc.writeINIValue("DOCUMENT", "TRANSMITEDSTARTDT", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), pathFileUpload);
            }
            if (!File.Exists(Path.ChangeExtension(file, ".success")))
            {
                File.WriteAllText(Path.ChangeExtension(file, ".success"), new string('0', totalChunks));
            }

            sendFile.PiecesLeft = totalChunks;
            Global.ProcessingFiles.Add(file);
            Global.ThreadSemaphore = new Semaphore(sendFile.Threads, sendFile.Threads);
            List<Thread> threads = new List<Thread>();
            for (int index = 0; index < totalChunks; index++)
            {
                Global.ThreadSemaphore.WaitOne();
                Thread thread = new Thread(sendFile.Send);
                thread.Start(new { BufferStart = index * sendFile.Buffer, Index = index, TotalChunks = totalChunks });
                threads.Add(thread);
            }
            threads.ForEach(thread => thread.Join());
            Global.ProcessingFiles.Remove(file);
        }
    }
}
