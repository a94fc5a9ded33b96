// Stands in for Zeev.Cloud.Azure.KeyVault.Interfaces.IAzKeyVaultService, the maker's Key Vault wrapper (not in the tree).
namespace Zeev.Cloud.Azure.KeyVault.Interfaces
{
    public interface IAzKeyVaultService
    {
        string GetSecretValue(string secretName);
    }
}
