// Stands in for Zeev.Security.Cryptography.Helper.HashHelper, the same password-hash library under its other name
// (014 UserBiz): the hashes it makes are the ones Bridanex's HashHelper checks.
namespace Zeev.Security.Cryptography.Helper
{
    public static class HashHelper
    {
        public static string GeneratePasswordHash(string password)
            => Bridanex.Security.Cryptography.Helper.HashHelper.GeneratePasswordHash(password);
    }
}
