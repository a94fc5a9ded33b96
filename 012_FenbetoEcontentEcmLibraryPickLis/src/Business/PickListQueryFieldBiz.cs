using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Business
{
    public class PickListQueryFieldBiz : IPickListQueryFieldBiz
    {
        #region Constructor

        private readonly IPickListQueryFieldDataAccess _dataAccess;

        public PickListQueryFieldBiz(IPickListQueryFieldDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion

        /// <summary>
        /// This method Get the Query Fields by name
        /// </summary>
        public TResult Get<TResult>(TResult result, string name)
        {
            return Bind(result, _dataAccess.Get(name, ResultType.Simple));
        }

        /// <summary>
        /// This method Get the Fields of a PickList Query
        /// </summary>
        public TResult GetByPickListQuery<TResult>(TResult result, int pickListQueryId)
        {
            return Bind(result, _dataAccess.GetField(pickListQueryId));
        }

        public void Save(PickListQueryFieldCollection queryFieldsCollection)
        {
            _dataAccess.Save(queryFieldsCollection);
        }

        private static TResult Bind<TResult>(TResult result, DataTable dataTable)
        {
            switch (typeof(TResult).Name)
            {
                case "PickListQueryFieldCollection":
                    var collection = new PickListQueryFieldCollection();
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        collection.Add(new PickListQueryFieldEntity
                        {
                            PickListQueryId = dr["ADVQUERY_ID"].ToString().ToInt(),
                            Name = dr["AQF_FIELD"].ToString(),
                            OperatorType = dr["AQF_OPERATOR"].ToString(),
                            CriteriaType = (CriteriaTypes)dr["AQF_CRITERIATYPE"].ToString().ToInt(),
                            Criteria = dr["AQF_CRITERIA"].ToString(),
                            SortType = (SortTypes)dr["AQF_SORTTYPE"].ToString().ToInt(),
                            Union = (UnionTypes)dr["AQF_UNION"].ToString().ToInt(),
                            Mask = dr["AQF_MASK"].ToString(),
                            Required = dr["AQF_REQUERID"].ToString().ToBoolean(),
                            Visible = dr["AQF_VISIBLE"].ToString().ToBoolean(),
                            Order = dr["AQF_ORDER"].ToString().ToInt()
                        });
                    }
                    result = (TResult)(object)collection;
                    break;
                case "DataTable":
                    result = (TResult)(object)dataTable;
                    break;
                default:
                    throw new FenbetoCustomException("ReturnTypeNotSupported",
                        "Return type '" + typeof(TResult).ToString() + "' is not supported.");
            }

            return result;
        }
    }
}
