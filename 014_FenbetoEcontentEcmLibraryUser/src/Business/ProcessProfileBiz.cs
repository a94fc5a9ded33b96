using System;
using System.Data;
using System.Data.SqlTypes;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// ProcessProfile business.
    /// </summary>
    public class ProcessProfileBiz : IProcessProfileBiz
    {
        #region Private Fields

        private readonly IProcessProfileDataAccess _dataAccess;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessProfileBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public ProcessProfileBiz(IProcessProfileDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion Public Constructors


        /// <summary>
        /// Save by the specified profile and process.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="profileId">The profile identifier.</param>
        /// <param name="setting">The setting.</param>
        /// <param name="publishedFile">The published file.</param>
        /// <param name="userLogin">The user login.</param>
        /// <param name="xmlHashCode">The XML hash code.</param>
        /// <param name="userId">The user identifier.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public void save(int processId, int profileId, string setting, string publishedFile,
            string userLogin, int xmlHashCode,long userId)
        {
            try
            {
                // All arguments are forwarded unchanged. Unlike Get in this class, this catches
                // every exception type and keeps only its message, so the original type and stack
                // trace are not carried over.
                _dataAccess.Save(processId, profileId, setting, publishedFile, userLogin, 
                    xmlHashCode, userId);
            }
            catch (Exception ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }


        /// <summary>
        /// Delete by the specified process and profile.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="profileId">The profile identifier.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public void Delete(int processId, int profileId)
        {
            try
            {
                // Same wrapping as save: any exception becomes "NotSpecified" with only the
                // original message.
                _dataAccess.Delete(processId, profileId);
            }
            catch (Exception ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        #region Public Methods

        /// <summary>
        /// Gets the specified profile and process identifier.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="profileId">The profile identifier.</param>
        /// <param name="processId">The process identifier.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public TResult Get<TResult>(TResult result, int? profileId, int? processId)
        {
            object objResult;
            try
            {
                // Every supported case queries data access with the same filters. The DataTable
                // case returns the raw table without binding.
                switch (typeof(TResult).Name)
                {
                    case "ProcessProfileCollection":
                        objResult = BindProcessProfileCollection(_dataAccess.Get(profileId, processId));
                        break;
                    case "ProcessProfileEntity":
                        objResult = BindProcessProfileEntity(_dataAccess.Get(profileId, processId));
                        break;
                    case "DataTable":
                        objResult = _dataAccess.Get(profileId, processId);
                        break;
                    default:
                        throw new CustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                // Convert.ToString on an exception returns its ToString text, so the new message
                // carries the inner type name and stack trace, not just the message.
                throw new CustomException.FenbetoCustomException("NotSpecified", Convert.ToString(ex));
            }
            result = (TResult)objResult;
            return result;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Binds the process profile collection.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>ProcessProfileCollection.</returns>
        private ProcessProfileCollection BindProcessProfileCollection(DataTable dataTable)
        {
            var processProfiles = new ProcessProfileCollection();
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // Field<T> throws InvalidCastException on a NULL in the int and DateTime
                    // columns. Only PROCPRF_HASHCODE, read as int?, accepts NULL. String columns
                    // map NULL to null.
                    processProfiles.Add(new ProcessProfileEntity(row.Field<int>("PROC_ID"),
                                        row.Field<int>("PRF_ID"),
                                        row.Field<string>("PROCPRF_SETTING"),
                                        row.Field<string>("PROCPRF_PUBLISHEDFILE"),
                                        row.Field<DateTime>("PROCPRF_INSERTDATE"),
                                        row.Field<DateTime>("PROCPRF_UPDATEDATE"),
                                        row.Field<string>("USER_LOGIN"),
                                        row.Field<int?>("PROCPRF_HASHCODE")));
                }
            }
            return processProfiles;
        }

        /// <summary>
        /// Binds the process profile entity.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>ProcessProfileEntity.</returns>
        private ProcessProfileEntity BindProcessProfileEntity(DataTable dataTable)
        {
            // Only the first row is bound and any further rows are ignored. An empty table returns
            // null, whereas the collection binder returns an empty collection.
            if (dataTable.Rows.Count > 0)
            {
                var row = dataTable.Rows[0];

                return new ProcessProfileEntity(row.Field<int>("PROC_ID"),
                                                        row.Field<int>("PRF_ID"),
                                                        row.Field<string>("PROCPRF_SETTING"),
                                                        row.Field<string>("PROCPRF_PUBLISHEDFILE"),
                                                        row.Field<DateTime>("PROCPRF_INSERTDATE"),
                                                        row.Field<DateTime>("PROCPRF_UPDATEDATE"),
                                                        row.Field<string>("USER_LOGIN"),
                                                        row.Field<int?>("PROCPRF_HASHCODE"));
            }

            return null;
        }

        #endregion Private Methods
    }
}
