using System.Linq;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Business
{
    public class PickListQueryBiz : IPickListQueryBiz
    {
        #region Constructor

        private readonly IPickListQueryDataAccess _dataAccess;

        public PickListQueryBiz(IPickListQueryDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion

        /// <summary>
        /// This method Get a PickList Query Entity or PickList Query Details Entity
        /// </summary>
        public TResult Get<TResult>(TResult result, int id)
        {
            object objReturn = null;

            switch (typeof(TResult).Name)
            {
                case "PickListQueryEntity":
                    objReturn = BindCollection(_dataAccess.Get(id, ResultType.Simple), ResultType.Simple).FirstOrDefault();
                    break;
                case "PickListQueryDetailsEntity":
                    objReturn = BindCollection(_dataAccess.Get(id, ResultType.Detailed), ResultType.Detailed).FirstOrDefault();
                    break;
                default:
                    throw new FenbetoCustomException("ReturnTypeNotSupported",
                        "Return type '" + typeof(TResult).ToString() + "' is not supported.");
            }

            result = (TResult)objReturn;
            return result;
        }

        /// <summary>
        /// This method Get the Queries of a PickList
        /// </summary>
        public TResult GetByPickList<TResult>(TResult result, int pickListId, ResultType resultType)
        {
            object objReturn = null;

            switch (typeof(TResult).Name)
            {
                case "PickListQueryCollection":
                    objReturn = BindCollection(_dataAccess.GetByPickList(pickListId, resultType), resultType);
                    break;
                case "DataTable":
                    objReturn = _dataAccess.GetByPickList(pickListId, resultType);
                    break;
                default:
                    throw new FenbetoCustomException("ReturnTypeNotSupported",
                        "Return type '" + typeof(TResult).ToString() + "' is not supported.");
            }

            result = (TResult)objReturn;
            return result;
        }

        public int Save(int id, int pickId, string name, string alias, string description)
        {
            return _dataAccess.Save(id, pickId, name, alias, description);
        }

        public void Delete(int id)
        {
            _dataAccess.Delete(id);
        }

        private static PickListQueryCollection BindCollection(DataTable dataTable, ResultType resultType)
        {
            var collection = new PickListQueryCollection();

            foreach (DataRow dr in dataTable.Rows)
            {
                if (resultType == ResultType.Simple)
                {
                    collection.Add(new PickListQueryEntity(dr["ADVQUERY_ID"].ToString().ToInt(), dr["PICK_ID"].ToString().ToInt(),
                        dr["ADVQUERY_NAME"].ToString(), dr["ADVQUERY_ALIAS"].ToString()));
                }
                else
                {
                    collection.Add(new PickListQueryDetailsEntity(dr["ADVQUERY_ID"].ToString().ToInt(), dr["PICK_ID"].ToString().ToInt(),
                        dr["ADVQUERY_NAME"].ToString(), dr["ADVQUERY_ALIAS"].ToString(), dr["ADVQUERY_DETAILS"].ToString(),
                        dr["ADVQUERY_INSERTDATE"].ToString().ToDateTime(), dr["ADVQUERY_UPDATEDATE"].ToString().ToDateTime()));
                }
            }

            return collection;
        }
    }
}
