using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Business
{
    public class PickListAutoFilterBiz : IPickListAutoFilterBiz
    {
        #region Constructor

        private readonly IPickListAutoFilterDataAccess _dataAccess;

        public PickListAutoFilterBiz(IPickListAutoFilterDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion

        /// <summary>
        /// This method Get a collection of PickList Auto Filter Entity
        /// </summary>
        public TResult Get<TResult>(TResult result, int? pickId, string fieldName = null, string dataName = null)
        {
            object objReturn = null;

            switch (typeof(TResult).Name)
            {
                case "PickListAutoFilterCollection":
                    var collection = new PickListAutoFilterCollection();
                    foreach (DataRow dr in _dataAccess.Get(pickId, fieldName, dataName).Rows)
                    {
                        collection.Add(new PickListAutoFilterEntity(dr["PICK_ID"].ToString().ToInt(),
                            dr["PICKFLT_FIELDNAME"].ToString(), dr["PICKFLT_DATANAME"].ToString()));
                    }
                    objReturn = collection;
                    break;
                case "DataTable":
                    objReturn = _dataAccess.Get(pickId, fieldName, dataName);
                    break;
                default:
                    throw new FenbetoCustomException("ReturnTypeNotSupported",
                        "Return type '" + typeof(TResult).ToString() + "' is not supported.");
            }

            result = (TResult)objReturn;
            return result;
        }

        /// <summary>
        /// This method Save the Auto Filters of a PickList
        /// </summary>
        public void Save(int pickListId, PickListAutoFilterCollection queryFieldsCollection, string userLogin)
        {
            _dataAccess.Save(pickListId, queryFieldsCollection, userLogin);
        }
    }
}
