/*
 * Builds a device fingerprint from the current HTTP request in the form "ip-useragent-language",
 * which UserLoggedEntity compares with the fingerprint stored in its token.
 */
using System.Web;

namespace Fenbeto.Econtent.Ecm.Library.User.Helpers
{
    public class ProfileHelper
    {
        private static string GetUserAgent => GetHeaderValue("User-Agent");
        private static string GetLanguage => GetHeaderValue("Accept-Language");

        /// <summary>
        /// Gets value from header.
        /// </summary>
        private static string GetHeaderValue(string key)
        {
            var httpContext = HttpContext.Current;
            // A missing header gives an empty string, so the fingerprint still contains both
            // dashes.
            return httpContext.Request.Headers[key] ?? string.Empty;
        }

        private static string GetIpAddressFromRequest()
        {
            var httpContext = HttpContext.Current;
            if (httpContext == null) return null;

            // X-Azure-ClientIP takes precedence over X-Forwarded-For, which in turn takes
            // precedence over REMOTE_ADDR.
            var userIp = HttpContext.Current.Request.Headers["X-Azure-ClientIP"]?.ToString();
            if (userIp != null) return userIp;

            var httpXFor = GetHttpXForwardedFor();
            return string.IsNullOrEmpty(httpXFor) 
                ? httpContext.Request.ServerVariables["REMOTE_ADDR"] 
                : httpXFor;
        }

        private static string GetHttpXForwardedFor()
        {
            var httpForwardedFor = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // Only the first X-Forwarded-For entry counts, after trimming; for example,
            // "client:51234, proxy" gives "client:51234".
            return string.IsNullOrEmpty(httpForwardedFor) ? 
                string.Empty :
                RemoveRemotePort(httpForwardedFor.Split(',')[0]?.Trim());
        }

        private static string RemoveRemotePort(string ip)
        {
            // Removes ":" followed by REMOTE_PORT. With REMOTE_PORT 51234, "client:51234" becomes
            // "client"; a different port stays in place.
            return ip?.Replace(':' + RemotePort, string.Empty);
        }

        private static string RemotePort => HttpContext.Current?.Request.ServerVariables["REMOTE_PORT"];
        
        public static string GetFingerPrintByUserDevice()
        {
            return $"{GetIpAddressFromRequest()}-{GetUserAgent}-{GetLanguage}";
        }
    }
}
