using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TWAINWorkingGroupToolkit;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    // Escolha do scanner (fonte TWAIN) e sua configuração
    public class SelectScanner : Form
    {
        private readonly ListBox listScanners = new ListBox { Dock = DockStyle.Fill };
        private TWAINCSToolkit twainToolKit;
        private string[] drivers = new string[0];

        public string ScannerSelected { get; private set; }

        public string StatusResult { get; private set; }

        public SelectScanner()
        {
            Text = "Select scanner";
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            Controls.Add(listScanners);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public List<string> OpenSelectSource(TWAINCSToolkit twainCSToolkit, string[] parsedDriver, string defaultDriver, string sourceCapture)
        {
            twainToolKit = twainCSToolkit;
            drivers = parsedDriver;
            List<string> names = parsedDriver.Select(x => TWAINCSToolkit.CsvParse(x)[11]).ToList();
            listScanners.Items.AddRange(names.ToArray());
            listScanners.SelectedItem = sourceCapture ?? TWAINCSToolkit.CsvParse(defaultDriver)[11];
            if (ShowDialog() == DialogResult.OK && listScanners.SelectedItem != null)
            {
                ScannerSelected = listScanners.SelectedItem.ToString();
                StatusResult = "success";
            }
            else
            {
                StatusResult = "canceled";
            }
            return names;
        }

        public void SetScanner(string scanner)
        {
            StatusResult = Open(scanner, drivers, twainToolKit) ? "success" : "notconnectscanner";
        }

        public string OpenScannerConfig(string scanner, string[] parsedDriver, TWAINCSToolkit twainCSToolkit, bool openConnect)
        {
            try
            {
                if (openConnect && !Open(scanner, parsedDriver, twainCSToolkit))
                    return "notconnectscanner";
                string argument = "1,0", value = "";
                twainCSToolkit.Send("DG_CONTROL", "DAT_USERINTERFACE", "MSG_ENABLEDSUIONLY", ref argument, ref value);
                return "success";
            }
            catch (Exception)
            {
                return "operationerror";
            }
        }

        public string SaveSnapShot(TWAINCSToolkit twainCSToolkit)
        {
            string snapshot = "", value = "";
            twainCSToolkit.Send("DG_CONTROL", "DAT_CUSTOMDSDATA", "MSG_GET", ref snapshot, ref value);
            return snapshot;
        }

        public string LoadSnapShot(string snapshot, string scanner, string[] parsedDriver, bool openConnect, TWAINCSToolkit twainCSToolkit)
        {
            if (openConnect && !Open(scanner, parsedDriver, twainCSToolkit))
                return "notconnectscanner";
            if (!string.IsNullOrEmpty(snapshot))
                twainCSToolkit.RestoreSnapshot(snapshot);
            return "SUCCESS";
        }

        private static bool Open(string scanner, string[] parsedDriver, TWAINCSToolkit twainCSToolkit)
        {
            string identity = parsedDriver.FirstOrDefault(x => string.Equals(TWAINCSToolkit.CsvParse(x)[11], scanner, StringComparison.CurrentCultureIgnoreCase));
            string value = "";
            return identity != null && twainCSToolkit.Send("DG_CONTROL", "DAT_IDENTITY", "MSG_OPENDS", ref identity, ref value) == TWAINCSToolkit.STS.SUCCESS;
        }
    }
}
