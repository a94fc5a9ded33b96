using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;

namespace BelnoDor
{
    public class SendFile
    {
        /// <summary>
        /// Chave de sincronizaçãoo "Lock"
        /// </summary>
        private static readonly object fileLock = new object();
        public SendFile()
        {
            NetworkAvaible = NetworkInterface.GetIsNetworkAvailable();
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        }

        /// <summary>
        /// Evento registrado no contrutor que identifica perdas e retornos da conectividade
        /// </summary>
        void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                NetworkAvaible = true;
            }
            else
            {
                NetworkAvaible = false;
            }
        }

        public string Url { get; set; }
        public long Buffer { get; set; }
        public bool Backup { get; set; }
        public string PathBkp { get; set; }
        public int MaxAttempts { get; set; }
        public int AppId { get; set; }
        public string AppCode { get; set; }
        public string AppAlias { get; set; }
        public string Source { get; set; }
        public string Identifier { get; set; }
        public long? IndId { get; set; }
        public string EndDocumentDt { get; set; }
        public int ClosureUserId { get; set; }
        public string ClosureUserName { get; set; }
        public string FilePath { get; set; }
        public string Protocol { get; set; }
        public string HashCode { get; set; }
        public string Workstation { get; set; }
        public long Filesize { get; set; }
        public int PiecesLeft { get; set; }
        public int Threads { get; set; }
        public bool NetworkAvaible { get; set; }


        /// <summary>
        /// Thread
        /// </summary>
        private Dictionary<int, System.Threading.Thread> fileThreads = new Dictionary<int, System.Threading.Thread>();

        private void FinishChunk()
        {
            PiecesLeft--;

            string pathFileUpload = Path.ChangeExtension(FilePath, ".upl");
            FenbetoFileControl.FileControl sflc = new FenbetoFileControl.FileControl();
            string Status = sflc.getINIValue("DOCUMENT", "STATUS", pathFileUpload);
            //Não é finalizado caso status seja ABORTED

            if (PiecesLeft == 0 && (Status != "ABORTED"))
            {
                if (File.Exists(Path.ChangeExtension(pathFileUpload, ".success")) &&
                    File.ReadAllText(Path.ChangeExtension(pathFileUpload, ".success")).IndexOf('0') == -1)
                {
                    try
                    {
                        FinishFile();
                    }
                    catch (Exception ex)
                    {
                        SetErrorControl(ex.ToString());
                    }
                    finally
                    {
                        Global.ProcessingFiles.Remove(FilePath);
                    }

                }
                else
                {

                    int attempt = 0;
                    int.TryParse(sflc.getINIValue("DOCUMENT", "ATTEMPT", pathFileUpload), out attempt);

                    Global.ProcessingFiles.Remove(FilePath);
                    if (attempt >= System.Convert.ToInt32(MaxAttempts))
                    {
                        Global.NotifySent();
                    }

                    //next cycle
                }
            }
        }

        /// <summary>
        /// Envia um pedaço do arquivo, descrito em "info" (BufferStart, Index e TotalChunks)
        /// </summary>
        /// <param name="info"></param>
        public void Send(object info)
        {
            try
            {
                //Converter parâmetros
                long bufferStart = Convert.ToInt64(info.GetType().GetProperty("BufferStart").GetValue(info, null));
                int index = Convert.ToInt32(info.GetType().GetProperty("Index").GetValue(info, null));
                int totalChunks = Convert.ToInt32(info.GetType().GetProperty("TotalChunks").GetValue(info, null));

                try
                {
                    FileInfo fileInfo = new FileInfo(this.FilePath);
                    if (string.IsNullOrEmpty(this.Url))
                    {
                        throw new Exception("Endereço do WebService não foi informado.");
                    }

                    FenbetoFileControl.FileControl sflc = new FenbetoFileControl.FileControl();

                    //Verificar se o arquivo de controle existe
                    string pathFileUpload = Path.ChangeExtension(this.FilePath, ".upl");
                    if (!File.Exists(pathFileUpload))
                    {
                        return;
                    }

                    if (this.NetworkAvaible)
                    {

                        SendChunk(index, bufferStart, totalChunks, pathFileUpload);

                    }
                }
                catch (Exception ex)
                {
                    System.Threading.Thread.Sleep(2000);
                    throw ex;
                }
                finally
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (fileLock)
                {

                    if (this.NetworkAvaible)
                    {
                        this.FinishChunk();
                    }

                    Global.ThreadSemaphore.Release();
                }

            }
        }

    

        private void SendChunk(int index, long bufferStart, int totalChunks, string pathFileUpload)
        {
            FenbetoFileControl.FileControl sflc = null;

            try
            {
                sflc = new FenbetoFileControl.FileControl();
                int chunkSize = 0;

                long fileLength;
                byte[] buffer;

                //Carregar buffer
                DirectoryInfo dr = new DirectoryInfo(this.FilePath);
                if (!File.Exists(dr.FullName))
                {
                    //Só vai aqui se dentro da fila de transmissão o arquivo tiver sido apagado por alguma interface
                    return;
                }
                lock (fileLock)
                {
                    if (sflc.openFile(Path.ChangeExtension(this.FilePath, ".success"))[index] == '1')
                        return;
                }

                //Ler buffer
                using (BinaryReader reader = new BinaryReader(File.Open(dr.FullName, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    reader.BaseStream.Seek(bufferStart, SeekOrigin.Begin);
                    fileLength = reader.BaseStream.Length;
                    if (sflc.getINIValue("DOCUMENT", "LENGTHBUFFER", pathFileUpload) == null)
                    {
                        sflc.writeINIValue("DOCUMENT", "LENGTHBUFFER", fileLength.ToString(), pathFileUpload);
                    }

                    long chunkEndIndex = bufferStart + (int)this.Buffer;
                    if (chunkEndIndex > fileLength)
                    {
                        chunkEndIndex = fileLength;
                    }

                    buffer = reader.ReadBytes((int)(chunkEndIndex - bufferStart));
                    chunkSize = buffer.Length;
                }

                //Inicializar o WS
                BelnoDor.FenbetoWebServiceUpload.Upload upload = new FenbetoWebServiceUpload.Upload();
                upload.Url = this.Url;

                //Passar o proxy
                if (!string.IsNullOrEmpty(Global.ProxyHost) && Global.ProxyPort != 0)
                {
                    WebProxy proxy = new WebProxy(Global.ProxyHost, Global.ProxyPort);
                    proxy.BypassProxyOnLocal = Global.ProxyByPassOnLocal;
                    upload.Proxy = proxy;
                }
                else
                {
                    //Utilizar o proxy existente, já que não foi configurado nenhum de acordo com a aplicação.
                    upload.Proxy = WebRequest.DefaultWebProxy;
                }

                if (this.NetworkAvaible)
                {
                    //Transmitir o chunck
                    bool responseOk = upload.SaveFile(this.Protocol, buffer, index, totalChunks, this.IndId, this.Identifier, this.AppId,
                        this.Workstation, DateTime.Parse(this.EndDocumentDt, CultureInfo.GetCultureInfo("pt-BR")), this.Filesize,
                        this.MaxAttempts, this.Url, this.ClosureUserName, Path.GetDirectoryName(this.FilePath));
                    buffer = null;

                    if (responseOk)
                    {
                        long lastBuffer;
                        long.TryParse(sflc.getINIValue("DOCUMENT", "LASTBUFFER", pathFileUpload), out lastBuffer);

                        sflc.writeINIValue("DOCUMENT", "LASTBUFFER", (lastBuffer + chunkSize).ToString(), pathFileUpload);

                        lock (fileLock)
                        {
                            StringBuilder sb = new StringBuilder(sflc.openFile(Path.ChangeExtension(this.FilePath, ".success")));
                            sb[index] = '1';
                            File.WriteAllText(Path.ChangeExtension(this.FilePath, ".success"), sb.ToString());
                        }
                    }
                    else
                    {
                        if (!responseOk)
                        {
                            throw new Exception("Erro ao enviar arquivo - pacote não foi enviado.");
                        }
                    }
                }

                //Limpar arquivo status, caso exista
                if (File.Exists(Path.ChangeExtension(this.FilePath, ".status")))
                {
                    File.Delete(Path.ChangeExtension(this.FilePath, ".status"));
                }
                return;
            }
            catch (System.Net.Sockets.SocketException skex)
            {
                File.WriteAllText(Path.ChangeExtension(this.FilePath, ".status"), skex.ToString());
                return;
            }
            catch (WebException exok)
            {
                File.WriteAllText(Path.ChangeExtension(this.FilePath, ".status"), exok.ToString());
                return;
            }
            catch (Exception ex)
            {

                // Se existir conexão de internet registra a falha em tratamento
                if (NetworkAvaible)
                {
                    Global.AddEventViewer(ex);
                    this.SetErrorControl(ex.ToString());
                }

                return;
            }
            finally
            {
                sflc = null;

            }
        }

        public bool DeleteFile(string pathFile)
        {
            FileInfo fileToDelete;
            try
            {
                fileToDelete = new FileInfo(pathFile);
                fileToDelete.Attributes = FileAttributes.Archive;
                fileToDelete.Delete();
                return true;

            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                fileToDelete = null;
            }
        }

        public void GenerateLog(string fileSource)
        {
            FenbetoFileControl.FileControl sflc = null;
            try
            {
                string pathLog = Path.Combine(Path.GetDirectoryName(this.FilePath), "LOG", DateTime.Now.Year.ToString().PadLeft(4, '0') + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0'));
                if (!Directory.Exists(Path.GetDirectoryName(this.FilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(this.FilePath));
                }

                if (!Directory.Exists(pathLog))
                {
                    Directory.CreateDirectory(pathLog);
                }

                string fileControl = Path.ChangeExtension(fileSource, ".upl");
                string pathSource = pathLog + "\\" + Path.GetFileName(fileSource);
                sflc = new FenbetoFileControl.FileControl();
                string errorStation = sflc.getINIValue("DOCUMENT", "ERROR", fileControl);
                string errorServer = sflc.getINIValue("SERVER", "ERROR", fileControl);

                if (File.Exists(fileControl))
                {
                    string logContent = string.Format(
                        "<document appId='{0}' appCode='{1}' appAlias='{2}' source='{3}' identifier='{4}' indid='{5}' protocol='{6}'><closure userId='{7}' userName='{8}' date='{9}'/><upload startDate='{10}' endDate='{11}'><server>{12}</server><station>{13}</station></upload>\u003Cfile name='{14}' size='{15}' /><state date='{16}'>{17}</state><errorStation>{18}</errorStation><errorServer>{19}</errorServer></document>",
                        this.AppId, this.AppCode, this.AppAlias, this.Source, this.Identifier, this.IndId, Protocol, this.ClosureUserId, this.ClosureUserName, this.EndDocumentDt, sflc.getINIValue("DOCUMENT", "TRANSMITEDSTARTDT", fileControl), sflc.getINIValue("DOCUMENT", "TRANSMITEDENDDT", fileControl), this.Url, this.Workstation, Path.GetFileName(fileSource), this.Filesize, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), sflc.getINIValue("DOCUMENT", "STATUS", fileControl), string.IsNullOrEmpty(errorStation) ? string.Empty : "<![CDATA[" + errorStation + "]]>", string.IsNullOrEmpty(errorServer) ? string.Empty : "<![CDATA[" + errorServer + "]]>");
                    sflc.appendFile(logContent, Path.Combine(pathLog, "fenbetoUploadLog.xml"));
                }

                if (!File.Exists(fileSource) && File.Exists(fileControl))
                {
                    File.Delete(fileControl);
                }

                string sucessFile = Path.ChangeExtension(fileSource, ".success");
                if (File.Exists(sucessFile))
                {
                    File.Delete(sucessFile);
                }
            }
            catch (Exception ex)
            {
                Global.RegisterEvent(ex);
            }
            finally
            {
                sflc = null;
            }
        }

        public void SetErrorControl(string msg)
        {

            FenbetoFileControl.FileControl sflc;
            long fileSizeLength = 0;

            try
            {
                lock (fileLock)
                {
                    string fileControl = Path.ChangeExtension(FilePath, ".upl");
                    if (!File.Exists(FilePath))
                    {
                        return;
                    }

                    Fenbeto.EContent.Systray.Helper.PipeClient pipe = new Fenbeto.EContent.Systray.Helper.PipeClient();

                    fileSizeLength = new FileInfo(FilePath).Length;
                    sflc = new FenbetoFileControl.FileControl();
                    string sflcError = sflc.getINIValue("DOCUMENT", "ERROR", fileControl);
                    int attempt = 0;
                    string attemptValue = sflc.getINIValue("DOCUMENT", "ATTEMPT", fileControl);
                    string docStatus = sflc.getINIValue("DOCUMENT", "STATUS", fileControl);

                    try
                    {
                        attempt = System.Convert.ToInt32(attemptValue);
                    }
                    catch (OverflowException ofEx)
                    {
                        Global.RegisterEvent(new Exception("attempt = " + attemptValue, ofEx));
                    }

                    //Se existe conexão de internet atualiza dados de falha 
                    if (NetworkAvaible)
                    {
                        attempt++;

                        if (attempt > System.Convert.ToInt32(this.MaxAttempts))
                        {
                            sflc.writeINIValue("DOCUMENT", "STATUS", "ABORTED", fileControl);

                            string strPathLog = Path.Combine(Path.GetDirectoryName(this.FilePath), "LOG", DateTime.Now.Year.ToString().PadLeft(4, '0') + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0')) + Path.DirectorySeparatorChar;

                            if (!Directory.Exists(strPathLog))
                            {
                                Directory.CreateDirectory(strPathLog);
                            }

                            string newSource = strPathLog + Path.GetFileName(FilePath);

                            int seq = 0;
                            while (File.Exists(newSource))
                            {
                                newSource = strPathLog + Path.GetFileNameWithoutExtension(FilePath) + "(" + seq.ToString().Trim() + ")" + Path.GetExtension(FilePath);
                                seq++;
                            }

                            if (!File.Exists(newSource) && File.Exists(FilePath))
                            {
                                File.Move(FilePath, newSource);
                            }

                            if (File.Exists(Path.ChangeExtension(FilePath, ".success")))
                            {
                                File.Move(Path.ChangeExtension(FilePath, ".success"), Path.ChangeExtension(newSource, ".success"));
                            }

                            if (File.Exists(Path.ChangeExtension(FilePath, ".upl")))
                            {
                                File.Move(Path.ChangeExtension(FilePath, ".upl"), Path.ChangeExtension(newSource, ".upl"));
                            }

                            GenerateLog(newSource);

                            //Enviar a notificação
                            pipe.SendTransmissionNotification(string.Format("Documento de {0} da aplicação {1}, {2}!", GetFileSizeExpression(fileSizeLength), this.AppAlias, "transferência abortada, upload excedeu o número de tentativas"));

                        }
                        else
                        {

                            sflcError = (sflcError == null ? "" : sflcError) + msg + (attempt > System.Convert.ToInt32(this.MaxAttempts) ? " Transferência abortada, upload excedeu o número de tentativas." : "");

                            sflc.writeINIValue("DOCUMENT", "ATTEMPT", attempt.ToString(), fileControl);
                            sflc.writeINIValue("DOCUMENT", "ABORTEDDT", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), fileControl);
                            sflc.writeINIValue("SERVER", "ERROR", sflcError.Replace(Environment.NewLine, " "), fileControl);

                            if (!string.Equals(docStatus, "TRANSMITED", StringComparison.CurrentCultureIgnoreCase))
                            {
                                //Enviar a notificação
                                pipe.SendTransmissionNotification(string.Format("Documento de {0} da aplicação {1}, {2}!", GetFileSizeExpression(fileSizeLength), this.AppAlias, "encaminhado para uma nova tentativa de upload"));
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Global.RegisterEvent(ex);
            }
            finally
            {
                sflc = null;
            }
        }

        internal void FinishFile()
        {
            try
            {
                lock (fileLock)
                {
                    string fileControl = Path.ChangeExtension(FilePath, ".upl");
                    long fileSize = new FileInfo(FilePath).Length;

                    FenbetoFileControl.FileControl sflc = new FenbetoFileControl.FileControl();
                    sflc.writeINIValue("DOCUMENT", "LASTBUFFER", fileSize.ToString(), fileControl);
                    sflc.writeINIValue("DOCUMENT", "TRANSMITEDENDDT", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), fileControl);

                    byte[] content;
                    using (System.IO.FileStream sourceReader = new System.IO.FileStream(fileControl, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        int sourceReaderLength = (int)sourceReader.Length;
                        content = new byte[sourceReaderLength];
                        sourceReader.Read(content, 0, sourceReaderLength);
                        sourceReader.Close();
                    }

                    //Inicializar o WS
                    BelnoDor.FenbetoWebServiceUpload.Upload upload = new FenbetoWebServiceUpload.Upload();
                    upload.Url = this.Url;

                    //Passar o proxy
                    if (!string.IsNullOrEmpty(Global.ProxyHost) && Global.ProxyPort != 0)
                    {
                        WebProxy proxy = new WebProxy(Global.ProxyHost, Global.ProxyPort);
                        proxy.BypassProxyOnLocal = Global.ProxyByPassOnLocal;
                        upload.Proxy = proxy;
                    }
                    else
                    {
                        //Utilizar o proxy existente, já que não foi configurado nenhum de acordo com a aplicação.
                        upload.Proxy = WebRequest.DefaultWebProxy;
                    }

                    if (NetworkAvaible)
                    {
                        int milliseconds = 180000;
                        int.TryParse(System.Configuration.ConfigurationManager.AppSettings["TimeoutFileClosing"], out milliseconds);
                        upload.Timeout = milliseconds;

                        bool response = upload.Completed(Protocol + @"\" + Protocol + ".XML", Protocol, HashCode,
                            content, this.IndId, this.Identifier, this.AppId, this.Workstation, DateTime.Parse(this.EndDocumentDt, CultureInfo.GetCultureInfo("pt-BR")), this.Filesize, this.MaxAttempts, this.Url, this.ClosureUserName, Path.GetDirectoryName(this.FilePath));

                        string docStatus = response ? "TRANSMITED" : "ERROR";
                        sflc.writeINIValue("DOCUMENT", "STATUS", docStatus, fileControl);

                        if (!response)
                        {
                            string sucessFile = Path.ChangeExtension(FilePath, ".success");
                            if (File.Exists(sucessFile))
                            {
                                File.Delete(sucessFile);
                            }

                            throw new Exception("Erro ao enviar arquivo - hashcode inválido.");
                        }
                        else
                        {
                            if (docStatus.Equals("TRANSMITED", StringComparison.CurrentCultureIgnoreCase))
                            {
                                //Enviar a notificação
                                Fenbeto.EContent.Systray.Helper.PipeClient pipe = new Fenbeto.EContent.Systray.Helper.PipeClient();
                                pipe.SendTransmissionNotification(string.Format("Documento de {0} da aplicação {1}, {2}!", GetFileSizeExpression(fileSize), this.AppAlias, "transferido com sucesso"));

                            }

                        }


                        //Tentar excluir algumas vezes antes de finalizar.
                        int attempt = 0;
                        DirectoryInfo directoryInfo = new DirectoryInfo(this.FilePath);
                        while (!DeleteFile(directoryInfo.FullName) && attempt < 3)
                        {
                            System.Threading.Thread.Sleep(1000);
                            attempt++;
                        }

                        GenerateLog(this.FilePath);

                        Global.ProcessingFiles.Remove(this.FilePath);
                    }
                }
            }
            catch (Exception ex)
            {

                //Se existe conexão de internet registra a falha em tratamento
                if (NetworkAvaible)
                {
                    Global.AddEventViewer(ex);
                    this.SetErrorControl(ex.ToString());
                    Global.ProcessingFiles.Remove(this.FilePath);
                }
            }
        }
        internal void StartTransmission()
        {
            //Inicializar o WS
            BelnoDor.FenbetoWebServiceUpload.Upload upload = new FenbetoWebServiceUpload.Upload();
            upload.Url = this.Url;

            //Passar o proxy
            if (!string.IsNullOrEmpty(Global.ProxyHost) && Global.ProxyPort != 0)
            {
                WebProxy proxy = new WebProxy(Global.ProxyHost, Global.ProxyPort);
                proxy.BypassProxyOnLocal = Global.ProxyByPassOnLocal;
                upload.Proxy = proxy;
            }
            else
            {
                //Utilizar o proxy existente, já que não foi configurado nenhum de acordo com a aplicação.
                upload.Proxy = WebRequest.DefaultWebProxy;
            }

            if (NetworkAvaible)
            {
                upload.StartTransmission(this.Protocol);
            }

        }
        private string GetFileSizeExpression(long fileSizeLength)
        {
            string resultExpression = fileSizeLength.ToString();
            if (fileSizeLength >= 1073741824L)
            {
                resultExpression = string.Format("{0} Gb", (long)(fileSizeLength >> 30));
            }
            else
            {
                if (fileSizeLength >= 1048576L)
                {
                    resultExpression = string.Format("{0} Mb", (long)(fileSizeLength >> 20));
                }
                else
                {
                    if (fileSizeLength >= 1024L)
                    {
                        resultExpression = string.Format("{0} Kb", (long)(fileSizeLength >> 10));
                    }
                }
            }
            return resultExpression;
        }

    }
}
