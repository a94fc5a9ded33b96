using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        // O arquivo do servidor (DesktopIntegration DownloadEdit) vai para a pasta de edição do usuário, "Zeev Docs\Edit\<aplicação>\<documento>\<arquivo>"; o serviço só dá o conteúdo
        public string DownloadToEdit(string urlServer, int indexId, int fileId, int applicationId, string applicationCode, bool isVersion, string userToken, string action)
        {
            string editRoot = Path.GetFullPath(Path.Combine(connectedUser.GetDirectoryUser(false), "Edit"));
            string editDir = Path.GetFullPath(Path.Combine(editRoot, applicationCode, indexId.ToString()));
            if (!editDir.StartsWith(editRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid application code.", nameof(applicationCode));
            string path = Path.Combine(Directory.CreateDirectory(editDir).FullName, fileId.ToString());
            File.WriteAllBytes(path, Fenbeto.EContent.Integration.Helper.DesktopIntegrationServiceHelper.DownloadEdit(urlServer, fileId, applicationId, applicationCode));
            return JsonConvert.SerializeObject(new { status = "success", path });
        }

        public string SendFileToDocument(string fullpath, string action) => NotSupported(nameof(SendFileToDocument));

        public string IsEditing(string fullpath) => NotSupported(nameof(IsEditing));

        public string ClearEditingFiles(string fullpath) => NotSupported(nameof(ClearEditingFiles));

        public string IsRefreshFiles(string fileAlias) => NotSupported(nameof(IsRefreshFiles));

        public string IsBeingEdited(string fileAlias) => NotSupported(nameof(IsBeingEdited));

        public string BPMSign(string baseURL, string token, int CodFlowExecute, int CodFlowExecuteTask, string FilePaths) => NotSupported(nameof(BPMSign));

        public string BPMSignV4(string baseURL, string token, int CodFlowExecute, int CodFlowExecuteTask, string FilePaths) => NotSupported(nameof(BPMSignV4));
    }
}
