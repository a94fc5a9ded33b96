/*
 * Reads, saves and deletes the advanced queries attached to a pick list through procedures in the
 * p_PickListQuery package. Each call uses the helper's default connection, which is opened and
 * closed within the method. The two read methods share their procedures and differ only in which
 * id parameter is set and which is DBNull. ResultType.Simple selects spGetPickListQuery, and any
 * other value selects spGetPickListQueryDetails.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess
{
    public class PickListQueryDataAccess : BaseDataAccess, IPickListQueryDataAccess
    {
        #region Constructors
        public PickListQueryDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {

        }
        #endregion

        #region Methods
        /// <summary>
        /// Looks up one query by its own id and sends pickListId as DBNull.
        /// </summary>
        public DataTable Get(int id, ResultType resultType)
        {
            DataTable result = null;
            
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("pickListQueryId", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("pickListId", ParameterDirection.Input, DBNull.Value, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();
            result = resultType == ResultType.Simple ? result = conn.Execute<DataTable>(result, "p_PickListQuery", "spGetPickListQuery", parameters) : conn.Execute<DataTable>(result, "p_PickListQuery", "spGetPickListQueryDetails", parameters);
            conn.Close();

            return result;
        }

        /// <summary>
        /// Lists every query of one pick list: the query id is sent as DBNull and only the pick
        /// list id is set.
        /// </summary>
        public DataTable GetByPickList(int pickListId, ResultType resultType)
        {
            DataTable result = null;
            
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("pickListQueryId", ParameterDirection.Input, DBNull.Value, DbType.Int32, true);
            parameters.Add("pickListId", ParameterDirection.Input, pickListId, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();
            result = resultType == ResultType.Simple ? result = conn.Execute<DataTable>(result, "p_PickListQuery", "spGetPickListQuery", parameters) : conn.Execute<DataTable>(result, "p_PickListQuery", "spGetPickListQueryDetails", parameters);
            conn.Close();
            return result;
        }

        /// <summary>
        /// Saves one query through spSavePickListAdvancedQuery and returns its id. Since id is
        /// input-output, a non-empty returned id replaces the argument; otherwise the id passed in
        /// is returned unchanged, so an input of 0 stays 0 when the procedure sends nothing back.
        /// </summary>
        public int Save(int id, int pickId, string name, string alias, string description)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, false);
            parameters.Add("pickId", ParameterDirection.Input, pickId, DbType.Int32, false);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, false);
            parameters.Add("details", ParameterDirection.Input, description, DbType.String, true);
            
            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();
            conn.Execute<int>(id, "p_PickListQuery", "spSavePickListAdvancedQuery", parameters);
            
            if (conn.OutputParameters.Count > 0 && !string.IsNullOrEmpty(conn.OutputParameters["id"].Value.ToString()))
            {
                id = conn.OutputParameters["id"].Value.ToString().ToInt();
            }

            conn.Close();

            return id;
        }

        /// <summary>
        /// Deletes one query inside a ReadCommitted transaction. Any exception rolls the
        /// transaction back and is rethrown as a custom exception with code NotSpecified that
        /// carries only the original message. The finally block closes the connection on both
        /// paths.
        /// </summary>
        public void Delete(int id)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("advancedQueryId", ParameterDirection.Input, id, DbType.Int32, false);

            var conn = ConnectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);
                conn.Execute<int>(id, "p_PickListQuery", "spDeletePickListAdvancedQuery", parameters);
                conn.CommitTransaction();
                return;
            }
            catch (Exception ex)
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
