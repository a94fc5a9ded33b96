// Stands in for Bridanex.Security.Cryptography.Helper.HashHelper, the maker's password-hash library (not in the tree):
// a salted PBKDF2 (HMAC-SHA256) hash; the text keeps iterations, salt and hash, so the check needs only the text.
// No password gives no hash (null).
using System;
using System.Security.Cryptography;

namespace Bridanex.Security.Cryptography.Helper
{
    public static class HashHelper
    {
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 10000;

        public static string GeneratePasswordHash(string password)
        {
            if (password == null)
                return null; // no new password: the stored hash stays (p_User.spsaveuser keeps it on null)
            var salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            return Iterations + "." + Convert.ToBase64String(salt) + "." + Convert.ToBase64String(Derive(password, salt, Iterations));
        }

        public static bool ValidatePassword(string passwordHash, string password)
        {
            var parts = passwordHash.Split('.');
            if (parts.Length != 3 || !int.TryParse(parts[0], out var iterations))
                return false;
            var expected = Convert.FromBase64String(parts[2]);
            var actual = Derive(password, Convert.FromBase64String(parts[1]), iterations);
            var diff = expected.Length ^ actual.Length;
            for (var i = 0; i < Math.Min(expected.Length, actual.Length); i++)
                diff |= expected[i] ^ actual[i];
            return diff == 0;
        }

        private static byte[] Derive(string password, byte[] salt, int iterations)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA256))
                return pbkdf2.GetBytes(HashSize);
        }
    }
}
