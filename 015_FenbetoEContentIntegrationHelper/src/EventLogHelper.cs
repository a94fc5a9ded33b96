using System;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using SolraFen;

namespace Fenbeto.EContent.Integration.Helper
{
    public class EventLogHelper
    {
        public void Write(string message)
        {
            // Each message goes to its own file under "Integration Log/year/month/day". Month and
            // day are not zero-padded, so month 3 gives folder "3". File names carry the time to
            // the millisecond, so two writes in the same millisecond share one file.
            SolraFen.ConnectUsers mLogon = new SolraFen.ConnectUsers();

            ////Cria o nome da pasta e seus caminhos
            string pathMyDocuments = Path.Combine(mLogon.GetPathCurrentUser, "Integration Log", DateTime.Now.Year.ToString(),
                                  DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());

            // Verifica se a pasta existe, caso não crie
            try
            {
                if (!Directory.Exists(pathMyDocuments))
                {
                    Directory.CreateDirectory(pathMyDocuments);
                }

                // Caso exista a chave de exibição do local do Log exibe a mensagem
                if (ConfigurationManager.AppSettings["ShowLogPath"] != null
                            ? Convert.ToBoolean(ConfigurationManager.AppSettings["ShowLogPath"].ToString())
                            : false)
                {
                    MessageBox.Show(pathMyDocuments);
                }

                string fileName = string.Format("{0}.txt", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                //Grava os dados informados
                File.WriteAllText(Path.Combine(pathMyDocuments , fileName), message);
            }
            catch(IOException ioe)
            {
                // Only IOException is wrapped with the folder path. Other exceptions, such as
                // denied access, propagate as thrown.
                throw new IOException(String.Format("Erro ao tentar gravar log na pasta do usuário: ({0})", pathMyDocuments), ioe);
            }
        }
    }
}
