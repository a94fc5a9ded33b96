/*
 * Turns index source rows from the data-access layer into single entities, collections or raw
 * tables, and also looks up a source id and saves new sources. Each public method calls the
 * injected data access, and a private Bind method then copies named columns of the returned
 * DataTable into entity constructors or collection Add overloads. The generic TResult's simple
 * type name picks the output shape, so callers choose it by the type of value they pass in.
 * FenbetoCustomException thrown by the switch or the data access is rethrown with code
 * "NotSpecified".
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    public class IndexSourceBiz : IIndexSourceBiz
    {
        #region Declaration

        /// <summary>
        /// Set once by the constructor and used as the data source for every method here.
        /// </summary>
        private readonly Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces.IIndexSourceDataAccess _dataAccess;

        #endregion Declaration

        public IndexSourceBiz(Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces.IIndexSourceDataAccess dataAccess)
        {
            this._dataAccess = dataAccess;
        }

        #region Methods

        /// <summary>
        /// The incoming result value is never read; it is replaced. IndexSourceEntity runs a Single
        /// query and IndexSourceDetailsEntity runs a Details query. Any other type throws
        /// ReturnTypeNotSupported, which the catch below rethrows as NotSpecified with the same
        /// message. Other exception types pass through unchanged.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id)
        {
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "IndexSourceEntity":
                        result = (TResult)(object)BindEntity(_dataAccess.Get(ResultType.Single, id: id));
                        break;
                    case "IndexSourceDetailsEntity":
                        result = (TResult)(object)BindDetailsEntity(_dataAccess.Get(ResultType.Details, id: id));
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            return result;
        }

        public TResult Get<TResult>(TResult result, Filter filter, out int? count, ResultType resultType)
        {
            // Sets a value before the try, as an out parameter must be assigned. Both supported
            // branches then overwrite it with the data-access count.
            count = 0;

            try
            {
                // resultType drives both the query and, for IndexSourceCollection, which Add
                // overload BindCollection uses. A DataTable request returns the queried table
                // without mapping.
                switch (typeof(TResult).Name)
                {
                    case "IndexSourceCollection":
                        result = (TResult)(object)BindCollection(_dataAccess.Get(resultType, filter, out count), resultType);
                        break;
                    case "DataTable":
                        result = (TResult)(object)_dataAccess.Get(resultType, filter, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                // This catch passes the full exception text, stack trace included, as the new
                // message. The other catches in this class pass only Message.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// This method has no try block, so data-access exceptions reach the caller unchanged. It
        /// returns null when no row matches name and eventId, and otherwise the first row's
        /// IDXSRC_ID. Field&lt;int&gt; throws if that column holds DBNull.
        /// </summary>
        public int? GetId(string name, int? eventId)
        {
            int? result = null;
            DataTable dt = _dataAccess.Get(ResultType.Single, name: name, eventId: eventId);

            if (dt.Rows.Count > 0)
            {
                result = dt.Rows[0].Field<int>("IDXSRC_ID");
            }
            return result;
        }

        public void Save(string name, string alias, string description, int eventId)
        {
            try
            {
                _dataAccess.Save(name, alias, description, eventId);
            }
            catch (FenbetoCustomException ex)
            {
                // Keeps the original message, rethrown under the NotSpecified code.
                throw new FenbetoCustomException("NotSpecified", ex.Message + "");
            }
        }

        #endregion Methods

        #region Bind entity and collection

        /// <summary>
        /// An empty table yields a default-constructed entity rather than null, so a missing id
        /// gives an empty object. Only the first row is read. Each value goes through ToString and
        /// then the ToInt helper.
        /// </summary>
        private IndexSourceEntity BindEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
            {
                return new IndexSourceEntity();
            }

            return new IndexSourceEntity(data.Rows[0]["IDXSRC_ID"].ToString().ToInt(),
                                               data.Rows[0]["IDXSRC_NAME"].ToString(),
                                               data.Rows[0]["IDXSRC_ALIAS"].ToString());
        }

        /// <summary>
        /// Needs the Details column set: the three basic columns, plus details text, insert and
        /// update dates parsed through ToDateTime, and the event id and name.
        /// </summary>
        private IndexSourceDetailsEntity BindDetailsEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
            {
                return new IndexSourceDetailsEntity();
            }

            return new IndexSourceDetailsEntity(data.Rows[0]["IDXSRC_ID"].ToString().ToInt(),
                                                data.Rows[0]["IDXSRC_NAME"].ToString(),
                                                data.Rows[0]["IDXSRC_ALIAS"].ToString(),
                                                data.Rows[0]["IDXSRC_DETAILS"].ToString(),
                                                data.Rows[0]["IDXSRC_INSERTDATE"].ToString().ToDateTime(),
                                                data.Rows[0]["IDXSRC_UPDATEDATE"].ToString().ToDateTime(),
                                                data.Rows[0]["EVENT_ID"].ToString().ToInt(),
                                                data.Rows[0]["EVENT_NAME"].ToString());
        }

        /// <summary>
        /// An empty table returns an empty collection, not null.
        /// </summary>
        private IndexSourceCollection BindCollection(DataTable data, ResultType resultType)
        {
            IndexSourceCollection entities = new IndexSourceCollection();

            if (data.Rows.Count == 0)
            {
                return entities;
            }

            // Single adds three columns per row. Any other ResultType adds eight columns, so its
            // table must include the details, date and event columns or the indexer throws. Rows
            // are added in table order.
            if (resultType == ResultType.Single)
            {
                foreach (DataRow row in data.Rows)
                {
                    entities.Add(row["IDXSRC_ID"].ToString().ToInt(),
                                  row["IDXSRC_NAME"].ToString(),
                                  row["IDXSRC_ALIAS"].ToString());
                }
            }
            else
            {
                foreach (DataRow row in data.Rows)
                {
                    entities.Add(row["IDXSRC_ID"].ToString().ToInt(),
                                  row["IDXSRC_NAME"].ToString(),
                                  row["IDXSRC_ALIAS"].ToString(),
                                  row["IDXSRC_DETAILS"].ToString(),
                                  row["IDXSRC_INSERTDATE"].ToString().ToDateTime(),
                                  row["IDXSRC_UPDATEDATE"].ToString().ToDateTime(),
                                  row["EVENT_ID"].ToString().ToInt(),
                                  row["EVENT_NAME"].ToString());
                }
            }

            return entities;
        }

        #endregion Bind entity and collection
    }
}
