/*
 * Returns the permission list from the data-access layer, either as the raw DataTable or as a
 * PermissionGroupCollection built row by row. Get chooses the output shape from the runtime name
 * of its type argument. BindCollection maps each row's columns onto the collection's Add arguments
 * for the collection case.
 */
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Permissions business.
    /// </summary>
    public class PermissionBiz : IPermissionBiz
    {
        #region Private Fields

        /// <summary>
        /// Source of the permissions table. Its Permissions member is read on every Get call, and
        /// nothing is cached here.
        /// </summary>
        private readonly IPermissionDataAccess _dataAccess;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public PermissionBiz(IPermissionDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Gets the specified result.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public TResult Get<TResult>(TResult result)
        {
            object objResult;
            try
            {
                // Dispatch compares only the simple type name, so the namespace of TResult is
                // ignored. For example, Get<DataTable>(null) returns the table itself, while
                // Get<string>(null) reaches the default branch.
                switch (typeof(TResult).Name)
                {
                    case "PermissionGroupCollection":
                        objResult = BindCollection(_dataAccess.Permissions);
                        break;
                    case "DataTable":
                        objResult = _dataAccess.Permissions;
                        break;
                    default:
                        throw new CustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                // The ReturnTypeNotSupported exception from the default branch lands here as well,
                // so callers see the code NotSpecified with the original message. Exceptions of
                // any other type raised by the data access are not caught and pass through
                // unchanged.
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            // The incoming value of result is overwritten; the parameter lets the compiler infer
            // TResult.
            result = (TResult)objResult;
            return result;
        }

        /// <summary>
        /// Binds the collection.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>PermissionGroupCollection.</returns>
        public PermissionGroupCollection BindCollection(DataTable data)
        {
            var permissions = new PermissionGroupCollection();
            // An empty table yields an empty collection, never null.
            if (data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    // Numeric, date and boolean columns are read through ToString and converted by
                    // ExtendsHelper, so a DBNull cell reaches the converter as an empty string.
                    // The argument order must match Add exactly, because several neighbouring
                    // parameters share a type and a swap would still compile.
                    permissions.Add(ExtendsHelper.ToInt(row["PRM_ID"].ToString()), row["PRM_NAME"].ToString(), row["PRM_ALIAS"].ToString(),
                                    row["PRM_GROUP"].ToString(), ExtendsHelper.ToInt(row["PRM_POSITION"].ToString()),
                                    row["PRM_DESCRIPTION"].ToString(), ExtendsHelper.ToDateTime(row["PRM_INSERTDATE"].ToString()),
                                    ExtendsHelper.ToBoolean(row["PRM_GLOBAL"].ToString()), ExtendsHelper.ToBoolean(row["PRM_COMPANY"].ToString()),
                                    ExtendsHelper.ToBoolean(row["PRM_OWNER"].ToString()), ExtendsHelper.ToBoolean(row["PRM_APP"].ToString()), ExtendsHelper.ToInt(row["PRMGRP_ID"].ToString()),
                                    ExtendsHelper.ToInt(row["PRM_ORDER"].ToString()), row["PRMGRP_ALIAS"].ToString(), ExtendsHelper.ToInt(row["PRMGRP_ORDER"].ToString()), ExtendsHelper.ToBoolean(row["PRM_APPPOOL"].ToString()));
                }
            }
            return permissions;
        }

        #endregion Public Methods
    }
}
