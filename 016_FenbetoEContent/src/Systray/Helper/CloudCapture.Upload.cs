using System;
using System.IO;
using System.Threading.Tasks;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        public string GetScannerInfo(bool onlySupported, string scanner) => NotSupported(nameof(GetScannerInfo));

        public string GetSystemInfo() => NotSupported(nameof(GetSystemInfo));

        public string VerifyUploadQueue() => NotSupported(nameof(VerifyUploadQueue));

        public string GetUploadQueue() => NotSupported(nameof(GetUploadQueue));

        public string GetUploadHistoryDate() => NotSupported(nameof(GetUploadHistoryDate));

        public string GetUploadHistory(string path) => NotSupported(nameof(GetUploadHistory));

        public string DeleteUploadFile(string filePath, string protocol) => NotSupported(nameof(DeleteUploadFile));

        public string DeleteUploadFilePool(string filePath, string protocol, string appId, string appCode, string appAlias, string source, string identifier, string indId, string closeUserId, string closeUserName, string closeDate, string urlServer, string station, string fileSize, string fileName, string deleteUserId, string deleteUserLogin) => NotSupported(nameof(DeleteUploadFilePool));

        public string RetransmitUpload(string protocol, string filePath, string historyPath) => NotSupported(nameof(RetransmitUpload));
    }
}
