// Stands in for Zeev.Cloud.Azure.StorageAccount.Interfaces.IAzTableEntity, the maker's Table Storage row (not in the tree).
using System;
using Azure;

namespace Zeev.Cloud.Azure.StorageAccount.Interfaces
{
    public interface IAzTableEntity
    {
        string PartitionKey { get; set; }
        string RowKey { get; set; }
        DateTimeOffset? Timestamp { get; set; }
        ETag ETag { get; set; }
    }
}
