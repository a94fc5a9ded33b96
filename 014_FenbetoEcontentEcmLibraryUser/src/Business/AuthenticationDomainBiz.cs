using System.Data;
using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Each public overload fills a different subset of the private query's parameters.
    /// </summary>
    public class AuthenticationDomainBiz : IAuthenticationDomainBiz
    {
        private readonly IAuthenticationDomainDataAccess _dataAccess;
        public AuthenticationDomainBiz(IAuthenticationDomainDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        /// <summary>
        /// Gets the authentication domains.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="name">The name.</param>
        /// <param name="showActive"></param>
        /// <returns></returns>
        public TResult GetAuthenticationDomains<TResult>(TResult result, string name, bool showActive)
        {
            // The count from the query is discarded here.
            var count = 0;
            // Filters by name only: no findBy, company or paging. showActive is always given.
            return GetAuthenticationDomains(result, name, null, null, showActive, out count, null, null, null, null);
        }
        /// <summary>
        /// Gets the authentication domains.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="findBy"></param>
        /// <param name="compId">The id of company</param>
        /// <param name="count">The count.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="endRow">The end row.</param>
        /// <param name="orderBy"></param>
        /// <param name="sortDir"></param>
        /// <param name="showActive"></param>
        /// <returns></returns>
        public TResult GetAuthenticationDomains<TResult>(TResult result, string findBy, int? compId, out int count, int? startRow, int? endRow, string orderBy, string sortDir, bool? showActive)
        {
            count = 0;
            // Searches by findBy instead of name. Here showActive may be null.
            return GetAuthenticationDomains(result, null, findBy, compId, showActive, out count, startRow, endRow, orderBy, sortDir);
        }
        /// <summary>
        /// Gets the authentication domains.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="name">The name.</param>
        /// <param name="findBy"></param>
        /// <param name="compId">The id of company</param>
        /// <param name="showActive"></param>
        /// <param name="count">The count.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="endRow">The end row.</param>
        /// <param name="orderBy"></param>
        /// <param name="sortDir"></param>
        /// <returns></returns>
        private TResult GetAuthenticationDomains<TResult>(TResult result, string name, string findBy, int? compId, bool? showActive, out int count, int? startRow, int? endRow, string orderBy, string sortDir)
        {
            count = 0;
            object objResult;
            try
            {
                // Only a DataTable result is supported. Any other TResult throws and is rewrapped
                // below.
                if (typeof(TResult).Name.Equals("DataTable"))
                {
                    objResult = _dataAccess.GetAuthenticationDomains(name, findBy, compId, showActive, out count, startRow, endRow, orderBy, sortDir);
                }
                else
                {
                    throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                // Only the message is kept. The original code, for example ReturnTypeNotSupported,
                // becomes "NotSpecified".
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }

            // The result argument only carries the type and is overwritten.
            result = (TResult)objResult;

            return result;
        }


        /// <summary>
        /// Actives the Deactive domain.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="disable">The disable.</param>
        public void ActiveDeactive(int id, bool disable)
        {
            try
            {
                _dataAccess.ActiveDeactive( id, disable);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }
        }
        /// <summary>
        /// Deletes the authentication domain.
        /// </summary>
        /// <param name="id">The id.</param>
        public void Delete(int id)
        {
            try
            {
                _dataAccess.Delete(id);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }
        }
        /// <summary>
        /// Checks the authentication domain exists.
        /// </summary>
        /// <param name="domainName">Name of the domain.</param>
        /// <returns></returns>
        public bool CheckAuthenticationDomainExists(string domainName)
        {
            try
            {
                return _dataAccess.CheckAuthenticationDomainExists(domainName); 
            }
            catch (System.Exception error)
            {
                // Rethrown as a plain Exception holding only the message. The original type and
                // stack trace are dropped.
                throw new System.Exception(error.Message);
            }
        }
        /// <summary>
        /// Gets the authentication domain by id.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="authenticationId">The authentication id.</param>
        /// <returns>Authentication Domain</returns>
        public TResult GetAuthenticationDomainById<TResult>(TResult result, int authenticationId)
        {
                object objResult;
                try
                {
                    objResult = _dataAccess.GetAuthenticationDomainById(authenticationId, null);
                }catch (System.Exception error)
                {
                    throw new System.Exception(error.Message);
                }
                // Outside the try, so a TResult that doesn't match the returned object throws
                // InvalidCastException unwrapped.
                result = (TResult)objResult;
                return result;
        }
        /// <summary>
        /// Saves the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        /// <param name="compId">The id of company</param>
        public int Save(int? id, string name, string alias, int? compId)
        {
            int result = 0;
            try
            {
                // Returns the id reported by the data access. An id of null is passed through to
                // it unchanged.
                result = _dataAccess.Save(id, name, alias, compId);
            }
            catch (System.Exception error)
            {
                throw new System.Exception(error.Message);
            }
            return result;
        }
    }
}
