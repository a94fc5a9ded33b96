/*
 * Builds a User XML element from a user's id, log-on names, mail, permission token and expiry
 * date, then encrypts its text with TripleDESText, keyed from the parameter helper.
 * UserExternalEntity decrypts and parses the resulting string back into fields.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;
using Fenbeto.Security.Criptography;

namespace Fenbeto.ExternalAuthentication.Library.Business
{
    public class ExternalAuthenticationBiz : IExternalAuthenticationBiz
    {
        private readonly IParameterHelper _parameterHelper;

        public ExternalAuthenticationBiz(IParameterHelper parameterHelper)
        {
            _parameterHelper = parameterHelper;
        }

        /// <summary>
        /// Read on each access, so a changed parameter applies to the next token; a null key
        /// becomes an empty string.
        /// </summary>
        private string CryptographyKey
        {
            get
            {
                var key = _parameterHelper.ExternalCryptographyKey;

                if (!string.IsNullOrEmpty(key))
                    return key;

                return string.Empty;
            }
        }
        
        public string CreateToken(int id, string logOn, string displayLogOn, string mail, string permissionsToken, DateTime expireDate)
        {
            var userToken = BindUserInfo(id, logOn, displayLogOn, mail, permissionsToken, expireDate);

            // Encrypt receives the XElement's string form, which is the full User markup with its
            // child elements.
            return (new TripleDESText(CryptographyKey)).Encrypt(userToken.ToString());
        }

        private XElement BindUserInfo(int id, string logOn, string displayLogOn, string mail, string permissionsToken, DateTime expireDate)
        {
            // Prepare Token Structure
            var tokenElement = new XElement("User");

            var idElement = new XElement("Id");
            idElement.Value = id.ToString(CultureInfo.CurrentCulture);
            tokenElement.Add(idElement);

            var logonNameElement = new XElement("LogOn");
            logonNameElement.Value = logOn;
            tokenElement.Add(logonNameElement);

            var displayLogonNameElement = new XElement("DisplayLogOn");
            displayLogonNameElement.Value = displayLogOn;
            tokenElement.Add(displayLogonNameElement);

            var emailElement = new XElement("Mail");
            emailElement.Value = mail;
            tokenElement.Add(emailElement);

            var permissionElement = new XElement("PermissionToken");
            // A null permissions token is stored as "-1" so the element always carries text.
            permissionElement.Value = permissionsToken == null ? "-1" : permissionsToken;
            tokenElement.Add(permissionElement);

            var expireDateElement = new XElement("ExpireDate");
            // Uses the current culture's default format, and UserExternalEntity parses it with the
            // current culture, so both sides need matching culture settings for the date to
            // round-trip.
            expireDateElement.Value = expireDate.ToString();
            tokenElement.Add(expireDateElement);

            return tokenElement;
        }
    }
}
