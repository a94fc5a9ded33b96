/*
 * Declares a WCF web-HTTP service contract whose operations are all reached with HTTP GET, so
 * every argument travels in the URL rather than in a request body. Most operations give no
 * UriTemplate: each is addressed by its own name, reads its parameters from the query string, and
 * returns a string that WCF serializes as JSON. Some return Task<string> and are answered when the
 * task completes, while six return a raw Stream and take their arguments from path segments. An
 * interface holds no state, and nothing in the contract enforces an order among calls.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ServiceModel.Web;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace Fenbeto.EContent.Systray.Helper.Intercaces
{
    /// <summary>
    /// ServiceContract with no Name or Namespace takes the interface name as the contract name. The
    /// WebInvoke and WebGet attributes below shape URLs only when the implementing class is hosted
    /// with the web HTTP binding and behavior.
    /// </summary>
    [ServiceContract]
    public interface ICloudCapture
    {
        /// <summary>
        /// With no UriTemplate, WCF builds the address from the operation name plus a query string,
        /// such as HasInstalled?version=x, and binds version by name. A string result in JSON
        /// format is written as a JSON string literal. A returned text such as {"ok":true}
        /// therefore reaches the client as "{\"ok\":true}" and must be parsed a second time.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string HasInstalled(string version);

        /// <summary>
        /// Query values are converted to the parameter types before the method runs, so isNewBatch
        /// accepts text such as true or false. A value that cannot be converted fails the request
        /// without reaching the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string Initialize(string identifier, bool isNewBatch);

        /// <summary>
        /// The whole xml argument goes inside the URL, so the caller must percent-encode characters
        /// such as &lt;, &gt; and &amp;. Its length is also bounded by the host's URL length limit.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ConstructXmlSetting(string xml, int countIndex);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string SelectScanner();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetDriverScanners();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ConfigScannerInfo(string scanner);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string SaveSnapShot();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string LoadSnapShot(string scanner);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ConstructureSnapShot(string xml);

        /// <summary>
        /// snapId is an int, so a query value outside the 32-bit range, such as 3000000000, fails
        /// conversion and the method is not called.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ConstructureDictionarySnapShot(int snapId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ApplySetting(string xmlSetting);

        /// <summary>
        /// Task&lt;string&gt; lets the implementation finish asynchronously: WCF holds the request
        /// open and serializes the task's result as a JSON string once it completes. A faulted task
        /// comes back as an error response instead of a string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> JustAcquireImage(string identifier, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int quantityAcquire , int breakByFileQuantity, bool coverEnable);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> JustApplyFilters(string identifier);

        /// <summary>
        /// Compared with JustAcquireImage, this operation takes the same acquisition parameters but
        /// no quantityAcquire. Binding is by name, so the order of values in the query string does
        /// not matter, only their spelling.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> JustReadBarcode(string identifier, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> ReallocateBatchCoverFiles(string server, int appId, string appCode, string appAlias, int userId, string userName);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> AddPage(string identifier, string beforeFileId, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> ReplaceFile(string fileId, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string RemoveFile(string fileId);

        /// <summary>
        /// filesId is a single string, so several ids must be packed into one query value. Any
        /// separator with meaning in URLs, such as &amp; or #, must be percent-encoded.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string RemoveMultipleFiles(string identifier, string filesId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string RenameFile(string fileId, string fileName);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string  MoveUpFile(string identifier, string fileId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string MoveDownFile(string identifier, string fileId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> AddPageWithoutFilters(string identifier, string scannerCapabilitiesJSon, string saveFilesJSON);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetArrayProcessedImage(string identifier, int index);

        /// <summary>
        /// WebGet with a UriTemplate reads arguments from path segments, so ApplyFilters/abc/123
        /// binds fileId to "abc" and random to "123". Path variables must bind to string
        /// parameters, which is why these operations take strings. A Bare body with a Stream result
        /// sends the stream's bytes unwrapped as the response.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ApplyFilters/{fileId}/{random}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        Stream ApplyFilters(string fileId, string random);

        /// <summary>
        /// ViewImage/abc/2/99 binds page to "2". A URL with a segment missing does not match the
        /// template and is never dispatched here.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ViewImage/{fileId}/{page}/{random}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        Stream ViewImage(string fileId, string page, string random);

        [OperationContract]
        [WebGet(UriTemplate = "RotateImage/{fileId}/{page}/{angle}/{random}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        Stream RotateImage(string fileId, string page, string angle, string random);

        [OperationContract]
        [WebGet(UriTemplate = "ViewThumbnail/{fileId}/{random}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        Stream ViewThumbnail(string fileId, string random);

        /// <summary>
        /// Segments bind by name, so ViewCroppedImage/f/10/20/300/400/800/1/7 gives x="10", y="20",
        /// h="300", w="400", cw="800", fp="1" and random="7". Note that h comes before w in the
        /// path.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ViewCroppedImage/{fileId}/{x}/{y}/{h}/{w}/{cw}/{fp}/{random}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        Stream ViewCroppedImage(string fileId, string x, string y,string h,string w,string cw, string fp,string random);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ReloadFilters(string filtersJSON, string filtersSettingsJSON);

        /// <summary>
        /// This takes the same parameters as JustAcquireImage, except that quantityImport replaces
        /// quantityAcquire. Like JustAcquireImage, it is answered only when the returned task
        /// completes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> JustImportFile(string identifier, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int quantityImport, int breakByFileQuantity, bool coverEnable);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ImportFileWithoutSettings(string identifier);

        /// <summary>
        /// EndDocument binds twenty-one query values by name. indId is a long, so it accepts values
        /// beyond the int range, while userId and appId stay 32-bit.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string EndDocument(string documentId, bool partilEnd, string fileIdList, string userLogon, int userId, int appId, string appCode, string appAlias, long indId, string source, bool exist, string mode, int docPerFile, bool appPool, string fields, string serverUpload, int bytesPerPacket, int uploadThreads, int errorAttempt, string serverUploadBackup, string fileLog);

        /// <summary>
        /// Compared with EndDocument, this drops documentId, partilEnd, fileIdList, indId and
        /// appPool. It adds identifiers and documentList, along with batchesPriority,
        /// serverAddress, batchToRemove, actionCover and limitDocByLoop.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string EndDocumentBach(string identifiers, string documentList, string userLogon, int userId, int appId, string appCode, string appAlias, string source, bool exist, string mode, int docPerFile, string fields, string serverUpload, int bytesPerPacket, int uploadThreads, int errorAttempt, string serverUploadBackup, string batchesPriority, string serverAddress, string batchToRemove, int actionCover, int limitDocByLoop, string fileLog);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetScannerInfo(bool onlySupported, string scanner);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetSystemInfo();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string VerifyUploadQueue();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetUploadQueue();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetUploadHistoryDate();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetUploadHistory(string path);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string DeleteUploadFile(string filePath, string protocol);

        /// <summary>
        /// Every argument here is a string, including ids, dates and fileSize. No type conversion
        /// happens at binding, so even empty or non-numeric values reach the method after URL
        /// decoding.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string DeleteUploadFilePool(string filePath, string protocol, string appId, string appCode, string appAlias, string source, string identifier, string indId, string closeUserId, string closeUserName, string closeDate, string urlServer, string station, string fileSize, string fileName, string deleteUserId, string deleteUserLogin);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string RetransmitUpload(string protocol, string filePath, string historyPath);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string AddNewCroppedImage(string identifier, string fileId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ReplaceCroppedImage(string fileId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string DeleteDocument(string documentId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string DeleteBatch(string batchs);

        /// <summary>
        /// fileId is a Guid, so its query value must parse in the usual 8-4-4-4-12 hex form. An
        /// unparsable value fails the request before the method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string DeleteFileList(string identifier, string barcode, Guid fileId);

        /// <summary>
        /// BreakBatch takes its limits documentLimits and filesLimit as ints, which are converted
        /// at binding. EditBatch takes documentLimit and fileLimit as strings, which reach the
        /// method unconverted.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string BreakBatch(string sourceIdentifier, string newIdentifier, int indexFile, string server, int appId, string appCode, string appAlias, int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ReplaceIdentifierDocument(string sourceIdentifier, string newIdentifier);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string EditBatch(string sourceIdentifier, string newIdentifier, string documentLimit, string fileKindLimit, string fileLimit);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string LoadBatchFiles(string identifier);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string BreackDocument(string breakBarcode, string fileId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string MoveUpBetweenkDocument(string identifier, string fileId, string breakBarcode);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string MoveDownBetweenkDocument(string identifier, string fileId, string breakBarcode);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string CheckNotEndeds(string appCode, string server, string type);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string CheckBatchExists(string batchName);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string CreateXmlBackup(string identifier, string type, string server, int appId, string appCode, string appAlias, int userId, string userName, int documentLimits, string fileKindLimit, int filesLimit);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string RemoveByIdentifiers(string identifiers);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string RestoreByIdentifiers(string identifiers, int breakByFileQuantity);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetBatchesToPreIndex(string identifierList);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetCoversToValidate(string identifierList);

        /// <summary>
        /// LockIdentifier takes twenty-four query values. Here userId and docPerFile are long and
        /// actionCover is a string, whereas EndDocumentBach takes all three as int. Values shared
        /// between the two calls must fit both types. xmlRules and fields must be percent-encoded
        /// into the URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string LockIdentifier(string identifierList, int appId, string appCode, string appAlias, string userLogon, long userId, long userAssumeId, int documentTypeId, int pendencyId, int queueId, int situationId, string fields, string xmlRules, long docPerFile, string actionCover, string source, bool exist, string mode, string serverAddress, string serverUpload, int bytesPerPacket, int uploadThreads, string serverUploadBackup, bool isBatch);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> GetIndexPreview();

        /// <summary>
        /// A call looks like GetPreviewImages?indexPreview=0&amp;startIndex=0&amp;endIndex=9. The
        /// contract itself does not check that startIndex is at most endIndex.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> GetPreviewImages(int indexPreview, int startIndex, int endIndex);

       /// <summary>
       /// As with the other stream operations, width arrives as a path string, so
       /// ViewThumbImage/abc/200/5 binds width to "200".
       /// </summary>
       [OperationContract]
       [WebGet(UriTemplate = "ViewThumbImage/{fileId}/{width}/{random}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
       Stream ViewThumbImage(string fileId, string width, string random);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Task<string> StopCapture();

        /// <summary>
        /// Unlike StopCapture, Shutdown returns a plain string rather than a task, so its answer is
        /// produced by the dispatching call itself.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string Shutdown();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string SelectPrint();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string SendToPrint(string url);

        /// <summary>
        /// indexId, fileId and applicationId are ints here. The same fileId name is a string in the
        /// capture operations and a Guid in DeleteFileList. userToken travels in the query string
        /// of a GET URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string DownloadToEdit(string urlServer, int indexId, int fileId, int applicationId, string applicationCode, bool isVersion, string userToken, string action);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string SendFileToDocument(string fullpath, string action);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string IsEditing(string fullpath);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ClearEditingFiles(string fullpath);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string IsRefreshFiles(string fileAlias);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string ValidateOfficeRequirements(string officeExtension);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string IsBeingEdited(string fileAlias);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string BPMSign(string baseURL, string token, int CodFlowExecute, int CodFlowExecuteTask, string FilePaths);

        /// <summary>
        /// BPMSignV4 has the same parameters as BPMSign and differs only in name, so each is
        /// reached at its own address. FilePaths is one string, so multiple paths must be packed
        /// into it with backslashes and spaces percent-encoded.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string BPMSignV4(string baseURL, string token, int CodFlowExecute, int CodFlowExecuteTask, string FilePaths);

    }
}
