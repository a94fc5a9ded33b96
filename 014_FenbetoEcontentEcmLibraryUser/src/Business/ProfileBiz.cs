using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Profiles business.
    /// </summary>
    public class ProfileBiz : IProfileBiz
    {
        #region Private Fields

        private readonly IProfileDataAccess _dataAccess;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public ProfileBiz(IProfileDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Gets the specified profile identifier.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="id">The identifier.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public TResult Get<TResult>(TResult result, int id)
        {
            object objResult = null;
            // Required only to satisfy the out parameter of data access; the total it receives is
            // discarded here.
            int? count = 0;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ProfileEntity":
                        // Only the identifier filters; every other criterion and the paging bounds
                        // are passed as null.
                        objResult = BindProfileEntity(_dataAccess.Get(id, null, null, null, null, null, null, null,
                                                              out count));
                        break;
                    case "DataTable":
                        objResult = _dataAccess.Get(id, null, null, null, null, null, null, null, out count);
                        break;

                    default:
                        throw new CustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped, with ToString text as the message.
                // Exceptions of any other type from data access propagate unchanged. The same
                // applies to every method below.
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }
            result = (TResult)objResult;
            return result;
        }

        /// <summary>
        /// Gets the specified profile identifier, name and company identifier.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="companyAlias">The company alias.</param>
        /// <param name="disabled">The disabled.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <param name="currentUserId">The current user identifier.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="endRow">The end row.</param>
        /// <param name="count">The count.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public TResult Get<TResult>(TResult result, int? id, string name, string companyAlias, bool? disabled, int? companyId, int? currentUserId, int? startRow, int? endRow, out int? count)
        {
            // Starts at 0. Whichever supported branch runs overwrites it through its own out
            // argument.
            count = 0;
            object objResult;
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ProfileCollection":
                        // Arguments keep the same order as this method's parameters, so the call
                        // maps one to one.
                        objResult = BindProfileCollection(_dataAccess.Get(id, name, companyAlias, disabled, companyId, currentUserId, startRow, endRow, out count));
                        break;
                    case "DataTable":
                        objResult = _dataAccess.Get(id, name, companyAlias, disabled, companyId, currentUserId, startRow, endRow, out count);
                        break;

                    default:
                        throw new CustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)objResult;
            return result;
        }

        /// <summary>
        /// Gets the by permission.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="name">The name.</param>
        /// <param name="companyAlias">The company alias.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <param name="currentUserId">The current user identifier.</param>
        /// <param name="permissionName">Name of the permission.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="endRow">The end row.</param>
        /// <param name="count">The count.</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="sortDir">The sort dir.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public TResult GetByPermission<TResult>(TResult result, string name, string companyAlias, int? companyId, int currentUserId,
            string permissionName, int? startRow, int? endRow, out int? count, string orderBy, string sortDir)
        {
            count = 0;
            object objResult;
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "ProfileCollection":
                        // Data access expects currentUserId and permissionName before companyId,
                        // which is a different order from this method's parameters. Any change has
                        // to follow the data access signature, not this one.
                        objResult = BindProfileCollection(_dataAccess.GetbyPermission(name, companyAlias, currentUserId, permissionName,
                                                                                     companyId, startRow, endRow, out count, orderBy, sortDir));
                        break;
                    case "DataTable":
                        objResult = _dataAccess.GetbyPermission(name, companyAlias, currentUserId, permissionName, companyId,
                                                                startRow, endRow, out count, orderBy, sortDir);
                        break;

                    default:
                        throw new CustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)objResult;
            return result;
        }

        /// <summary>
        /// Gets the by process.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="currentUserId">The current user identifier.</param>
        /// <param name="permissionName">Name of the permission.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <returns>DataTable.</returns>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public DataTable GetByProcess(int processId, int currentUserId, string permissionName, int? companyId)
        {
            try
            {
                // No type dispatch here; the table is always returned raw.
                return _dataAccess.GetByProcess(processId, currentUserId, permissionName, companyId);
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Saves the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <param name="userLogin">The user login.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public int Save(string name, string description, int? companyId, string userLogin)
        {
            // Only returned if data access completed, because a failure rethrows before this value
            // is used.
            var newId = 0;
            try
            {
                // A null identifier separates this overload from the update overload below, which
                // passes an existing id. The value returned is the identifier reported by data
                // access.
                newId = _dataAccess.Save(null, name, description, companyId, userLogin);
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return newId;
        }

        /// <summary>
        /// Saves the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <param name="userLogin">The user login.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public void Save(int id, string name, string description, int? companyId, string userLogin)
        {
            try
            {
                _dataAccess.Save(id, name, description, companyId, userLogin);
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Disableds the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="disabled">if set to <c>true</c> [disabled].</param>
        /// <param name="userLogin">The user login.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public void Disabled(int id, bool disabled, string userLogin)
        {
            try
            {
                _dataAccess.Disabled(id, disabled, userLogin);
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Deletes the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public void Delete(int id)
        {
            try
            {
                _dataAccess.Delete(id);
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Binds the profile collection.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>ProfileCollection.</returns>
        private ProfileCollection BindProfileCollection(DataTable dataTable)
        {
            var profiles = new ProfileCollection();
            // An empty table yields an empty collection, never null.
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // The ToInt, ToDateTime and ToBoolean extensions get the ToString text, so a
                    // DBNull column reaches them as an empty string.
                    profiles.Add(new ProfileEntity(
                        row["PRF_ID"].ToString().ToInt(), row["PRF_NAME"].ToString(), row["PRF_DESCRIPTION"].ToString(),
                        row["COMP_ID"].ToString().ToInt(), row["COMP_ALIAS"].ToString(),
                        row["PRF_INSERTDATE"].ToString().ToDateTime(), row["PRF_UPDATEDATE"].ToString().ToDateTime(),
                        row["USER_LOGIN"].ToString(), row["PRF_DISABLED"].ToString().ToBoolean()));
                }
            }
            return profiles;
        }

        /// <summary>
        /// Binds the profile entity.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>ProfileEntity.</returns>
        private ProfileEntity BindProfileEntity(DataTable dataTable)
        {
            // Only the first row is bound; an empty table returns null.
            if (dataTable.Rows.Count > 0)
            {
                return new ProfileEntity(dataTable.Rows[0]["PRF_ID"].ToString().ToInt(), dataTable.Rows[0]["PRF_NAME"].ToString(), dataTable.Rows[0]["PRF_DESCRIPTION"].ToString(),
                    dataTable.Rows[0]["COMP_ID"].ToString().ToInt(), dataTable.Rows[0]["COMP_ALIAS"].ToString(), dataTable.Rows[0]["PRF_INSERTDATE"].ToString().ToDateTime(), dataTable.Rows[0]["PRF_UPDATEDATE"].ToString().ToDateTime(),
                    dataTable.Rows[0]["USER_LOGIN"].ToString(), dataTable.Rows[0]["PRF_DISABLED"].ToString().ToBoolean());
            }
            return null;
        }

        #endregion Private Methods
    }
}
