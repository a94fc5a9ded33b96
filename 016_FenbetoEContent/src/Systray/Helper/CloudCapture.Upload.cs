using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SolraFen;
using ZenleNia;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        private readonly ConnectUsers connectedUser = new ConnectUsers();

        // Pasta de transmissão que o Boomerang envia (CustomTransmissionFiles ou "Zeev Docs\TransmissionFiles" do usuário)
        private string TransmissionPath => connectedUser.GetTransmissionFilePath(true);

        // As capacidades do scanner que o CaptureActions carrega (LoadCapabilities) ao criar o controle TWAIN e ao escolher o scanner
        public string GetScannerInfo(bool onlySupported, string scanner) => JsonConvert.SerializeObject(Capture.capabilityCollection.Where(c => c.Supported || !onlySupported), new StringEnumConverter());

        public string GetSystemInfo() => new FileManager().SystemInfo();

        // Move para a fila os XML das pastas de uploadPaths.xml e devolve a pasta da fila
        public string VerifyUploadQueue() => JsonConvert.SerializeObject(new { path = connectedUser.CheckUploadFile(null) });

        public string GetUploadQueue() => connectedUser.GetUploadPoolCollection(TransmissionPath);

        public string GetUploadHistoryDate() => connectedUser.GetUploadHistoryDate(Path.Combine(TransmissionPath, "LOG"));

        // path: a pasta do dia devolvida por GetUploadHistoryDate
        public string GetUploadHistory(string path) => connectedUser.GetUploadHistoryCollection(Path.Combine(path, "fenbetoUploadLog.xml"));

        public string DeleteUploadFile(string filePath, string protocol) { connectedUser.DeleteUploadFileByLog(filePath, protocol, TransmissionPath); return Success(); }

        public string DeleteUploadFilePool(string filePath, string protocol, string appId, string appCode, string appAlias, string source, string identifier, string indId, string closeUserId, string closeUserName, string closeDate, string urlServer, string station, string fileSize, string fileName, string deleteUserId, string deleteUserLogin)
        {
            connectedUser.DeleteUploadFile(filePath, protocol, TransmissionPath, appId, appCode, appAlias, source, identifier, indId, closeUserId, closeUserName, closeDate, urlServer, station, fileSize, fileName, deleteUserId, deleteUserLogin, false);
            return Success();
        }

        public string RetransmitUpload(string protocol, string filePath, string historyPath) { connectedUser.RetransmitUpload(protocol, filePath, historyPath, TransmissionPath); return Success(); }
    }
}
