/*
 * Listens on two named pipes from background threads and turns each incoming connection into an
 * event. One loop raises PipeCallbackReload after every connection to ReloadConfiguration. The
 * other reads a line from TransmissionNotification and raises PipeCallback with a fixed title
 * until the line endpipe arrives.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Fenbeto.EContent.Systray.Helper
{
	internal class PipeServer
	{
		public event PipeCallbackMessage PipeCallback;

		public event PipeCallbackReloadConfiguration PipeCallbackReload;

		/// <summary>
		/// Maximum server instances per pipe name; with 1, a second client waits until the loop
		/// creates the next server.
		/// </summary>
		private static int NumThreads = 1;

		private bool ShowMessage { get; set; }

		public void InitializePipes()
		{
			var thread = new Thread(() =>
			{
				ReloadConfiguration();
			})
			{
				IsBackground = true
			};

			thread.Start();

			var thread2 = new Thread(() =>
			{
				ServerThread("TransmissionNotification", "Transmissão de documento");
			})
			{
				IsBackground = true
			};

			thread2.Start();
		}

		private void ReloadConfiguration()
		{
			while (true)
			{
				using (NamedPipeServerStream pipeServer = new NamedPipeServerStream("ReloadConfiguration", PipeDirection.In, NumThreads))
				{
					pipeServer.WaitForConnection();

					using (StreamReader sr = new StreamReader(pipeServer))
					{
						// The line's content is discarded; the connection alone triggers the
						// reload.
						sr.ReadLine();

						pipeServer.Close();
					}
				}

				this.PipeCallbackReload();
			}
		}

		private void ServerThread(string pipeName, string title)
		{
			this.ShowMessage = true;

			while (this.ShowMessage)
			{
				var read = "";

				using (NamedPipeServerStream pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, NumThreads))
				{
					pipeServer.WaitForConnection();

					using (StreamReader sr = new StreamReader(pipeServer))
					{
						read = sr.ReadLine();
						pipeServer.Close();
					}
				}

				// Case is ignored, so ENDPIPE also stops the loop, and no event is raised for it.
				if (string.Equals("endpipe", read, StringComparison.CurrentCultureIgnoreCase))
				{
					this.ShowMessage = false;
				}
				else
				{
					this.PipeCallback(title, read);
				}
			}
		}
	}
}
