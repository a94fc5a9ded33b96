// Stands in for Zeev.Cloud.Azure.StorageAccount.Interfaces.IAzTableService, the maker's Table Storage wrapper (not in the tree).
namespace Zeev.Cloud.Azure.StorageAccount.Interfaces
{
    public interface IAzTableService
    {
        T GetFirst<T>(string filter) where T : class, IAzTableEntity;
    }
}
