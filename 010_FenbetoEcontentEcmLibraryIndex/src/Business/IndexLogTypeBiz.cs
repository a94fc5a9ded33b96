/*
 * Lists the index log types, with an optional application type id passed to the query, as either
 * the raw DataTable or a collection of id/description entities, depending on the requested result
 * type.
 */
using System;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    public class IndexLogTypeBiz : IIndexLogTypeBiz
    {
        #region [ Fields, Properties and Indexers ]

        private readonly IIndexLogTypeDataAccess _dataAccess;

        #endregion

        #region [ Constructors ]
        
        public IndexLogTypeBiz(IIndexLogTypeDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// The result argument only fixes TResult and is overwritten. Any type name other than the
        /// two cases throws ReturnTypeNotSupported, which the catch below turns into a NotSpecified
        /// error with the same message.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? appTypeId)
        {
            object indexLogTypeResult;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "IndexLogTypeCollection":
                        indexLogTypeResult = BindIndexLogTypeCollection(_dataAccess.Get(appTypeId));
                        break;
                    
                    case "DataTable":
                        indexLogTypeResult = _dataAccess.Get(appTypeId);
                        break;

                    default: throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.Message);
            }

            result = (TResult) indexLogTypeResult;

            return result;
        }

        #endregion

        #region [ Private Methods ]

        /// <summary>
        /// Each row contributes its LOGTYPE_ID and LOGTYPE_DESC, in table order. Other columns are
        /// ignored, and an empty table returns an empty collection.
        /// </summary>
        private IndexLogTypeCollection BindIndexLogTypeCollection(DataTable dataTable)
        {
            var result = new IndexLogTypeCollection();
            if (dataTable.Rows.Count == 0) return result;

            foreach (DataRow row in dataTable.Rows)
                result.Add(new IndexLogTypeEntity(row["LOGTYPE_ID"].ToString().ToInt(),
                                                  row["LOGTYPE_DESC"].ToString()
                                                 )
                          );

            return result;
        }

        #endregion
    }
}
