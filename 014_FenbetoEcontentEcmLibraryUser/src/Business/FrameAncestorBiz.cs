/*
 * Business layer for frame-ancestor entries, each holding a URL and an optional JWT audience id.
 * Add builds an entity from its arguments and inserts it through the data access. GetAll reads
 * every row and returns it either as the raw DataTable or as a FrameAncestorCollection, depending
 * on the requested TResult type. FenbetoCustomException from the data access is rethrown as a
 * NotSpecified one carrying only the original message.
 */
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Frame Ancestors Biz.
    /// </summary>
    public class FrameAncestorBiz : IFrameAncestorBiz
    {
        private readonly IFrameAncestorDataAccess _dataAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameAncestorBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public FrameAncestorBiz(IFrameAncestorDataAccess dataAccess )
        {
            _dataAccess = dataAccess;
        }

        /// <summary>
        /// Add Frame Ancestor.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="jwtAudienceId"></param>
        public void Add(string url, int? jwtAudienceId)
        {
            FrameAncestorEntity frameAncestor;
            try
            {
                
                // The id and insert date are not set here; only the URL and the optional audience
                // id reach the insert.
                frameAncestor = new FrameAncestorEntity
                {
                    Url = url,
                    JwtAudienceId = jwtAudienceId
                };

                _dataAccess.Insert(frameAncestor);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                frameAncestor = null;
            }
        }

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public TResult GetAll<TResult>(TResult result)
        {
            object objResult = null;
            try
            {
                // The shape is chosen by the simple type name of TResult:
                // "FrameAncestorCollection" gets bound entities and "DataTable" the raw table.
                // Anything else throws, and that exception is rewrapped below as NotSpecified.
                switch (typeof(TResult).Name)
                {
                    case "FrameAncestorCollection":
                        objResult = BindCollection(_dataAccess.GetAll());
                        break;
                    case "DataTable":
                        objResult = _dataAccess.GetAll();
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }

            // The result argument passed in is ignored and replaced by the fetched value.
            result = (TResult)objResult;

            return result;
        }
 
        /// <summary>
        /// Binds the specified data table.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns></returns>
        private FrameAncestorEntity BindEntity(DataTable dataTable)
        {
            // An empty table yields a default entity rather than null; otherwise only the first
            // row is bound.
            if (dataTable.Rows.Count == 0)
                return new FrameAncestorEntity();
            var dataRow = dataTable.Rows[0];
            return new FrameAncestorEntity
                       {
                           Id = dataRow["FRMANCS_ID"].ToString().ToInt(),
                           Url = dataRow["FRMANCS_URL"].ToString(),
                           InsertDate = dataRow["FRMANCS_INSERTDATE"].ToString().ToDateTime(),
                           JwtAudienceId = string.IsNullOrEmpty(dataRow["JWT_AUDIENCE_ID"].ToString()) ? (int?)null : dataRow["JWT_AUDIENCE_ID"].ToString().ToNullableInt(),
                       };
        }

        /// <summary>
        /// Binds the collection.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns></returns>
        private FrameAncestorCollection BindCollection(DataTable dataTable)
        {
            FrameAncestorCollection collection = new FrameAncestorCollection();
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // Each row is added as id, URL, insert date and optional audience id, with the
                    // same empty-to-null rule for the audience column.
                    collection.Add(row["FRMANCS_ID"].ToString().ToInt(),
                                     row["FRMANCS_URL"].ToString(),
                                     row["FRMANCS_INSERTDATE"].ToString().ToDateTime(),
                                     string.IsNullOrEmpty(row["JWT_AUDIENCE_ID"].ToString()) ? (int?)null : row["JWT_AUDIENCE_ID"].ToString().ToNullableInt());
                }

            }
            return collection;
        }
    }
}
