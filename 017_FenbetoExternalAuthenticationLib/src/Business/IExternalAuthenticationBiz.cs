/*
 * Contract for producing an encrypted user token from identity fields and expiry.
 */
using System;

namespace Fenbeto.ExternalAuthentication.Library.Business
{
    public interface IExternalAuthenticationBiz
    {
        string CreateToken(int id, string logOn, string displayLogOn, string mail, string permissionsToken, DateTime expireDate);
    }
}
