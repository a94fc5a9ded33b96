/*
 * Turns a string token into an uppercase hexadecimal digest using whatever HashAlgorithm the
 * caller supplies.
 */
using System.Security.Cryptography;
using System.Text;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    public class Hash
    {
        private HashAlgorithm _algorithm;

        public Hash(HashAlgorithm algorithm)
        {
            _algorithm = algorithm;
        }

        public string GetEncryptedToken(string token)
        {
            byte[] str = Encoding.UTF8.GetBytes(token);

            byte[] encryptedStr = _algorithm.ComputeHash(str);

            StringBuilder EncryptedToken = new StringBuilder();

            foreach (byte b in encryptedStr)
            {
                // X2 writes each byte as two uppercase hex digits, so a 32-byte digest becomes 64
                // characters.
                EncryptedToken.Append(b.ToString("X2"));
            }

            return EncryptedToken.ToString();
        }
    }
}
