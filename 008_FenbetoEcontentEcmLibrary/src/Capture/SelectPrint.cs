using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    // Escolha da impressora
    public class SelectPrint : Form
    {
        private readonly ListBox listPrinters = new ListBox { Dock = DockStyle.Fill };

        public string SelectedPrinterName { get; private set; }

        public SelectPrint()
        {
            Text = "Select printer";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(listPrinters);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public List<string> OpenSelectPrint()
        {
            List<string> printers = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            listPrinters.Items.AddRange(printers.ToArray());
            listPrinters.SelectedItem = new PrinterSettings().PrinterName;
            if (ShowDialog() == DialogResult.OK && listPrinters.SelectedItem != null)
                SelectedPrinterName = listPrinters.SelectedItem.ToString();
            return printers;
        }
    }
}
