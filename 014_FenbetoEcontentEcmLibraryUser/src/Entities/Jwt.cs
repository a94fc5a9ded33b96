/*
 * Table row describing one JWT configuration for a system. The first four properties are the Azure
 * Table Storage keys, timestamp and ETag. The rest hold the login and logout URLs, the audience,
 * the hash algorithm and an active flag, and each secret appears both by secret name and by value.
 */
using System;
using Azure;
using Zeev.Cloud.Azure.StorageAccount.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class Jwt : IAzTableEntity
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public DateTimeOffset? Timestamp { get; set; }
        public ETag ETag { get; set; }
        public int CodJwt { get; set; }
        public Guid CodJwtUId { get; set; }
        public int CodSystem { get; set; }
        public string DsName { get; set; }
        public string DsEncryptionKeySecretName { get; set; }
        public string DsEncryptionKey { get; set; }
        public string DsSecretName { get; set; }
        public string DsSecret { get; set; }
        public string DsLoginUrl { get; set; }
        public string DsLogoutUrl { get; set; }
        public string DsAudienceId { get; set; }
        public string DsAudienceEndPoint { get; set; }
        public string DsHashAlg { get; set; }
        public bool StActive { get; set; }
    }
}
