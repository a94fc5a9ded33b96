using Fenbeto.EContent.Integration.Helper;
using System.Diagnostics;
using System.Windows.Forms;

namespace Fenbeto.EContent.Integration.Forms
{
    /// <summary>
    /// Aviso de versão do servidor, com o endereço da atualização.
    /// </summary>
    public class UpdateMessage : FenbetoForm
    {
        public UpdateMessage(string message, string url)
        {
            Text = "Zeev Docs - Atualização";
            ClientSize = new System.Drawing.Size(330, 130);
            var link = new LinkLabel { Text = url, Left = 10, Top = 60, Width = 310 };
            link.LinkClicked += (sender, e) => Process.Start(url);
            Controls.AddRange(new Control[] { new Label { Text = message, Left = 10, Top = 10, Width = 310, Height = 45 }, link,
                new Button { Text = "OK", Left = 245, Top = 95, DialogResult = DialogResult.OK } });
        }
    }
}
