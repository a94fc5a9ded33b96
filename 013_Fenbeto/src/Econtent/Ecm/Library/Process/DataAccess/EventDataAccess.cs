/*
 * Reads event rows from the database through stored procedures in the p_Event package. Each call
 * takes the connection from the connection helper, opens it, runs one procedure and closes it
 * again in a finally block. Get returns either a plain or a detailed result set for events matched
 * by id, name and pool support. GetEvents returns one page of events, and its count receives the
 * total read back from an output parameter.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess
{
    public class EventDataAccess : BaseDataAccess, IEventDataAccess
    {
        public EventDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        /// <summary>
        /// ResultType.Noraml selects spGetEvent and any other value selects spGetEventDetails. Both
        /// receive the same parameters, so rows come back through the cCursor output parameter
        /// either way.
        /// </summary>
        public DataTable Get(int? id, string name, ResultType type, bool? onlyPoolSuported)
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("eventId", ParameterDirection.Input, id, DbType.Int32);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String);
            parameters.Add("onlyPoolSuported", ParameterDirection.Input, onlyPoolSuported, DbType.Boolean, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            try
            {
                result = (type == ResultType.Noraml) ? fenbetoConnection.Execute<DataTable>(result, "p_Event", "spGetEvent", parameters) : fenbetoConnection.Execute<DataTable>(result, "p_Event", "spGetEventDetails", parameters);
            }
            finally
            {
                fenbetoConnection.Close();
            }

            return result;
        }

        public DataTable GetEvents(Filter filter, out int? count)
        {
            // count starts at zero, so the out parameter holds 0 when the procedure reports no
            // total.
            count = 0;
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            // A null filter sends null for both row bounds through the null-conditional operator.
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            parameters.Add("totalRecords", ParameterDirection.Output, count, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            try
            {
                result = fenbetoConnection.Execute<DataTable>(result, "p_Event", "spGetEventPaged", parameters);

                // The total is converted only when output parameters came back and totalRecords
                // has non-empty text. For example, an output value of 250 is read as the text
                // "250" and turned into count 250 by ToInt.
                if (fenbetoConnection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(fenbetoConnection.OutputParameters["totalRecords"].Value.ToString()))
                    count = fenbetoConnection.OutputParameters["totalRecords"].Value.ToString().ToInt();
            }
            finally
            {
                fenbetoConnection.Close();
            }

            return result;
        }
    }
}
