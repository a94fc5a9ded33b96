using System.Windows.Forms;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    // Janela dona do diálogo de escolha dos arquivos a importar
    public class SelectFileForm : Form
    {
        public string[] ShowSelectFileDialog(bool multiSelect)
        {
            using (var dialog = new OpenFileDialog { Multiselect = multiSelect })
            {
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileNames : new string[0];
            }
        }
    }
}
