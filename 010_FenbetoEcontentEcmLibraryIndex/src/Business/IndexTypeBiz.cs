/*
 * Maps index type rows from the data-access layer into single entities, collections or a raw
 * DataTable. Both Get overloads call the injected data access, and a private Bind method then
 * copies INDTYPE_ columns into entity constructors or collection Add overloads. The simple name of
 * TResult picks the output shape. FenbetoCustomException from the switch or the data access is
 * rethrown with code "NotSpecified" and the original message.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    public class IndexTypeBiz : IIndexTypeBiz
    {
        #region Declaration

        /// <summary>
        /// Set by the constructor and the only data source for both Get overloads.
        /// </summary>
        private readonly IIndexTypeDataAccess _dataAccess;

        #endregion Declaration

        public IndexTypeBiz(IIndexTypeDataAccess dataAccess)
        {
            this._dataAccess = dataAccess;
        }

        #region Methods

        /// <summary>
        /// Passes null as the second data-access argument. IndexTypeCollection honours resultType.
        /// DataTable always queries Details, whatever resultType is: a caller passing Single still
        /// receives the Details table.
        /// </summary>
        public TResult Get<TResult>(TResult result, ResultType resultType)
        {
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "IndexTypeCollection":
                        result = (TResult)(object)BindCollection(_dataAccess.Get(resultType, null), resultType);
                        break;
                    case "DataTable":
                        result = (TResult)(object)_dataAccess.Get(ResultType.Details, null);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is wrapped; other exceptions reach the caller as
                // thrown.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// The id is passed positionally as the second data-access argument. IndexTypeEntity runs a
        /// Single query and IndexTypeDetailsEntity runs a Details query. Any other type name throws
        /// ReturnTypeNotSupported, which the catch rethrows as NotSpecified.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id)
        {
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "IndexTypeEntity":
                        result = (TResult)(object)BindEntity(_dataAccess.Get(ResultType.Single, id));
                        break;
                    case "IndexTypeDetailsEntity":
                        result = (TResult)(object)BindDetailsEntity(_dataAccess.Get(ResultType.Details, id));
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

        #endregion Methods

        #region Bind entity and collection

        /// <summary>
        /// An empty table yields a default-constructed entity instead of null. Only the first row
        /// is read, and the id goes through ToString and then ToInt.
        /// </summary>
        private IndexTypeEntity BindEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
            {
                return new IndexTypeEntity();
            }

            return new IndexTypeEntity(data.Rows[0]["INDTYPE_ID"].ToString().ToInt(),
                                            data.Rows[0]["INDTYPE_NAME"].ToString(),
                                            data.Rows[0]["INDTYPE_ALIAS"].ToString());
        }

        /// <summary>
        /// Reads six columns from the first row, with the insert and update dates parsed through
        /// the ToDateTime helper.
        /// </summary>
        private IndexTypeDetailsEntity BindDetailsEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
            {
                return new IndexTypeDetailsEntity();
            }

            return new IndexTypeDetailsEntity(data.Rows[0]["INDTYPE_ID"].ToString().ToInt(),
                                              data.Rows[0]["INDTYPE_NAME"].ToString(),
                                              data.Rows[0]["INDTYPE_ALIAS"].ToString(),
                                              data.Rows[0]["INDTYPE_DETAILS"].ToString(),
                                              data.Rows[0]["INDTYPE_INSERTDATE"].ToString().ToDateTime(),
                                              data.Rows[0]["INDTYPE_UPDATEDATE"].ToString().ToDateTime());
        }

        /// <summary>
        /// An empty table returns an empty collection.
        /// </summary>
        private IndexTypeCollection BindCollection(DataTable data, ResultType resultType)
        {
            IndexTypeCollection entities = new IndexTypeCollection();

            if (data.Rows.Count == 0)
            {
                return entities;
            }

            // Single uses the three-argument Add. Any other ResultType uses the six-argument Add,
            // which needs the details and date columns in the table. Rows are added in table
            // order.
            if (resultType == ResultType.Single)
            {
                foreach (DataRow row in data.Rows)
                {
                    entities.Add(row["INDTYPE_ID"].ToString().ToInt(),
                                                  row["INDTYPE_NAME"].ToString(),
                                                  row["INDTYPE_ALIAS"].ToString());
                }
            }
            else
            {
                foreach (DataRow row in data.Rows)
                {
                    entities.Add(row["INDTYPE_ID"].ToString().ToInt(),
                                  row["INDTYPE_NAME"].ToString(),
                                  row["INDTYPE_ALIAS"].ToString(),
                                  row["INDTYPE_DETAILS"].ToString(),
                                  row["INDTYPE_INSERTDATE"].ToString().ToDateTime(),
                                  row["INDTYPE_UPDATEDATE"].ToString().ToDateTime());
                }
            }

            return entities;
        }

        #endregion Bind entity and collection
    }
}
