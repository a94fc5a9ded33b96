/*
 * Reads, saves and deletes a user's stored preference value keyed by user, process, profile, pick
 * list and search type, passing each call to the preference data access. Get returns either the
 * raw DataTable or a UserPreferenceEntity built from its first row, depending on the requested
 * result type. A FenbetoCustomException from these calls is rethrown with code NotSpecified and
 * the original text; other exceptions propagate unchanged.
 */
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    public class UserPreferenceBiz : IUserPreferenceBiz
    {
        private readonly IUserPreferenceDataAccess _dataAccess;

        ///<summary>
        /// Default constructor.
        ///</summary>
        public UserPreferenceBiz(IUserPreferenceDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        ///<summary>
        /// Get the preference for the specific process.
        ///</summary>
        public TResult Get<TResult>(TResult result, int userId, int? processId, int? profileId, int? pickListId, string searchType)
        {
            object ret;

            try
            {
                // The branch is chosen by the simple name of TResult; the result argument is never
                // read and only lets callers fix TResult by inference.
                switch (typeof(TResult).Name)
                {
                    case "UserPreferenceEntity":
                        ret = BindUserPreferenceEntity(_dataAccess.Get(userId, processId, profileId, pickListId, searchType));
                        break;

                    case "DataTable":
                        ret = _dataAccess.Get(userId, processId, profileId, pickListId, searchType);
                        break;

                    default:
                        // This is itself a FenbetoCustomException, so the catch below rethrows it
                        // as NotSpecified with this message inside its text.
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return (TResult)ret;
        }

        /// <summary>
        /// Save the preference information for this user and process.
        /// </summary>
        public void Save(int userId, int? processId, int? profileId, int? pickListId, string value, string searchType)
        {
            try
            {
                _dataAccess.Save(userId, processId, profileId, pickListId, value, searchType);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        ///<summary>
        /// Delete the preference information for this user and process.
        ///</summary>
        public void Delete(int? userId, int? processId, int? profileId, int? pickListId, string searchType)
        {
            try
            {
                // Unlike Save, userId is nullable here and is handed to the data access as given.
                _dataAccess.Delete(userId, processId, profileId, pickListId, searchType);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        #region Private methods

        private UserPreferenceEntity BindUserPreferenceEntity(DataTable dataTable)
        {
            var result = new UserPreferenceEntity();

            // A null or empty table yields a default-constructed entity, never null; only the
            // first row is read, and DBNull columns reach the converters as empty strings through
            // ToString.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                result = new UserPreferenceEntity(Helper.ExtendsHelper.ToInt(dataTable.Rows[0]["USER_ID"].ToString()),
                    Helper.ExtendsHelper.ToNullableInt(dataTable.Rows[0]["PROC_ID"].ToString()),
                    Helper.ExtendsHelper.ToNullableInt(dataTable.Rows[0]["PRF_ID"].ToString()),
                    Helper.ExtendsHelper.ToNullableInt(dataTable.Rows[0]["PICK_ID"].ToString()),
                    dataTable.Rows[0]["USRPRF_VALUE"].ToString());
            }

            return result;
        }
        #endregion
    }
}
