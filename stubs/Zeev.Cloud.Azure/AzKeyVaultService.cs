// Stands in for the maker's Key Vault service (Azure Key Vault cannot be reached here): each secret is a file,
// named after the secret, in a folder on this machine.
using System.IO;
using Zeev.Cloud.Azure.KeyVault.Interfaces;

namespace Zeev.Cloud.Azure.KeyVault
{
    public class AzKeyVaultService : IAzKeyVaultService
    {
        private readonly string _folder;

        public AzKeyVaultService(string folder) => _folder = folder;

        public string GetSecretValue(string secretName) => File.ReadAllText(Path.Combine(_folder, secretName)).Trim();
    }
}
