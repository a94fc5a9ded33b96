using Fenbeto.EContent.Integration.Helper;
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Fenbeto.EContent.Integration.Forms
{
    /// <summary>
    /// Lista as aplicações que o servidor libera ao usuário (página applicationlist.aspx) para a escolha de uma.
    /// </summary>
    public class ApplicationList : FenbetoForm
    {
        private readonly ListBox lstApplications = new ListBox { Left = 10, Top = 10, Width = 300, Height = 150, Name = "lstApplications", DisplayMember = "Value" };

        public int ApplicationId { get; private set; }

        public string ApplicationCode { get; private set; }

        public string ApplicationAlias { get; private set; }

        public ApplicationList(string url, string token)
        {
            Text = "Zeev Docs - Aplicações";
            ClientSize = new System.Drawing.Size(320, 210);
            var btnOk = new Button { Text = "OK", Left = 235, Top = 170, Name = "btnOk" };
            btnOk.Click += Ok_Click;
            Controls.AddRange(new Control[] { lstApplications, btnOk });
            AcceptButton = btnOk;

            var xml = new WebClient { Encoding = System.Text.Encoding.UTF8 }
                .DownloadString(AddressHelper.GetVirtualPath(url) + "?token=" + Uri.EscapeDataString(token));
            foreach (var application in XElement.Parse(xml).Elements("application"))
                lstApplications.Items.Add(new ListItem(application));
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            var application = lstApplications.SelectedItem as ListItem;
            if (application != null)
            {
                ApplicationId = Convert.ToInt32(application.Application.Attribute("id").Value);
                ApplicationCode = application.Application.Attribute("code").Value;
                ApplicationAlias = application.Application.Attribute("alias").Value;
            }
            DialogResult = DialogResult.OK;
        }

        private class ListItem
        {
            public XElement Application { get; }

            public string Value => Application.Attribute("alias").Value;

            public ListItem(XElement application)
            {
                Application = application;
            }
        }
    }
}
