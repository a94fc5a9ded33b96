/*
 * Rebuilds a user's identity from an encrypted token: decrypts it with the parameter helper's key,
 * then reads each field from the User XML that ExternalAuthenticationBiz produces. Failures in
 * either stage surface as ArgumentException.
 */
using System;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;
using Fenbeto.Security.Criptography;

namespace Fenbeto.ExternalAuthentication.Library.Entities
{
    public class UserExternalEntity
    {
        public int Id { get; set; }

        public string LogOn { get; set; }

        public string DisplayLogOn { get; set; }

        public string Mail { get; set; }

        public string PermissionsToken { get; set; }

        public string Token { get; set; }

        public DateTime ExpireDate { get; set; }

        public UserExternalEntity(string token, IParameterHelper parameterHelper)
        {
            var decryptedToken = string.Empty;

            // A null or empty token leaves every property at its default (Id 0, null strings,
            // DateTime.MinValue) without throwing.
            if (string.IsNullOrEmpty(token))
                return;

            try
            {
                decryptedToken = (new TripleDESText(parameterHelper.ExternalCryptographyKey)).Decrypt(token);
            }
            catch
            {
                // Any decryption failure is replaced by this message, and the original exception
                // is not passed on.
                throw new ArgumentException("Decrypt Error - Invalid token or invalid cryptographic Key");
            }

            try
            {
                var xmlToken = XElement.Parse(decryptedToken);
                
                Id = Convert.ToInt32(xmlToken.Element("Id").Value.ToString(), System.Globalization.CultureInfo.CurrentCulture);
                LogOn = xmlToken.Element("LogOn").Value.ToString();
                DisplayLogOn = xmlToken.Element("DisplayLogOn").Value.ToString();
                Mail = xmlToken.Element("Mail").Value.ToString();
                // Kept as read, so a token created without permissions yields "-1".
                PermissionsToken = xmlToken.Element("PermissionToken").Value;
                ExpireDate = Convert.ToDateTime(xmlToken.Element("ExpireDate").Value, System.Globalization.CultureInfo.CurrentCulture);
                Token = token;
            }
            catch (Exception e)
            {
                // A missing element fails on .Value, and a malformed number or date fails on
                // conversion; the caught exception's text is appended to the message.
                throw new ArgumentException("Invalid Token Error - " + e);
            }    
        }
    }
}
