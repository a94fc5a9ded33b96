/*
 * Encrypts a plain password with TripleDESText under the CriptografyKey app setting, the same
 * setting UserLoggedEntity uses to decrypt tokens.
 */
using System.Configuration;
using Fenbeto.Security.Criptography;

namespace Fenbeto.Econtent.Ecm.Library.User.Helpers
{
    public class SecurityHelper
    {
        private static string CriptografyKey
        {
            get
            {
                var result = ConfigurationManager.AppSettings["CriptografyKey"];
                // A missing setting becomes an empty string rather than null.
                return !string.IsNullOrEmpty(result) ? result : string.Empty;
            }
        }

        public static string EncryptPassword(string decryptedPassword)
        {
            return new TripleDESText(CriptografyKey).Encrypt(decryptedPassword);
        }
    }
}
