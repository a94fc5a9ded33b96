/*
 * Loads the function list from the injected data access. Get returns it as the raw DataTable or as
 * a FunctionCollection, picked by the short name of its type argument.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class FunctionBiz : IFunctionBiz
    {
        private readonly IFunctionDataAccess _dataAccess;

        public FunctionBiz(IFunctionDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #region IFunctionBiz Members

        public TResult Get<TResult>(TResult result)
        {
            object temp;

            try
            {
                var returnType = typeof (TResult).Name;
                // An unsupported type name throws ReturnTypeNotSupported, which the catch below
                // re-raises with code NotSpecified and the same message, so callers never see the
                // original code.
                switch (returnType)
                {
                    case "FunctionCollection":
                        temp = BindFunctions(_dataAccess.Get());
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

        /// <summary>
        /// Copies the ID, NAME and ALIAS columns of each row into a FunctionEntity as strings, with
        /// no numeric conversion; an empty table gives an empty collection.
        /// </summary>
        FunctionCollection BindFunctions(DataTable dataTable)
        {
            var functions = new FunctionCollection();

            foreach (DataRow row in dataTable.Rows)
            {
                functions.Add(new FunctionEntity(row["ID"].ToString(),
                                 row["NAME"].ToString(),
                                 row["ALIAS"].ToString()));
            }

            return functions;
        }
    }
}
