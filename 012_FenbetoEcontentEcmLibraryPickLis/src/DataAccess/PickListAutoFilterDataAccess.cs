using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess
{
    public class PickListAutoFilterDataAccess : BaseDataAccess, IPickListAutoFilterDataAccess
    {
        #region Constructors
        public PickListAutoFilterDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }
        #endregion

        #region Methods
        public DataTable Get(int? pickId, string fieldName, string dataName)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("pickListId", ParameterDirection.Input, pickId, DbType.Int32, true);
            parameters.Add("fieldName", ParameterDirection.Input, fieldName, DbType.String, true);
            parameters.Add("dataName", ParameterDirection.Input, dataName, DbType.String, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();
            result = conn.Execute<DataTable>(result, "p_PickList", "spGetPickListAutoFilter", parameters);
            conn.Close();

            return result;
        }

        public void Save(int pickListId, PickListAutoFilterCollection fields, string userLogin)
        {
            var conn = ConnectionHelper.FenbetoConnection;
            int result = 0;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                ParameterCollection parameters = new ParameterCollection();
                parameters.Add("pickListId", ParameterDirection.Input, pickListId, DbType.Int32, false);
                conn.Execute<int>(result, "p_PickList", "spDelPickListAutoFilter", parameters);

                foreach (PickListAutoFilterEntity field in fields)
                {
                    parameters = new ParameterCollection();
                    parameters.Add("pickListId", ParameterDirection.Input, pickListId, DbType.Int32, false);
                    parameters.Add("fieldName", ParameterDirection.Input, field.FieldName, DbType.String, false);
                    parameters.Add("dataName", ParameterDirection.Input, field.DataName, DbType.String, false);
                    parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, true);

                    conn.Execute<int>(result, "p_PickList", "spSavePickListAutoFilter", parameters);
                }
                conn.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        #endregion
    }
}
