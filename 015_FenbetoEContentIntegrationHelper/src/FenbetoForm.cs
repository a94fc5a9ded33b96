/*
 * Base form that draws the bundled logo in the bottom-right corner of each screen and offers
 * shared handlers for unhandled errors and help. Subclasses opt out of the logo by overriding
 * HasBackgroundImage to false. Errors go to the event log before the user sees a message box.
 */
using Fenbeto.EContent.Integration.Properties;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Fenbeto.EContent.Integration.Helper
{
    public class FenbetoForm : Form
    {
        private Image BackgroundImage;

        /// <summary>
        /// The base constructor reads this, so an override runs before the derived constructor body
        /// and must not rely on derived fields.
        /// </summary>
        protected virtual bool HasBackgroundImage { get { return true; } }

        public FenbetoForm()
        {
            if (!HasBackgroundImage)
                return;

            BackgroundImage = Resources.Logo_fenbeto;

            DoubleBuffered = true;
            // Forces a full repaint on resize so the logo moves with the corner instead of leaving
            // stale copies.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            if (!HasBackgroundImage)
                return;

            //Desenha a logo no canto inferior direito de todas as telas.
            Rectangle destiny = new System.Drawing.Rectangle(ClientSize.Width - BackgroundImage.Width, ClientSize.Height - BackgroundImage.Height, BackgroundImage.Width, BackgroundImage.Height);
            // For an 800x600 client and a 120x40 logo, the image is drawn at (680, 560).
            e.Graphics.DrawImage(BackgroundImage, destiny);
        }

        public void UnhandledThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
        {
            HandleUnhandledException(e.Exception);
        }

        public void HandleUnhandledException(Exception e)
        {
            var message = "HandleUnhandledException - Erro não tratado" + Environment.NewLine + "Data e Hora: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + Environment.NewLine + "Mensagem: " + e.Message + Environment.NewLine + "Exception: " + e.ToString();
            var log = new EventLogHelper();
            log.Write(message);

            MessageBox.Show("Um erro ocorreu e um arquivo de log foi gravado." + Environment.NewLine + "Caso o problema persista, entre em contato com o suporte.",
                "Zeev Docs",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        public void OpenWikiForHelp()
        {
            string link = ConfigurationManager.AppSettings["WikiAddress"] != null ? ConfigurationManager.AppSettings["WikiAddress"].ToString() : null;
            // A missing or empty WikiAddress setting stops here with a notice.
            if (string.IsNullOrEmpty(link))
            {
                MessageBox.Show("Não existe um servidor de ajuda configurado.", "Zeev Docs", MessageBoxButtons.OK);
                return;
            }
            Process.Start(link);
        }
    }
}
