using Fenbeto.EContent.Integration.Helper;
using Fenbeto.EContent.Integration.Helper.Enums;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Fenbeto.EContent.Integration
{
    /// <summary>
    /// Fenbeto.EContent.Integration.exe [/send "arquivo1" "arquivo2" ...]: escolhe servidor, usuário e aplicação e
    /// encerra os arquivos como documentos (arquivos de transmissão).
    /// </summary>
    public class Program : FenbetoForm
    {
        private readonly ComboBox cboServer = new ComboBox { Left = 90, Top = 15, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, Name = "cboServer" };
        private readonly ComboBox cboUser = new ComboBox { Left = 90, Top = 45, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, Name = "cboUser" };
        private readonly ComboBox cboApplication = new ComboBox { Left = 90, Top = 75, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, Name = "cboApplication" };
        private readonly Label lblStatus = new Label { Left = 315, Top = 18, Width = 60, Name = "lblStatus" };
        private readonly Label lblVerify = new Label { Left = 315, Top = 18, Width = 60, Text = "..." };
        private readonly Button btnSend = new Button { Left = 235, Top = 110, Text = "Enviar", Name = "btnSend" };
        private readonly AuthenticateDesignHelper helper;
        private readonly string[] files;

        public Program(string[] files)
        {
            this.files = files;
            Text = "Zeev Docs - Enviar arquivos";
            ClientSize = new System.Drawing.Size(390, 190);
            Controls.AddRange(new Control[] { new Label { Text = "Servidor", Left = 10, Top = 18, Width = 75 }, cboServer, new Label { Text = "Usuário", Left = 10, Top = 48, Width = 75 }, cboUser,
                new Label { Text = "Aplicação", Left = 10, Top = 78, Width = 75 }, cboApplication, lblStatus, lblVerify, btnSend });
            helper = new AuthenticateDesignHelper(cboServer, cboUser, cboApplication, lblStatus, lblVerify, btnSend, Cursor);
            cboServer.SelectedIndexChanged += helper.ServerAddress_SelectedIndexChanged;
            cboUser.SelectedIndexChanged += helper.UserLogon_SelectedIndexChanged;
            cboApplication.SelectedIndexChanged += helper.ApplicationList_SelectedIndexChanged;
            btnSend.Enabled = files.Length > 0;
            btnSend.Click += Send_Click;
        }

        private void Send_Click(object sender, EventArgs e)
        {
            if (cboUser.SelectedItem == null || cboApplication.SelectedItem == null || helper.DeniedAccessUser)
                return;
            string server = cboServer.Text, user = cboUser.Text;
            var pool = helper.Integration.GetApplicationPool(server, user);
            var isPool = cboApplication.Text == "Meus Documentos (Pool)" && pool != null;
            DocumentHelper.EndDocument(new IndexFieldDataCollection(), files, server, user, helper.Integration.GetUserId(server, user),
                isPool ? pool.Id : helper.ApplicationId, isPool ? pool.Code : helper.ApplicationCode, isPool ? pool.Alias : helper.ApplicationAlias,
                null, Source.Windows, true, isPool);
            helper.Integration.SaveDefault(server, user, isPool ? pool.Code : helper.ApplicationCode);
            Close();
        }

        [STAThread]
        static void Main(string[] args)
        {
            var files = args.Length > 0 && args[0].ToLowerInvariant() == "/send" ? args.Skip(1).ToArray() : new string[0];
            var form = new Program(files);
            Application.ThreadException += form.UnhandledThreadExceptionHandler;
            Application.Run(form);
        }
    }
}
