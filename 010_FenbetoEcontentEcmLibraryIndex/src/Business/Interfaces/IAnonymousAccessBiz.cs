using System;

using Fenbeto.Econtent.Ecm.Library.Index.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Anonymous access by token. The string returned by Add is the token that Get later takes.
    /// indexIds is a single string, so several ids travel together in one argument.
    /// </summary>
    public interface IAnonymousAccessBiz
    {
        /// <summary>
        /// Add anonymous access
        /// </summary>
        /// <param name="appId">Application id</param>
        /// <param name="appCode">Application code</param>
        /// <param name="indexId">Index id</param>
        /// <param name="fileId">File Id</param>
        /// <param name="fileOrder">File order</param>
        /// <param name="expiresDate">Expires date</param>
        /// <param name="userId">User Id</param>
        /// <returns>Return token</returns>
        string Add(int appId, string appCode, long indexId, int fileId, int fileOrder, DateTime? expiresDate, int userId);

        /// <summary>
        /// Get anonymous access
        /// </summary>
        /// <param name="token">Token</param>
        /// <returns>Anonymous access entity</returns>
        AnonymousAccessEntity Get(string token);

        /// <summary>
        ///     Get last anonymous access by indexId
        /// </summary>
        /// <param name="result">Object return</param>
        /// <param name="appId">Application id</param>
        /// <param name="indexIds">Index ids</param>
        /// <returns>Return object</returns>
        TResult GetLastByIndexid<TResult>(TResult result, int appId, string indexIds);
    }
}
