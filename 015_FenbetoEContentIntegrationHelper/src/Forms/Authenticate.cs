using Fenbeto.EContent.Integration.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Fenbeto.EContent.Integration.Forms
{
    /// <summary>
    /// Tela de autenticação de um usuário num servidor eContent (novo servidor ou novo usuário).
    /// </summary>
    public class Authenticate : FenbetoForm
    {
        private readonly AuthenticateDesignHelper helper;
        private readonly TextBox txtServer = new TextBox { Left = 90, Top = 15, Width = 220, Name = "txtServer" };
        private readonly TextBox txtUser = new TextBox { Left = 90, Top = 45, Width = 220, Name = "txtUser" };
        private readonly TextBox txtPassword = new TextBox { Left = 90, Top = 75, Width = 220, Name = "txtPassword", UseSystemPasswordChar = true };

        public string ServerResult { get; private set; }

        public string LoginResult { get; private set; }

        public UserLoggedEntity CreateUser { get; private set; }

        public Authenticate(AuthenticateDesignHelper helper) : this(helper, null)
        {
        }

        public Authenticate(AuthenticateDesignHelper helper, string server)
        {
            this.helper = helper;
            Text = "Zeev Docs - Autenticação";
            ClientSize = new System.Drawing.Size(330, 160);
            txtServer.Text = server;
            txtServer.ReadOnly = !string.IsNullOrEmpty(server);
            var btnLogin = new Button { Text = "Entrar", Left = 150, Top = 110, Name = "btnLogin" };
            var btnCancel = new Button { Text = "Cancelar", Left = 235, Top = 110, DialogResult = DialogResult.Cancel };
            btnLogin.Click += Login_Click;
            Controls.AddRange(new Control[] { new Label { Text = "Servidor", Left = 10, Top = 18, Width = 75 }, txtServer,
                new Label { Text = "Usuário", Left = 10, Top = 48, Width = 75 }, txtUser, new Label { Text = "Senha", Left = 10, Top = 78, Width = 75 }, txtPassword, btnLogin, btnCancel });
            AcceptButton = btnLogin;
            CancelButton = btnCancel;
        }

        private void Login_Click(object sender, EventArgs e)
        {
            var server = AddressHelper.GetVirtualPath(txtServer.Text);
            if (!AddressHelper.IsEContent(server))
            {
                MessageBox.Show("Servidor não encontrado.", "Zeev Docs", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            var result = XElement.Parse(DesktopIntegrationServiceHelper.Authenticate(server, txtUser.Text, txtPassword.Text));
            if (result.Name == "error")
            {
                MessageBox.Show(result.Value, "Zeev Docs", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            var user = DesktopIntegrationServiceHelper.GetUserUserLoggedEntity(server, result.Element("token").Value);
            helper.Integration.SaveAuthentication(server, user, txtUser.Text, null, null, null, true);

            ServerResult = server;
            LoginResult = txtUser.Text;
            CreateUser = user;
            DialogResult = DialogResult.OK;
        }
    }
}
