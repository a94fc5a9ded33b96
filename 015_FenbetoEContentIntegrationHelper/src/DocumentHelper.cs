/*
 * Reads the upload settings from the app configuration, using defaults for any missing key, and
 * decides whether the document goes to the application pool. It then passes everything to
 * EndDocumentHelper.EndDocument together with the Description text of the given Source member.
 */
using Fenbeto.EContent.Integration.DesktopIntegrationService;
using Fenbeto.EContent.Integration.Helper.Enums;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System;
using System.Configuration;
using System.ComponentModel;

namespace Fenbeto.EContent.Integration.Helper
{
    public static class DocumentHelper
    {
        public static void EndDocument(IndexFieldDataCollection fieldData, string[] files, string serverAddress, string userLogon, int userId, int applicationId, string applicationCode, string applicationAlias, long? indId, Source source, bool oneDocPerFile, bool? appPool)
        {
            // Defaults when a key is missing: an upload service template with a {0} placeholder,
            // no backup path, 50000 bytes per packet, 1 upload thread and 3 error attempts.
            // Present numeric values must parse as Int32.
            var serverUpload = ConfigurationManager.AppSettings["serverUpload"] != null ? ConfigurationManager.AppSettings["serverUpload"] : "{0}/webscan/services/upload.asmx";
            var uploadPathBackup = ConfigurationManager.AppSettings["uploadPathBackup"] != null ? ConfigurationManager.AppSettings["uploadPathBackup"] : null;
            var bytesPerPacket = ConfigurationManager.AppSettings["bytesPerPacket"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["bytesPerPacket"]) : 50000;
            var uploadThreads = ConfigurationManager.AppSettings["uploadThreads"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["uploadThreads"]) : 1;
            var errorAttempt = ConfigurationManager.AppSettings["errorAttempt"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["errorAttempt"]) : 3;

            // An explicit appPool value wins; otherwise the pool is chosen exactly when there is
            // no index id, so (null, null) gives true and (null, 42) gives false.
            var isAppPool = false;
            if (appPool != null)
                isAppPool = (bool)appPool;
            else
                isAppPool = indId == null ? true : false;

            // The Source member must carry a DescriptionAttribute, because its Description text is
            // what EndDocument receives.
            var attributes = (DescriptionAttribute)Attribute.GetCustomAttribute(typeof(Source).GetField(source.ToString()), typeof(DescriptionAttribute));
            new EndDocumentHelper(serverUpload, uploadPathBackup, bytesPerPacket, uploadThreads, errorAttempt).
                    EndDocument(fieldData, files, serverAddress, userLogon,userId, applicationId, applicationCode, applicationAlias, indId, attributes.Description, oneDocPerFile, isAppPool, null);
        }
    }
}
