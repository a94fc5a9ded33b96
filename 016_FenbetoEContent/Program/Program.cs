using Fenbeto.EContent.Integration.Helper;
using Fenbeto.EContent.Systray.Helper;
using System;
using System.Configuration;
using System.Drawing;
using System.ServiceModel;
using System.ServiceModel.Web;
using Fenbeto.EContent.Systray.Helper.Intercaces;
using System.Threading;
using System.Windows.Forms;

namespace Fenbeto.EContent.Systray
{
    /// <summary>
    /// Fenbeto.EContent.Systray.exe: ícone na bandeja (conforme a preferência do usuário), avisos de transmissão recebidos
    /// pelo pipe "TransmissionNotification", recarga das preferências pelo pipe "ReloadConfiguration" e reconstrução dos
    /// documentos cujo encerramento foi interrompido.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Text = "Zeev Docs", Visible = new IntegrationConfigurationHelper().Preference.ShowSystray };
            notifyIcon.ContextMenu = new ContextMenu(new[] { new MenuItem("Sair", (s, e) => Application.Exit()) });
            var context = new WindowsFormsSynchronizationContext();

            var pipeServer = new PipeServer();
            pipeServer.PipeCallback += (title, message) => context.Post(_ =>
            {
                Console.WriteLine(title + ": " + message);
                notifyIcon.ShowBalloonTip(5000, title, message, ToolTipIcon.Info);
            }, null);
            pipeServer.PipeCallbackReload += () => context.Post(_ =>
            {
                notifyIcon.Visible = new IntegrationConfigurationHelper().Preference.ShowSystray;
                Console.WriteLine("Zeev Docs: preferências recarregadas, ícone " + (notifyIcon.Visible ? "visível" : "oculto"));
            }, null);
            pipeServer.InitializePipes();

            var restructure = new RestructureHelper(int.Parse(ConfigurationManager.AppSettings["WaitDocEndProcess"]));
            var verify = new Thread(restructure.VerifyDocumentSituation) { IsBackground = true };
            verify.Start();
            // serviço REST local da captura (ICloudCapture), na porta CloudCapturePort; o formulário oculto dá ao TWAIN a thread da interface
            var captureForm = new Form();
            var captureHandle = captureForm.Handle;
            var cloudCapture = new WebServiceHost(new Helper.CloudCapture(captureForm), new Uri("http://127.0.0.1:" + ConfigurationManager.AppSettings["CloudCapturePort"] + "/"));
            cloudCapture.AddServiceEndpoint(typeof(ICloudCapture), new WebHttpBinding(), "");
            cloudCapture.Open();
            Application.ApplicationExit += (s, e) =>
            {
                cloudCapture.Close();
                restructure.EventX.Set();
                verify.Join();
                notifyIcon.Dispose();
            };
            Console.WriteLine("Zeev Docs: bandeja iniciada");
            Application.Run();
        }
    }
}
