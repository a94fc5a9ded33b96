namespace Fenbeto.EContent.Integration.DesktopIntegrationService
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using Fenbeto.Econtent.Ecm.Library.User.Entities;

    /// <summary>
    /// Contrato para uso na integração com o desktop.
    /// </summary>
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "DesktopIntegrationService.IDesktopIntegration")]
    public interface IDesktopIntegration
    {
        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/TestConnect", ReplyAction = "http://tempuri.org/IDesktopIntegration/TestConnectResponse")]
        string TestConnect();

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/CheckUpdate", ReplyAction = "http://tempuri.org/IDesktopIntegration/CheckUpdateResponse")]
        string CheckUpdate(string clientVersion, string loggedUserLogin);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/Authenticate", ReplyAction = "http://tempuri.org/IDesktopIntegration/AuthenticateResponse")]
        string Authenticate(string userName, string password, string serialNumber);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/ValidateToken", ReplyAction = "http://tempuri.org/IDesktopIntegration/ValidateTokenResponse")]
        string ValidateToken(string token);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/GetUserUserLoggedEntity", ReplyAction = "http://tempuri.org/IDesktopIntegration/GetUserUserLoggedEntityResponse")]
        UserLoggedEntity GetUserUserLoggedEntity(string token);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/GetUpdatedUserUserLogged", ReplyAction = "http://tempuri.org/IDesktopIntegration/GetUpdatedUserUserLoggedResponse")]
        UserLoggedEntity GetUpdatedUserUserLogged(string token);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/Version", ReplyAction = "http://tempuri.org/IDesktopIntegration/VersionResponse")]
        string Version();

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/RememberPassword", ReplyAction = "http://tempuri.org/IDesktopIntegration/RememberPasswordResponse")]
        string RememberPassword(string userName, string address);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/GetDirectoryApplicationPool", ReplyAction = "http://tempuri.org/IDesktopIntegration/GetDirectoryApplicationPoolResponse")]
        DirectoryIntegrateEntity[] GetDirectoryApplicationPool(string path, UserLoggedEntity user);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/SaveNewDirectory", ReplyAction = "http://tempuri.org/IDesktopIntegration/SaveNewDirectoryResponse")]
        string SaveNewDirectory(string pathDirectory, string newFolder, UserLoggedEntity user);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/GetXmlScanConfiguration", ReplyAction = "http://tempuri.org/IDesktopIntegration/GetXmlScanConfigurationResponse")]
        string GetXmlScanConfiguration(int appId, string appCode, bool newModule, int userId);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/GetSerializeCoverField", ReplyAction = "http://tempuri.org/IDesktopIntegration/GetSerializeCoverFieldResponse")]
        string GetSerializeCoverField(long indId, int applicationId, string applicationCode, int userId);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/PreIndexRestructure", ReplyAction = "http://tempuri.org/IDesktopIntegration/PreIndexRestructureResponse")]
        string PreIndexRestructure(int documentTypeId, int? pendencyId, int? queueId, int? situationId,
            string fields, int applicationId, string applicationCode, string machine, int userId, int? userAssumeId);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/PreIndexBatchRestructure", ReplyAction = "http://tempuri.org/IDesktopIntegration/PreIndexBatchRestructureResponse")]
        long PreIndexBatchRestructure(int documentTypeId, int pendencyId, int queueId, int situationId,
            string fields, int appId, string appCode, string machine, string identifier, string barcode,
            long? coverBatchId, long? coverDocId, string xmlRules, int userId, int? userAssumeId);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/SaveTransmissionLogDoc", ReplyAction = "http://tempuri.org/IDesktopIntegration/SaveTransmissionLogDocResponse")]
        bool SaveTransmissionLogDoc(string[] protocol,
            long? indexId,
            string identifier,
            int applicationId,
            string workstation,
            long fileSize,
            string server,
            string userLogin,
            string endPath);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/SaveTransmissionLogBatch", ReplyAction = "http://tempuri.org/IDesktopIntegration/SaveTransmissionLogBatchResponse")]
        bool SaveTransmissionLogBatch(string[] protocol,
            long[] indIds,
            long[] indIdCover,
            string[] identifier,
            int applicationId,
            string workstation,
            long[] fileSize,
            string server,
            string userLogin,
            string endPath, string applicationCode);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/SaveLogRestructorError", ReplyAction = "http://tempuri.org/IDesktopIntegration/SaveLogRestructorErrorResponse")]
        bool SaveLogRestructorError(long? id, int userId, string applicationCode, string error, int? userAssumeId);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/SaveLogEndDocumentError", ReplyAction = "http://tempuri.org/IDesktopIntegration/SaveLogEndDocumentErrorResponse")]
        bool SaveLogEndDocumentError(long id, int userId, string applicationCode, string error, int? userAssumeId);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/GetIndexIdWithoutFile", ReplyAction = "http://tempuri.org/IDesktopIntegration/GetIndexIdWithoutFileResponse")]
        long GetIndexIdWithoutFile(string filters, int userId, int applicationId, string applicationCode, bool showDeleted, string sort, string sortDir);

        [OperationContract(Action = "http://tempuri.org/IDesktopIntegration/DownloadEdit", ReplyAction = "http://tempuri.org/IDesktopIntegration/DownloadEditResponse")]
        byte[] DownloadEdit(int fileId, int applicationId, string applicationCode);
    }
}
