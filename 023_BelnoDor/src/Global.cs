using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;

namespace BelnoDor
{
    internal static class Global
    {
        internal static System.Timers.Timer TimerPeriod;
        internal static object lockObject;

        //EventLog conf fields
        internal static int NumberOfEventsAdded;
        internal static DateTime DateOfLastEventAdded;
        internal static string EventLogSource;
        internal static string EventLogName;
        internal static string EventEntryFormat;

        /// <summary>
        /// Retorna ou define o número de arquivos enviados.
        /// </summary>
        internal static int FilesToTransfer { get; set; }
        internal static int CycleCount { get; set; }
        internal static List<string> PathsEndDocument { get; set; }
        internal static Semaphore ThreadSemaphore { get; set; }
        internal static DateTime DateOfLastActionsSyncronization { get; set; }
        internal static List<string> ProcessingFiles { get; set; }
        /// <summary>
        /// Endereço do Proxy Server configurado
        /// </summary>
        internal static string ProxyHost { get; set; }
        /// <summary>
        /// Porta do Proxy Server configurado
        /// </summary>
        internal static int ProxyPort { get; set; }
        /// <summary>
        /// Define se não deseja utilizar o proxy para chamadas internas a rede (não vai passar pelo Proxy Server)
        /// </summary>
        internal static bool ProxyByPassOnLocal { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        static Global()
        {
            EventLogSource = "FENBETO Upload Service";
            EventLogName = "e-Content";
            EventEntryFormat = "FENBETO Upload Service: {0}";

            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificationHandler);

            // Initialize the global variables.
            PathsEndDocument = new List<string>();
            ProcessingFiles = new List<string>();

            // Initialize the semaphore global object to null.
            ThreadSemaphore = null;
            FilesToTransfer = 0;
            lockObject = new object();
            CycleCount = 0;
        }

        private static bool CertificationHandler(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors error)
        {
            return error == SslPolicyErrors.None;
        }
        private static void CreateSource()
        {
            try
            {
                string SourceString = Global.EventLogSource;
                if (!System.Diagnostics.EventLog.SourceExists(SourceString))
                {
                    System.Diagnostics.EventLog.CreateEventSource(SourceString, Global.EventLogName);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        internal static void RegisterEvent(Exception ex)
        {
            try
            {
                CreateSource();

                using (System.Diagnostics.EventLog e = new System.Diagnostics.EventLog())
                {
                    e.Source = Global.EventLogSource;
                    e.WriteEntry(string.Format(CultureInfo.CurrentCulture, Global.EventEntryFormat, ex.ToString()), System.Diagnostics.EventLogEntryType.Warning);
                }
            }
            catch (Exception)
            {
                //A aplicação não gera qq tipo de alerta, caso queria gerar a informação no log, pegar ex.Message.
            }
        }
        internal static void AddEventViewer(string message)
        {
            try
            {
                CreateSource();

                using (System.Diagnostics.EventLog e = new System.Diagnostics.EventLog())
                {
                    e.Source = Global.EventLogSource;
                    e.WriteEntry(string.Format(CultureInfo.CurrentCulture, Global.EventEntryFormat, message), System.Diagnostics.EventLogEntryType.Information);
                }
            }
            catch (Exception)
            {
                //A aplicação não gera qq tipo de alerta, caso queria gerar a informação no log, pegar ex.Message.
            }
        }

        internal static void AddEventViewer(Exception exception)
        {
            try
            {
                if (NumberOfEventsAdded >= 20)
                {
                    if (DateOfLastEventAdded.AddHours(2) > DateTime.Now)
                    {
                        return;
                    }

                    NumberOfEventsAdded = 0;
                }

                RegisterEvent(exception);
                NumberOfEventsAdded++;
                DateOfLastEventAdded = System.DateTime.Now;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        internal static string GetHashCodeFromFile(string pathFile)
        {
            string ret = "";

            //Ler arquivo de 9999999 em 9999999
            int bufferLength = 9999999;

            int index;
            long fileOffset = 0;
            int bytesProcessed;

            //Ler string de 9999999 em 9999999
            int maxSize = 9999999;
            byte[] buffer;
            string stringBuffer;
            int lengthToRead;
            int lengthRead = 0;

            //Arquivo não existe
            if (File.Exists(pathFile) == false)
            {
                return null;
            }

            //Gerar código hash para o arquivo
            try
            {
                long fileLength;
                do
                {
                    //Copia do arquivo para a memória
                    using (FileStream sourceReader = new FileStream(pathFile, FileMode.Open, FileAccess.Read))
                    {
                        fileLength = sourceReader.Length;
                        bytesProcessed = (int)((fileLength - fileOffset) < bufferLength ? (fileLength - fileOffset) : bufferLength);
                        buffer = new byte[bytesProcessed];
                        sourceReader.Position = fileOffset;
                        sourceReader.Read(buffer, 0, bytesProcessed);
                        sourceReader.Close();
                    }

                    lengthRead = 0;
                    do
                    {

                        lengthToRead = (buffer.Length - lengthRead) < maxSize ? (buffer.Length - lengthRead) : maxSize;
                        stringBuffer = Encoding.UTF8.GetString(buffer, lengthRead, lengthToRead);
                        ret += stringBuffer.GetHashCode().ToString();

                        lengthRead += lengthToRead;
                        stringBuffer = null;

                    } while (lengthRead < buffer.Length);

                    fileOffset += bytesProcessed;
                    buffer = null;

                } while (fileOffset < fileLength);
            }
            catch (Exception ex)
            {
                ret = null;
                RegisterEvent(ex);
            }
            finally
            {
                stringBuffer = null;
                buffer = null;
            }

            if (!string.IsNullOrEmpty(ret))
            {
                return ret.GetHashCode().ToString();
            }

            return null;
        }

        internal static void StartCycle()
        {
            TimerPeriod.Stop();
        }

        //Reinicia o TimerPeriod
        internal static void EndCycle()
        {
            TimerPeriod.Start();
        }

        internal static void NotifySent()
        {
            lock (lockObject)
            {
                FilesToTransfer--;

                if (FilesToTransfer == 0)
                {
                    EndCycle();
                }
            }
        }
    }
}
