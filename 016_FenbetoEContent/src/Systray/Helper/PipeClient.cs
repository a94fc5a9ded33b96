/*
 * Sends single text lines to the pipe named TransmissionNotification on the local machine, where
 * PipeServer reads one line per connection. Each call opens a new connection, writes one line and
 * closes it. Any failure is caught, kept in PipeException and reported as false.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace Fenbeto.EContent.Systray.Helper
{
	public class PipeClient
    {

        /// <summary>
        /// Holds the exception from the latest failed send; a later successful send does not clear
        /// it.
        /// </summary>
        public Exception PipeException { get; set; }

        public bool SendTransmissionNotification(string message)
        {
            var sucess = false;
            try
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(Environment.MachineName, "TransmissionNotification", PipeDirection.Out, PipeOptions.Asynchronous))
                {
                    // Throws TimeoutException if no server instance is free within 3000 ms, and
                    // that ends up in PipeException.
                    pipeClient.Connect(3000);
                    using (StreamWriter sw = new StreamWriter(pipeClient))
                    {
                        sw.AutoFlush = true;
                        pipeClient.WaitForPipeDrain();
                        sw.WriteLine(message);

                    }
                }

                sucess = true;
            }
            catch (Exception ex)
            {
                this.PipeException = ex;
                sucess = false;
            }

            return sucess;
        }

        /// <summary>
        /// Uses the same pipe as SendTransmissionNotification, so the server can tell the two apart
        /// only by the message text.
        /// </summary>
        public bool SendIsExecutingNotification(string message)
        {
            var sucess = false;
            try
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(Environment.MachineName, "TransmissionNotification", PipeDirection.Out, PipeOptions.Asynchronous))
                {
                    pipeClient.Connect(3000);
                    using (StreamWriter sw = new StreamWriter(pipeClient))
                    {
                        sw.AutoFlush = true;
                        pipeClient.WaitForPipeDrain();
                        sw.WriteLine(message);

                    }
                }

                sucess = true;
            }
            catch (Exception ex)
            {
                this.PipeException = ex;
                sucess = false;
            }

            return sucess;
        }
    }
}
