using System;

using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Flow links for an index. Delete takes the four flow codes as optional trailing parameters
    /// that all default to null, while Save requires them in the same order right after indId.
    /// UpdateCodFlowExecuteByUid takes codFlowExecute as a string, whereas Save and Delete take it
    /// as int?.
    /// </summary>
    public interface IFlowBiz
    {
         /// <summary>
        /// Delete
        /// </summary>
        /// <param name="indId">indId</param>
        /// <param name="codFlowExecuteUid">codFlowExecuteUid</param>
        /// <param name="codFlowExecute">codFlowExecute</param>
        /// <param name="codFlowExecuteTaskUid">codFlowExecuteTaskUid</param>
        /// <param name="codFlowExecuteTask">codFlowExecuteTask</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="logType">Log Type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        void Delete(long indId, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation, Guid? codFlowExecuteUid = null, int? codFlowExecute = null, Guid? codFlowExecuteTaskUid = null, int? codFlowExecuteTask = null);

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="indId">Index Id</param>
        /// <param name="codFlowExecuteUid">codFlowExecuteUid</param>
        /// <param name="codFlowExecute">codFlowExecute</param>
        /// <param name="codFlowExecuteTaskUid">codFlowExecuteTaskUid</param>
        /// <param name="codFlowExecuteTask">codFlowExecuteTask</param>
        /// <param name="applicationCode">Application Code</param>
        /// <param name="currentUser">Current User</param>
        /// <param name="logType">Log Type</param>
        /// <param name="commonLogInformation">Common Log Information</param>
        bool Save(long indId, Guid? codFlowExecuteUid, int? codFlowExecute, Guid? codFlowExecuteTaskUid, int? codFlowExecuteTask, string applicationCode, UserLoggedEntity currentUser, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Update cod flow execute by codFlowExecuteUid
        /// </summary>
        /// <param name="codFlowExecuteUid">codFlowExecuteUid</param>
        /// <param name="codFlowExecute">codFlowExecute</param>
        /// <param name="applicationCode">applicationCode</param>
        bool UpdateCodFlowExecuteByUid(Guid codFlowExecuteUid, string codFlowExecute, string applicationCode);
    }
}
