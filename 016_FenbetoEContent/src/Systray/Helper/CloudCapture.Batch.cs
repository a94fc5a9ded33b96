using System;
using System.IO;
using System.Threading.Tasks;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        public Task<string> ReallocateBatchCoverFiles(string server, int appId, string appCode, string appAlias, int userId, string userName) => Task.FromResult(NotSupported(nameof(ReallocateBatchCoverFiles)));

        public string EndDocumentBach(string identifiers, string documentList, string userLogon, int userId, int appId, string appCode, string appAlias, string source, bool exist, string mode, int docPerFile, string fields, string serverUpload, int bytesPerPacket, int uploadThreads, int errorAttempt, string serverUploadBackup, string batchesPriority, string serverAddress, string batchToRemove, int actionCover, int limitDocByLoop, string fileLog) => NotSupported(nameof(EndDocumentBach));

        public string EditBatch(string sourceIdentifier, string newIdentifier, string documentLimit, string fileKindLimit, string fileLimit) => NotSupported(nameof(EditBatch));

        public string RestoreByIdentifiers(string identifiers, int breakByFileQuantity) => NotSupported(nameof(RestoreByIdentifiers));

        public string LockIdentifier(string identifierList, int appId, string appCode, string appAlias, string userLogon, long userId, long userAssumeId, int documentTypeId, int pendencyId, int queueId, int situationId, string fields, string xmlRules, long docPerFile, string actionCover, string source, bool exist, string mode, string serverAddress, string serverUpload, int bytesPerPacket, int uploadThreads, string serverUploadBackup, bool isBatch) => NotSupported(nameof(LockIdentifier));
    }
}
