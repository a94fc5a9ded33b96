/*
 * Loads the country list through the injected data access. Get returns it either as the raw
 * DataTable or as a CountryCollection, depending on the type argument the caller supplies. The
 * collection is built row by row from the CNT_ID and CNT_NAME columns.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class CountryBiz : ICountryBiz
    {
        private readonly ICountryDataAccess _dataAccess;

        public CountryBiz(ICountryDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #region ICountryBiz Members

        /// <summary>
        /// The value of result is ignored; only the short Name of TResult picks the branch, so any
        /// type called CountryCollection or DataTable matches whatever its namespace. Any
        /// FenbetoCustomException, including the unsupported-type case, reaches the caller
        /// re-raised with code NotSpecified and the original message.
        /// </summary>
        public TResult Get<TResult>(TResult result)
        {
            object temp;

            try
            {
                var returnType = typeof (TResult).Name;
                switch (returnType)
                {
                    case "CountryCollection":
                        temp = BindCollection(_dataAccess.Get());
                        break;
                    case "DataTable":
                        temp = _dataAccess.Get();
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", string.Format("Return type '{0}' is not supported.", typeof (TResult).ToString()));
                }
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            result = (TResult)temp;

            return result;
        }

        #endregion

        CountryCollection BindCollection(DataTable data)
        {
            var countries = new CountryCollection();

            // An empty table skips the loop and returns an empty collection rather than null.
            if (data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    countries.Add(ExtendsHelper.ToInt(row["CNT_ID"].ToString()),
                                  row["CNT_NAME"].ToString());
                }
            }

            return countries;
        }
    }
}
