using System;
using System.IO;
using System.Threading.Tasks;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        public string DownloadToEdit(string urlServer, int indexId, int fileId, int applicationId, string applicationCode, bool isVersion, string userToken, string action) => NotSupported(nameof(DownloadToEdit));

        public string SendFileToDocument(string fullpath, string action) => NotSupported(nameof(SendFileToDocument));

        public string IsEditing(string fullpath) => NotSupported(nameof(IsEditing));

        public string ClearEditingFiles(string fullpath) => NotSupported(nameof(ClearEditingFiles));

        public string IsRefreshFiles(string fileAlias) => NotSupported(nameof(IsRefreshFiles));

        public string IsBeingEdited(string fileAlias) => NotSupported(nameof(IsBeingEdited));

        public string BPMSign(string baseURL, string token, int CodFlowExecute, int CodFlowExecuteTask, string FilePaths) => NotSupported(nameof(BPMSign));

        public string BPMSignV4(string baseURL, string token, int CodFlowExecute, int CodFlowExecuteTask, string FilePaths) => NotSupported(nameof(BPMSignV4));
    }
}
