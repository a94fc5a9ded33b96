using System;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.ExceptionHandling;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Class for handling Silent Login's business logic.
    /// </summary>
    public class SilentLoginBiz : ISilentLoginBiz
    {
        #region

        /// <summary>
        /// Every method forwards to this dependency, which the constructor stores as given.
        /// </summary>
        private readonly ISilentLoginDataAccess _dataAccess;

        #endregion
        
        #region CTORS

        /// <summary>
        /// Constructor for the silent login business, instantiating the data access dependency injection.
        /// </summary>
        /// <param name="dataAccess">Silent Login data access</param>
        public SilentLoginBiz(ISilentLoginDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion
        
        #region METHODS

        /// <summary>
        /// This method returns object silent login protocol stored in the database
        /// </summary>
        /// <returns>string.</returns>
        public string Get(Guid protocol)
        {
            var returnValue = string.Empty;

            try
            {
                // Null leaves validateAccessLimit unset for the data layer. Errors from the
                // overload below are already wrapped once, so catching them here wraps them a
                // second time, and the message nests both texts.
                returnValue = Get(protocol, null);
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is caught, and any other exception type passes
                // through unchanged. The caught one is replaced by a new exception with code
                // NotSpecified, and its full ToString text, stack trace included, becomes the
                // message.
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
            return returnValue;
        }

        /// <summary>
        /// This method returns object silent login protocol stored in the database
        /// </summary>
        /// <returns>string.</returns>
        public string Get(Guid protocol, bool? validateAccessLimit )
        {
            var returnValue = string.Empty;

            try
            {
                // validateAccessLimit reaches the data layer exactly as given, null included.
                returnValue = _dataAccess.Get(protocol, validateAccessLimit);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
            return returnValue;
        }

        /// <summary>
        /// Method that returns a datatable with all the silent Login protocol.
        /// </summary>
        /// <param name="filter">Filter that will be use. (Especify name of the column in the filter object) </param>
        /// <param name="orderBy">Order by a especific column name</param>
        /// <param name="sortDir">You can order ASC or DESC</param>
        /// <returns>Datatable with the silent login protocols.</returns>
        public DataTable Get(string protocol, DateTime? expiresFirst, DateTime? expiresLast, DateTime? insertDateFirst, DateTime? insertDateLast, DateTime? updateDateFirst, DateTime? updateDateLast, DateTime? lastAccessFirst, DateTime? lastAccessLast, string module, out int? count, string identification, string user, bool? active, int? limitAccess, Filter filter, string orderBy, string sortDir)
        {
            DataTable returnValue = null;
            // The data access call overwrites count through its own out parameter, so 0 is only
            // the starting value.
            count = 0;

            try
            {
                // Every range bound, the Filter object and both sort arguments go down unchanged,
                // with no defaults or checks applied at this layer.
                returnValue = _dataAccess.Get(protocol, expiresFirst, expiresLast, insertDateFirst, insertDateLast, updateDateFirst, updateDateLast, lastAccessFirst, lastAccessLast, module, out count, identification, user, active, limitAccess, filter, orderBy, sortDir);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
            return returnValue;
        }


        /// <summary>
        /// Method for inserting a new silent login's protocol metadata and XML into the database.
        /// </summary>
        public void Insert(Guid protocol, string xml, DateTime? expires, string module, string identification, string user, short limitAcces)
        { 
            try
            {
                _dataAccess.Insert(protocol, xml, expires, module, identification, user, limitAcces);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
        }

        /// <summary>
        /// Method for deleting a silent login's protocol record in the database.
        /// </summary>
        public void Delete(Guid protocol)
        {
            try
            {
                _dataAccess.Delete(protocol);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
        }

        /// <summary>
        /// Method for updating the Silent login's active protocol parameter in the database.
        /// </summary>
        public void Update(Guid protocol, bool active, string user)
        {
            try
            {
                // Only the active flag and the user go down; error is passed as null.
                _dataAccess.Update(protocol, active, user, null);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
        }

        /// <summary>
        /// Method for updating the Silent login's error record in the database.
        /// </summary>
        public void Update(Guid protocol, string error)
        {
            try
            {
                // Only the error text goes down; active and user are passed as null.
                _dataAccess.Update(protocol, null, null, error);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
        }

        /// <summary>
        /// Method for validating the silent login's protocol access limit.
        /// </summary>
        public void UpdateLimitAccess(Guid protocol)
        {
            try
            {
                _dataAccess.UpdateLimitAccess(protocol);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException(Exceptions.NotSpecified.ToString(), ex.ToString());
            }
        }

        #endregion
    }
}
