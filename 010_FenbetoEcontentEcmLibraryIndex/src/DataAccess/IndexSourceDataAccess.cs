/*
 * Reads and saves index source records through stored procedures in the p_IndexSource group. Each
 * method takes the helper's FenbetoConnection, opens it, runs one procedure and closes it again.
 * The two Get overloads choose between the plain and the details procedure from the ResultType.
 * One takes explicit optional criteria, and the other takes a paging filter and also reports a
 * total count. Save writes a new source for an event and returns nothing.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    public class IndexSourceDataAccess : BaseDataAccess, IIndexSourceDataAccess
    {
        public IndexSourceDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {

        }

        /// <summary>
        /// Builds one nullable input per criterion, so a null id, name, default flag, event id or
        /// event name goes to the procedure as null. ResultType.TableWithoutDetails selects
        /// spGetIndexSource, and any other value selects spGetIndexSourceDetails.
        /// </summary>
        public DataTable Get(ResultType resultType, int? id, string name, bool? systemDefault, int? eventId, string eventName)
        {
            DataTable result = null;

            ParameterCollection pc = new ParameterCollection();
            pc.Add("indexSourceId", ParameterDirection.Input, id, DbType.Int32, true);
            pc.Add("indexSourceName", ParameterDirection.Input, name, DbType.String, true);
            pc.Add("indexSourceDefault", ParameterDirection.Input, systemDefault, DbType.Boolean, true);
            pc.Add("eventId", ParameterDirection.Input, eventId, DbType.Int32, true);
            pc.Add("eventName", ParameterDirection.Input, eventName, DbType.String, true);
            pc.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, true);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();

            result = resultType == ResultType.TableWithoutDetails ?
                     connection.Execute<DataTable>(result, "p_IndexSource", "spGetIndexSource", pc) :
                     connection.Execute<DataTable>(result, "p_IndexSource", "spGetIndexSourceDetails", pc);

            connection.Close();

            return result;
        }

        public DataTable Get(ResultType resultType, Helper.Filter filter, out int? count)
        {
            count = 0;
            DataTable result = null;

            // Filter criteria become parameters mapped against IndexSourceEntity, and the paging
            // bounds are added after them. A null filter sends null for both startRow and endRow.
            ParameterCollection pc = Helper.FiltersHelper.Translate(typeof(IndexSourceEntity), filter);

            pc.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            pc.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            pc.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();

            result = resultType == ResultType.TableWithoutDetails ?
                     connection.Execute<DataTable>(result, "p_IndexSource", "spGetIndexSource", pc) :
                     connection.Execute<DataTable>(result, "p_IndexSource", "spGetIndexSourceDetails", pc);

            connection.Close();

            // The total comes from the TOTALRECORDS column of the first row, so every page carries
            // the full count. A page of 10 rows whose first row holds 57 gives count 57, and a
            // null or empty table gives 0.
            count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;

            return result;
        }

        /// <summary>
        /// Name and event id are the inputs every call supplies, while alias and description go
        /// along as the details values. The table the procedure returns is not kept.
        /// </summary>
        public void Save(string name, string alias, string description, int eventId)
        {
            ParameterCollection pc = new ParameterCollection();


            pc.Add("name", ParameterDirection.Input, name, DbType.String, false);
            pc.Add("alias", ParameterDirection.Input, alias, DbType.String, true);
            pc.Add("details", ParameterDirection.Input, description, DbType.String, true);
            pc.Add("eventId", ParameterDirection.Input, eventId, DbType.Int32, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            DataTable dataTable = null;
            connection.Execute<DataTable>(dataTable, "p_IndexSource", "spSaveIndexSource", pc);

            connection.Close();
        }
    }
}
