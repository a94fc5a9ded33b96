/*
 * Reads and saves the fields of an advanced pick-list query through procedures in the
 * p_PickListQueryField package on the helper's default connection. Reads filter either by field
 * name or by query id and leave the other parameter as DBNull. Save writes a whole collection with
 * one procedure call per field inside a single transaction, so the batch commits together.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess
{
    public class PickListQueryFieldDataAccess : BaseDataAccess, IPickListQueryFieldDataAccess
    {
        #region Constructors
        public PickListQueryFieldDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Looks up fields by name. Only ResultType.Simple runs spGetPickListQueryField; any other
        /// result type still opens and closes the connection but returns null.
        /// </summary>
        public DataTable Get(string name, ResultType resultType)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("pickListQueryFieldName", ParameterDirection.Input, name, DbType.String, true);
            parameters.Add("pickListQueryId", ParameterDirection.Input, DBNull.Value, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();

            result = resultType == ResultType.Simple ? conn.Execute<DataTable>(result, "p_PickListQueryField", "spGetPickListQueryField", parameters) : null;
            
            conn.Close();

            return result;
        }

        /// <summary>
        /// Returns the fields of one query by its id, with the name parameter sent as DBNull.
        /// </summary>
        public DataTable GetField(int pickListQueryId)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("pickListQueryFieldName", ParameterDirection.Input, DBNull.Value, DbType.String, true);
            parameters.Add("pickListQueryId", ParameterDirection.Input, pickListQueryId, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();
            result = conn.Execute<DataTable>(result, "p_PickListQueryField", "spGetPickListQueryField", parameters);
            
            conn.Close();
            
            return result;
        }

        /// <summary>
        /// Builds a fresh parameter set for each field and calls spSavePickListAdvancedQueryFields
        /// once per field, all on one transaction. A custom exception from any call rolls back
        /// every field written so far in this batch and is rethrown with code NotSpecified and its
        /// message. The connection is closed in finally either way.
        /// </summary>
        public void Save(PickListQueryFieldCollection fields)
        {
            var conn = ConnectionHelper.FenbetoConnection;
            int result = 0;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);
                foreach (PickListQueryFieldEntity field in fields)
                {
                    ParameterCollection parameters = new ParameterCollection();
                    parameters.Add("advancedQueryId", ParameterDirection.Input, field.PickListQueryId, DbType.Int32, false);
                    parameters.Add("name", ParameterDirection.Input, field.Name, DbType.String, false);
                    // OperatorType is sent as text, while CriteriaType, SortType and Union are
                    // cast to their integer values.
                    parameters.Add("operator", ParameterDirection.Input, field.OperatorType, DbType.String, true);
                    parameters.Add("criteriaType", ParameterDirection.Input, (int)field.CriteriaType, DbType.Int32, true);
                    parameters.Add("criteria", ParameterDirection.Input, field.Criteria, DbType.String, true);
                    parameters.Add("sortType", ParameterDirection.Input, (int)field.SortType, DbType.Int32, false);
                    parameters.Add("union", ParameterDirection.Input, (int)field.Union, DbType.Int32, true);
                    parameters.Add("mask", ParameterDirection.Input, field.Mask, DbType.String, true);
                    parameters.Add("required", ParameterDirection.Input, field.Required, DbType.Boolean, true);
                    parameters.Add("visible", ParameterDirection.Input, field.Visible, DbType.Boolean, true);
                    parameters.Add("order", ParameterDirection.Input, field.Order, DbType.Int32, true);

                    conn.Execute<int>(result, "p_PickListQueryField", "spSavePickListAdvancedQueryFields", parameters);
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
