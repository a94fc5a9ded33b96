using System;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Log biz
    /// </summary>
    public interface IIndexLogBiz
    {
        /// <summary>
        /// Every filter except filter, applicationId and applicationCode is nullable. count is an
        /// out int? and may come back null.
        /// </summary>
        TResult Get<TResult>(TResult result, long? id, DateTime? startDate, DateTime? endDate, string userName, LogTypes? logType, Filter filter, int applicationId, string applicationCode, out int? count);

        /// <summary>
        /// Insere um registro na tabela LOG_IDX_TMP
        /// </summary>
        long Insert(LogTypes logType, int userId, string url, string xml, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Same as the connection overload below, but without the connection argument.
        /// </summary>
        long Insert(long id, LogTypes logType, int userId, string url, string xml, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Insere um registro na tabela LOG_IDX_TMP
        /// </summary>
        long Insert(long id, LogTypes logType, int userId, string url, string xml, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation, IFenbetoConnection connection);

        /// <summary>
        /// Insere um registro na tabela LOG_IDX_TMP
        /// </summary>
        long Insert(long? id, LogTypes logType, int userId, string url, string xml, string applicationCode, int? assumedUserId, CommonLogInformation commonLogInformation);

        /// <summary>
        /// USADO APENAS NO SERVICE DE UPLOAD
        /// Insere um registro na tabela LOG_IDX_TMP
        /// </summary>
        long InsertByUploadService(
            long id, 
            LogTypes logType, 
            int userId, 
            string url, 
            string xml,
            string applicationCode,
            CommonLogInformation commonLogInformation);
    }
}
