using System;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Class to bizz of access log.
    /// </summary>
    public class AccessLogBiz : IAccessLogBiz
    {
        #region Attribute
        
        private readonly IAccessLogDataAccess _dataAccess;
        
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessLogBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public AccessLogBiz(IAccessLogDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #region Methods

        /// <summary>
        /// Saves the specifiec parameters.
        /// </summary>
        /// <param name="accessLogType">Type of the access log.</param>
        /// <param name="userLogin">The user login.</param>
        /// <param name="accessInfo">The access info.</param>
        public void Save(AccessLogTypes accessLogType, string userLogin, AccessLogInformation accessInfo)
        {
            // Same as the overload below, with no ad hoc user.
            Save(accessLogType, userLogin, null, accessInfo);
        }
        /// <summary>
        /// Saves the specifiec parameters.
        /// </summary>
        /// <param name="accessLogType">Type of the access log.</param>
        /// <param name="userLogin">THe user login.</param>
        /// <param name="adHocUser"></param>
        /// <param name="accessInfo">The access info</param>
        public void Save(AccessLogTypes accessLogType, string userLogin, string adHocUser, AccessLogInformation accessInfo)
        {
            // Uses the X-Forwarded-For header when it is present and non-empty, and the
            // connection's REMOTE_ADDR otherwise. The header value is stored as received and may
            // list several addresses. This needs a live HTTP request, because HttpContext.Current
            // is null outside one.
            var serverTrace = string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"]) ? System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"] : System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            _dataAccess.Save((int)accessLogType, userLogin, serverTrace, adHocUser, accessInfo);
        }

        #endregion
    }
}
