namespace Fenbeto.EContent.Integration.DesktopIntegrationService
{
    using System.ServiceModel;
    using Fenbeto.Econtent.Ecm.Library.User.Entities;

    [System.Runtime.Serialization.DataContract]
    public class DirectoryIntegrateEntity
    {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DesktopIntegrationClient : ClientBase<IDesktopIntegration>, IDesktopIntegration
    {
        public DesktopIntegrationClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public string TestConnect() { return base.Channel.TestConnect(); }

        public string CheckUpdate(string clientVersion, string loggedUserLogin) { return base.Channel.CheckUpdate(clientVersion, loggedUserLogin); }

        public string Authenticate(string userName, string password, string serialNumber) { return base.Channel.Authenticate(userName, password, serialNumber); }

        public string ValidateToken(string token) { return base.Channel.ValidateToken(token); }

        public UserLoggedEntity GetUserUserLoggedEntity(string token) { return base.Channel.GetUserUserLoggedEntity(token); }

        public UserLoggedEntity GetUpdatedUserUserLogged(string token) { return base.Channel.GetUpdatedUserUserLogged(token); }

        public string Version() { return base.Channel.Version(); }

        public string RememberPassword(string userName, string address) { return base.Channel.RememberPassword(userName, address); }

        public DirectoryIntegrateEntity[] GetDirectoryApplicationPool(string path, UserLoggedEntity user) { return base.Channel.GetDirectoryApplicationPool(path, user); }

        public string SaveNewDirectory(string pathDirectory, string newFolder, UserLoggedEntity user) { return base.Channel.SaveNewDirectory(pathDirectory, newFolder, user); }

        public string GetXmlScanConfiguration(int appId, string appCode, bool newModule, int userId) { return base.Channel.GetXmlScanConfiguration(appId, appCode, newModule, userId); }

        public string GetSerializeCoverField(long indId, int applicationId, string applicationCode, int userId) { return base.Channel.GetSerializeCoverField(indId, applicationId, applicationCode, userId); }

        public string PreIndexRestructure(int documentTypeId, int? pendencyId, int? queueId, int? situationId, string fields, int applicationId, string applicationCode, string machine, int userId, int? userAssumeId) {
            return base.Channel.PreIndexRestructure(documentTypeId, pendencyId, queueId, situationId, fields, applicationId, applicationCode, machine, userId, userAssumeId);
        }

        public long PreIndexBatchRestructure(int documentTypeId, int pendencyId, int queueId, int situationId, string fields, int appId, string appCode, string machine, string identifier, string barcode, long? coverBatchId, long? coverDocId, string xmlRules, int userId, int? userAssumeId) {
            return base.Channel.PreIndexBatchRestructure(documentTypeId, pendencyId, queueId, situationId, fields, appId, appCode, machine, identifier, barcode, coverBatchId, coverDocId, xmlRules, userId, userAssumeId);
        }

        public bool SaveTransmissionLogDoc(string[] protocol, long? indexId, string identifier, int applicationId, string workstation, long fileSize, string server, string userLogin, string endPath) {
            return base.Channel.SaveTransmissionLogDoc(protocol, indexId, identifier, applicationId, workstation, fileSize, server, userLogin, endPath);
        }

        public bool SaveTransmissionLogBatch(string[] protocol, long[] indIds, long[] indIdCover, string[] identifier, int applicationId, string workstation, long[] fileSize, string server, string userLogin, string endPath, string applicationCode) {
            return base.Channel.SaveTransmissionLogBatch(protocol, indIds, indIdCover, identifier, applicationId, workstation, fileSize, server, userLogin, endPath, applicationCode);
        }

        public bool SaveLogRestructorError(long? id, int userId, string applicationCode, string error, int? userAssumeId) { return base.Channel.SaveLogRestructorError(id, userId, applicationCode, error, userAssumeId); }

        public bool SaveLogEndDocumentError(long id, int userId, string applicationCode, string error, int? userAssumeId) { return base.Channel.SaveLogEndDocumentError(id, userId, applicationCode, error, userAssumeId); }

        public long GetIndexIdWithoutFile(string filters, int userId, int applicationId, string applicationCode, bool showDeleted, string sort, string sortDir) {
            return base.Channel.GetIndexIdWithoutFile(filters, userId, applicationId, applicationCode, showDeleted, sort, sortDir);
        }

        public byte[] DownloadEdit(int fileId, int applicationId, string applicationCode) { return base.Channel.DownloadEdit(fileId, applicationId, applicationCode); }
    }
}
