/*
 * Static wrappers around the generated WCF DesktopIntegrationClient. Each call builds a new client
 * for the given server through GetIntegrationClient and forwards its arguments to the matching
 * service operation. GetIntegrationClient picks the HTTPS or HTTP endpoint configuration from the
 * resolved virtual path and copies the system default proxy onto the binding. Authenticate
 * encrypts the credentials with a key from the app settings before sending them, and TestConnect
 * sets the process-wide TLS protocols before it calls the service.
 */
using Fenbeto.EContent.Integration.DesktopIntegrationService;
using Fenbeto.EContent.Integration.Helper;
using Fenbeto.Security.Criptography;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.ServiceModel;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.EContent.Integration.Helper
{
    public class DesktopIntegrationServiceHelper
    {
        /// <summary>
        /// The two strings name endpoint configurations that must exist in the client
        /// configuration. An https path gets "/ssl" appended after its trailing slash is trimmed,
        /// so ".../app/" becomes ".../app/ssl"; any other path is used unchanged.
        /// </summary>
        public static DesktopIntegrationClient GetIntegrationClient(string serverAddress)
        {
            var vpServer = AddressHelper.GetEContentVirtualPath(serverAddress);

            DesktopIntegrationClient client;
            if (vpServer.StartsWith("https"))
            {
                client = new DesktopIntegrationClient("MetadataExchangeHttpsBinding_IDesktopIntegration",
                    new EndpointAddress(vpServer.TrimEnd('/') + "/ssl"));
            }
            else
            {
                client = new DesktopIntegrationClient("MetadataExchangeHttpBinding_IDesktopIntegration",
                    new EndpointAddress(vpServer));
            }
            
            // Aplica as configurações do proxy aeo IntegrationClient
            var proxy = WebProxy.GetDefaultProxy();
            // The proxy is applied only when it has a host and a non-zero port; otherwise the
            // binding keeps the proxy settings from its configuration.
            if (proxy != null && proxy.Address != null && !string.IsNullOrEmpty(proxy.Address.Host) && proxy.Address.Port != 0)
            {
                // Uses reflection because the Binding base type does not declare these properties,
                // so the configured binding type must expose ProxyAddress, BypassProxyOnLocal and
                // UseDefaultWebProxy. UseDefaultWebProxy is turned off so that the explicit
                // address is used.
                client.Endpoint.Binding.GetType().GetProperty("ProxyAddress")
                                                  .SetValue(client.Endpoint.Binding, proxy.Address, null);
                client.Endpoint.Binding.GetType().GetProperty("BypassProxyOnLocal")
                                                  .SetValue(client.Endpoint.Binding, proxy.BypassProxyOnLocal, null);
                client.Endpoint.Binding.GetType().GetProperty("UseDefaultWebProxy")
                                                  .SetValue(client.Endpoint.Binding, false, null);
            }
            
            return client;

        }

        public static string Authenticate(string serverAddress, string userName, string password)
        {
            // Both user name and password are encrypted with TripleDESText using the key in the
            // "IntegrationCriptografyKey" app setting, and the physical media serial number is
            // sent with them.
            var encryptText = new TripleDESText(ConfigurationManager.AppSettings["IntegrationCriptografyKey"]);
            return GetIntegrationClient(serverAddress).Authenticate(encryptText.Encrypt(userName), encryptText.Encrypt(password), AddressHelper.PhysicalMediaSerialNumber);
        }

        public static string RememberPassword(string serverAddress, string userName)
        {
            // Unlike Authenticate, the user name is sent unencrypted, together with the server's
            // virtual path.
            return GetIntegrationClient(serverAddress).RememberPassword(userName, AddressHelper.GetVirtualPath(serverAddress));
        }

        /// <summary>
        /// Retorna a entidade UserLogged referente ao usuário atual
        /// </summary>
        /// <param name="token">Token da sessão atual do usuário</param>
        public static UserLoggedEntity GetUserUserLoggedEntity(string serverAddress, string token)
        {
            return GetIntegrationClient(serverAddress).GetUserUserLoggedEntity(token);
        }

        public static UserLoggedEntity GetUpdatedUserLogged(string serverAddress, string token)
        {
            return GetIntegrationClient(serverAddress).GetUpdatedUserUserLogged(token);
        }

        public static string TestConnect(string serverAddress)
        {
            var client = GetIntegrationClient(serverAddress);

            // Define os protocolos TLS aceitos pela aplicação
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
            // SecurityProtocol is process-wide, so this setting also applies to every later
            // connection made by the process; the client built above sends nothing until
            // TestConnect is called.
            return client.TestConnect();
        }

        public static string ValidateToken(string serverAddress, string token)
        {
            return GetIntegrationClient(serverAddress).ValidateToken(token);
        }

        public static string Version(string serverAddress)
        {
            return GetIntegrationClient(serverAddress).Version();
        }

        public static List<DirectoryIntegrateEntity> GetDirectoryApplicationPool(string serverAddress, string path, UserLoggedEntity user)
        {
            // The service result is turned into a List before it is returned.
            return GetIntegrationClient(serverAddress).GetDirectoryApplicationPool(path, user).ToList();
        }

        public static string SaveNewDirectory(string serverAddress, string pathDirectory, string newFolder, UserLoggedEntity user)
        {
            return GetIntegrationClient(serverAddress).SaveNewDirectory(pathDirectory, newFolder, user);
        }

        public static string CheckUpdate(string serverAddress, string user)
        {
            // Sends a fixed client version string with the user; the reply is the XML that
            // AuthenticateDesignHelper.CheckUpdate parses for success, version, action, message
            // and UrlUpdate.
            return GetIntegrationClient(serverAddress).CheckUpdate("4.3.2", user);
        }

        public static string GetXmlScanConfiguration(string serverAddress, int appId, string appCode, int userId)
        {
            return GetIntegrationClient(serverAddress).GetXmlScanConfiguration(appId, appCode, true, userId);
        }

        public static string GetSerializeCoverField(string serverAddress, long indId, int applicationId, string applicationCode, int userId)
        {
            return GetIntegrationClient(serverAddress).GetSerializeCoverField(indId, applicationId, applicationCode, userId);
        }

        public static long GetIndexIdWithoutFile(string serverAddress, string filters, int userId, int applicationId, string applicationCode, bool showDeleted, string sort, string sortDir)
        {
            return GetIntegrationClient(serverAddress).GetIndexIdWithoutFile(filters, userId, applicationId, applicationCode, showDeleted, sort, sortDir);
        }

        /// <summary>
        /// Indexa um lote ao servidor.
        /// </summary>
        /// <param name="appId">Id da aplicação do cliente.</param>
        /// <param name="appCode">Codigo da aplicação do cliente.</param>
        /// <param name="userId">Id do usuário.</param>
        /// <param name="machine">Nome da máquina que esta indexando o lote.</param>
        /// <returns>Id do lote no banco de dados do servidor.</returns>
        public static long PreIndexBatch(string serverAddress, int documentTypeId, int pendencyId, int queueId, int situationId, string fields, int appId, string appCode, string machine, string identifier, string barcode, long? coverBatchId, long? coverDocId, string xmlRules, int userId, int? userAssumeId)
        {
            // Forwards to the PreIndexBatchRestructure operation in the same argument order; the
            // returned value is passed back unchanged.
            return GetIntegrationClient(serverAddress).PreIndexBatchRestructure(documentTypeId, pendencyId, queueId, situationId, fields, appId, appCode, machine, identifier, barcode, coverBatchId, coverDocId, xmlRules, userId, userAssumeId);
        }

        public static bool SaveTransmissionLogDoc(string serverAddress, string[] protocol, long? indexId, string identifier, int applicationId, string workstation, long fileSize, string server, string userLogin, string endPath)
        {
            return GetIntegrationClient(serverAddress).SaveTransmissionLogDoc(protocol, indexId, identifier, applicationId, workstation, fileSize, server, userLogin, endPath);
        }

        public static bool SaveTransmissionLogBatch(string serverAddress, string[] protocol, long[] indIds, long[] indIdCover, string[] identifier, int applicationId, string workstation, long[] fileSize, string server, string userLogin, string endPath, string applicationCode)
        {
            return GetIntegrationClient(serverAddress).SaveTransmissionLogBatch(protocol, indIds, indIdCover, identifier, applicationId, workstation, fileSize, server, userLogin, endPath, applicationCode);
        }



        public static bool RestructureLogError(string serverAddress, long? id, int userId, string applicationCode, string error, int? userAssumeId)
        {
            // Forwards to the SaveLogRestructorError operation; id may be null, unlike in
            // SaveEndDocumentLogError.
            return GetIntegrationClient(serverAddress).SaveLogRestructorError(id, userId, applicationCode, error, userAssumeId);
        }

        public static bool SaveEndDocumentLogError(string serverAddress, long id, int userId, string applicationCode, string error, int? userAssumeId)
        {
            return GetIntegrationClient(serverAddress).SaveLogEndDocumentError(id, userId, applicationCode, error, userAssumeId);
        }

        public static byte[] DownloadEdit(string serverAddress, int fileId, int applicationId, string applicationCode)
        {
            // Returns the raw bytes from the service unchanged.
            return GetIntegrationClient(serverAddress).DownloadEdit(fileId, applicationId, applicationCode);
        }
    }
}
