using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using System.Windows.Forms;
using Fenbeto.Econtent.Ecm.Library.Capture;
using Fenbeto.EContent.CloudCapture.Helper;
using Fenbeto.EContent.Systray.Helper.Intercaces;
using Newtonsoft.Json;

namespace Fenbeto.EContent.Systray.Helper
{
    /// <summary>
    /// Serviço REST local (ICloudCapture) pelo qual a página de captura do navegador usa o CaptureActions e o ImageHandler.
    /// Operações sem correspondente no código respondem NotSupportedException.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class CloudCapture : ICloudCapture
    {
        private readonly Form form;
        private CaptureActions capture;

        public CloudCapture(Form form)
        {
            this.form = form;
        }

        private CaptureActions Capture
        {
            get
            {
                if (capture == null)
                {
                    capture = new CaptureActions(false);
                    capture.CreateControlTwain((IntPtr)form.Invoke(new Func<IntPtr>(() => form.Handle)), form);
                }
                return capture;
            }
        }

        private static string Success() => JsonConvert.SerializeObject(new { status = "success" });

        internal static string NotSupported(string operation) => throw new NotSupportedException(operation + ": sem correspondente no código");

        // Os arquivos na forma que o CaptureActions devolve à página (JustReadBarcode)
        private string Files(string identifier) => JsonConvert.SerializeObject(Capture.GetFileByIdentifier(identifier).Select(x => new { Id = x.ID, DocumentId = x.DocumentId, File = x.FileName, Size = x.Size, Width = x.Width, Height = x.Height, PageCount = x.PageCount, Source = x.Source, Full_Path = x.FullPath, Color = x.Bit, WithBarcode = x.BreakByBarcode, Details = x.CoverDetails }));

        // O WCF do Mono decodifica a query antes de separá-la e corta um valor no primeiro '=' (os XML de configuração): lê o valor da URI recebida
        private static string Query(string name) => WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.Query.TrimStart('?').Split('&')
            .Select(p => p.Split(new[] { '=' }, 2)).Where(p => p[0] == name).Select(p => Uri.UnescapeDataString(p[1].Replace('+', ' '))).FirstOrDefault();

        private static string[] Split(string list) => (list ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        public string HasInstalled(string version) => JsonConvert.SerializeObject(new { status = "success", version = ConfigurationManager.AppSettings["version"] });

        public string Initialize(string identifier, bool isNewBatch) => Files(identifier);

        public string ConstructXmlSetting(string xml, int countIndex) { Capture.LoadSettings(Query(nameof(xml))); return Success(); }

        public string SelectScanner() => Capture.ChooseScannerDriver();

        public string GetDriverScanners() => Capture.GetDriverScanners();

        public string ConfigScannerInfo(string scanner) => Capture.OpenScannerConfig(scanner);

        public string SaveSnapShot() => Capture.SaveSnapShot();

        public string LoadSnapShot(string scanner) => Capture.LoadSnapShot(scanner);

        public string ConstructureSnapShot(string xml) { Capture.ConstructureSnapShot(Query(nameof(xml))); return Success(); }

        public string ConstructureDictionarySnapShot(int snapId) { Capture.ConstructureDictionarySnapShot(snapId); return Success(); }

        public string ApplySetting(string xmlSetting) { Capture.LoadSettings(Query(nameof(xmlSetting)), true); return Success(); }

        public Task<string> JustAcquireImage(string identifier, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int quantityAcquire, int breakByFileQuantity, bool coverEnable) =>
            Task.Run(() => Capture.JustAcquire(identifier, quantityAcquire > 0 ? quantityAcquire : (int?)null, factor, direction, firstStop, jumpStart, jumpEnd, breakByFileQuantity, coverEnable));

        public Task<string> JustApplyFilters(string identifier) => Task.Run(() => Capture.JustApplyFilters(identifier));

        public Task<string> JustReadBarcode(string identifier, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable) =>
            Task.Run(() => Capture.JustReadBarcode(identifier, factor, direction, firstStop, jumpStart, jumpEnd, breakByFileQuantity, coverEnable));

        public Task<string> ReplaceFile(string fileId, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity) =>
            Task.Run(() => Capture.ReplaceFile(Guid.Parse(fileId), factor, direction, firstStop, jumpStart, jumpEnd, breakByFileQuantity));

        public string RemoveFile(string fileId) { Capture.RemoveFile(Guid.Parse(fileId)); return Success(); }

        public string RemoveMultipleFiles(string identifier, string filesId) { Capture.RemoveMultipleFiles(filesId); return Success(); }

        public string RenameFile(string fileId, string fileName) { Capture.RenameFile(Guid.Parse(fileId), fileName); return Success(); }

        public string MoveUpFile(string identifier, string fileId) { Capture.MoveUpFile(identifier, Guid.Parse(fileId)); return Success(); }

        public string MoveDownFile(string identifier, string fileId) { Capture.MoveDownFile(identifier, Guid.Parse(fileId)); return Success(); }

        public Task<string> AddPageWithoutFilters(string identifier, string scannerCapabilitiesJSon, string saveFilesJSON) => Task.Run(() => Capture.AddPageWithoutFilters(identifier, scannerCapabilitiesJSon, saveFilesJSON));

        public string GetArrayProcessedImage(string identifier, int index) => Capture.GetArrayProcessedImage(identifier, index);

        public Stream ViewImage(string fileId, string page, string random) => ImageHandler.GetResponseWithImage(Capture.GetFilePath(Guid.Parse(fileId)), page, "0");

        public Stream RotateImage(string fileId, string page, string angle, string random) => ImageHandler.GetResponseWithImage(Capture.GetFilePath(Guid.Parse(fileId)), page, angle);

        // A miniatura da página, na largura da appSetting ThumbWidth (o CaptureActions não grava miniaturas)
        public Stream ViewThumbnail(string fileId, string random) => ImageHandler.GetThumbnailImage(Capture.GetFilePath(Guid.Parse(fileId)), int.Parse(ConfigurationManager.AppSettings["ThumbWidth"]));

        // O diálogo de arquivos abre na thread da interface do formulário oculto, pedido de dentro da tarefa em segundo plano (o pedido não prende o host)
        public Task<string> JustImportFile(string identifier, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int quantityImport, int breakByFileQuantity, bool coverEnable) =>
            Task.Run(() => Capture.JustImportFile(identifier, (string[])form.Invoke(new Func<string[]>(Capture.GetSelectedFilesToImport)), factor, direction, firstStop, jumpStart, jumpEnd, quantityImport, breakByFileQuantity, coverEnable));

        public string ImportFileWithoutSettings(string identifier) => Capture.ImportFileWithoutSettings(identifier);

        public string EndDocument(string documentId, bool partilEnd, string fileIdList, string userLogon, int userId, int appId, string appCode, string appAlias, long indId, string source, bool exist, string mode, int docPerFile, bool appPool, string fields, string serverUpload, int bytesPerPacket, int uploadThreads, int errorAttempt, string serverUploadBackup, string fileLog)
        {
            var ids = partilEnd ? Split(fileIdList).ToList() : Capture.GetFileByIdentifier(documentId).Select(f => f.ID.ToString()).ToList();
            var files = Capture.GetFileByFileIdList(ids);
            // Um documento sem páginas não vai à fila de envio
            if (files.Count == 0) throw new InvalidOperationException(documentId + ": documento sem páginas");
            return JsonConvert.SerializeObject(DocumentHelper.EndDocument(documentId, DocumentHelper.GetFieldData(Query(nameof(fields))), files, serverUpload, userLogon, userId, exist,
                appId, appCode, appAlias, indId, source, mode, docPerFile, appPool, serverUploadBackup, bytesPerPacket, uploadThreads, errorAttempt, Capture.GetXmlBarcodeByFileIdList(ids), false));
        }

        public string DeleteDocument(string documentId) { Capture.DeleteFilesFromDocument(documentId); return Success(); }

        public string DeleteBatch(string batchs) { foreach (var batch in Split(batchs)) Capture.DeleteFilesFromDocument(batch); return Success(); }

        public string DeleteFileList(string identifier, string barcode, Guid fileId) { Capture.DeleteFileList(identifier, barcode, fileId); return Success(); }

        public string BreakBatch(string sourceIdentifier, string newIdentifier, int indexFile, string server, int appId, string appCode, string appAlias, int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit)
        {
            NotEndedInfoHelper.CreateAndSaveXml(newIdentifier, "batch", server, appId, appCode, appAlias, userId, userName, documentLimits, fileKindLimit, filesLimit, Capture.PathToSaveTemporarily);
            return Capture.BreakToNewBatch(sourceIdentifier, newIdentifier, indexFile);
        }

        public string ReplaceIdentifierDocument(string sourceIdentifier, string newIdentifier) => Capture.ReplaceIdentifierDocument(sourceIdentifier, newIdentifier);

        public string LoadBatchFiles(string identifier) => Files(identifier);

        public string BreackDocument(string breakBarcode, string fileId) { Capture.BreakDocument(breakBarcode, Guid.Parse(fileId)); return Success(); }

        public string MoveUpBetweenkDocument(string identifier, string fileId, string breakBarcode) { Capture.MoveUpBetweenkDocument(identifier, Guid.Parse(fileId), breakBarcode); return Success(); }

        public string MoveDownBetweenkDocument(string identifier, string fileId, string breakBarcode) { Capture.MoveDownBetweenkDocument(identifier, Guid.Parse(fileId), breakBarcode); return Success(); }

        public string CheckNotEndeds(string appCode, string server, string type) => JsonConvert.SerializeObject(NotEndedInfoHelper.GetNotEnded(Capture.PathToSaveTemporarily));

        public string CheckBatchExists(string batchName) => JsonConvert.SerializeObject(NotEndedInfoHelper.CheckExists(Path.Combine(Capture.PathToSaveTemporarily, batchName)));

        public string CreateXmlBackup(string identifier, string type, string server, int appId, string appCode, string appAlias, int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit)
        {
            NotEndedInfoHelper.CreateAndSaveXml(identifier, type, server, appId, appCode, appAlias, userId, userName, documentLimits, fileKindLimit, filesLimit, Capture.PathToSaveTemporarily);
            return Success();
        }

        public string RemoveByIdentifiers(string identifiers) { NotEndedInfoHelper.DiscardIdentifiers(Split(identifiers), Capture.PathToSaveTemporarily); return Success(); }

        public string GetBatchesToPreIndex(string identifierList) => Capture.GetBatchesToPreIndex(Split(identifierList));

        public string GetCoversToValidate(string identifierList) => Capture.GetCoversToValidate(Split(identifierList));

        public Task<string> GetIndexPreview() => Task.FromResult(JsonConvert.SerializeObject(Capture.InitPreviewIndexCapture));

        public Task<string> GetPreviewImages(int indexPreview, int startIndex, int endIndex) => Task.Run(() => Capture.GetPreviewImagesCapture(indexPreview, startIndex, endIndex));

        public Stream ViewThumbImage(string fileId, string width, string random) => ImageHandler.GetThumbnailImage(Capture.GetFilePath(Guid.Parse(fileId)), int.Parse(width));

        // O programa termina depois de a resposta sair: o host do Mono, fechado antes, corta a resposta (e não dá o OperationCompleted)
        public string Shutdown() { Task.Delay(1000).ContinueWith(t => form.BeginInvoke(new Action(Application.Exit))); return Success(); }

        public string SelectPrint() => Capture.SelectDriverPrint();

        public string SendToPrint(string url) { Capture.SendToPrint(url); return Success(); }

        public string ValidateOfficeRequirements(string officeExtension) => JsonConvert.SerializeObject(OfficePlugin.ValidateOfficeRequirements(officeExtension));

    }
}
