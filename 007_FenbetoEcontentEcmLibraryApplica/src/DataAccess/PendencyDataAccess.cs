/*
 * Manages pendencies and their links to applications, mostly through procedures in the p_Pendency
 * package: paged or single lookups, usage and association checks, saving, deleting and linking.
 * Most methods open a connection from ConnectionHelper, run one procedure and close it again,
 * while Get can instead run on an open connection supplied by the caller. For paged lookups,
 * FiltersHelper.Translate turns the filter criteria into parameters against PendencyEntity.
 * Results come back as a DataTable or as a value read from the first cell or from an output
 * parameter.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;


namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    public class PendencyDataAccess : BaseDataAccess, IPendencyDataAccess
    {
        public PendencyDataAccess(Fenbeto.Connection.Helpers.IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        #region Get functions
        /// <summary>
        /// Chooses between two procedures. A filter holding exactly one item, keyed pendencyId,
        /// runs spGetPendencyById with only that id. Any other filter, including null, runs
        /// spGetPendenciesPaged with the translated criteria, StartRow, EndRow, sort column and
        /// direction. For example, { pendencyId = 5 } takes the by-id path, while { pendencyId = 5,
        /// name = "x" } takes the paged one.
        /// </summary>
        public DataTable Get(Filter filter, int? applicationId, int? userId, string permissionName, int? compId, out int? count, bool showGlobal, string orderBy, string sortDir, ResultType type, IFenbetoConnection connection)
        {
            count = 0;
            string procedure = "spGetPendenciesPaged";

            var connIsNull = connection == null;
            DataTable result = null;

            ParameterCollection parameters;
            if (filter != null && filter.Items.Count == 1 && filter.Items.ContainsKey("pendencyId"))
            {
                parameters = new ParameterCollection
                                {
                                    {"pendencyId", ParameterDirection.Input, filter.Items["pendencyId"], DbType.Int32, true}
                                };
                procedure = "spGetPendencyById";
            }
            else
            {
                parameters = FiltersHelper.Translate(typeof(PendencyEntity), filter);
                // With a null filter, both row limits are sent as null.
                parameters.Add("startRow", ParameterDirection.Input, filter != null ? filter.StartRow : (int?)null, DbType.Int32, true);
                parameters.Add("endRow", ParameterDirection.Input, filter != null ? filter.EndRow : (int?)null, DbType.Int32, true);
                parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
                parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            }

            // The user, application, permission, company, showGlobal and cCursor parameters are
            // added on both paths.
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, false);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameters.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, false);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);
            parameters.Add("showGlobal", ParameterDirection.Input, showGlobal, DbType.Boolean, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);
            // The detailed flag is sent only for ResultType.Detailed; for any other type the
            // parameter is left out entirely.
            if (type == ResultType.Detailed)
            {
                parameters.Add("detailed", ParameterDirection.Input, true, DbType.Boolean, true);
            }

            // A supplied connection must already be open and stays open afterwards; only a
            // connection opened here is closed below.
            if (connIsNull)
            {
                connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
            }
            result = connection.Execute(result, "p_Pendency", procedure, parameters);

            // The paging total comes from the TOTALRECORDS column of the first row only, so the
            // returned rows must carry that column or indexing it throws. No rows gives 0.
            count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;

            if (connIsNull)
                connection.Close();

            return result;
        }
        /// <summary>
        /// Returns the table from spGetPendencyApplication for one application id, on a connection
        /// opened and closed here.
        /// </summary>
        public DataTable GetPendencyApplication(int applicationId)
        {
            DataTable result = null;

            var parameters = new ParameterCollection();
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_Pendency", "spGetPendencyApplication", parameters);
            connection.Close();
            return result;
        }
        #endregion


        #region Save and Delete functions
        /// <summary>
        /// Asks spGetPendencyUsageCount for a single value and converts it with Convert.ToInt32,
        /// returning true when the value is above zero. A null value converts to 0 and so gives
        /// false.
        /// </summary>
        public bool IsAssociated(int pendencyId)
        {
            var parameters = new ParameterCollection();
            parameters.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            int result = 0;
            result = Convert.ToInt32(connection.Execute<object>(result, "p_Pendency", "spGetPendencyUsageCount", parameters));
            connection.Close();

            return result > 0;
        }
        /// <summary>
        /// Runs spGetPendencyAssociate, which is called in the p_DocumentType package rather than
        /// p_Pendency. Returns true only when the first row's first cell parses to a number above
        /// zero, and false when there are no rows.
        /// </summary>
        public bool ApplicationIsAssociated(int id, int applicationId)
        {
            DataTable dt = null;
            var parameters = new ParameterCollection();
            parameters.Add("pendencyId", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute(dt, "p_DocumentType", "spGetPendencyAssociate", parameters);
            connection.Close();

            return dt.Rows.Count > 0 && dt.Rows[0][0].ToString().ToInt() > 0;
        }
        /// <summary>
        /// Deletes through spDelPendency; the int returned by Execute is assigned but not used.
        /// </summary>
        public void Delete(int pendencyId)
        {
            var parameters = new ParameterCollection();
            parameters.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            int result = 0;
            result = connection.Execute(result, "p_Pendency", "spDelPendency", parameters);
            connection.Close();
        }
        /// <summary>
        /// Saves through spSavePendency with id as InputOutput. The returned id is read from the id
        /// output parameter, so saving with a null id and getting 17 back returns 17. The method
        /// returns 0 when no output parameters exist or the id value is empty text.
        /// </summary>
        public int Save(int? id, string name, string alias, string description, int? companyId, string userLogin)
        {
            int result = 0;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, false);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, true);
            parameters.Add("description", ParameterDirection.Input, description, DbType.String, true);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute(result, "p_Pendency", "spSavePendency", parameters);

            // The output parameters are read from the connection directly after Execute and before
            // Close.
            if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
            {
                result = connection.OutputParameters["id"].Value.ToString().ToInt();
            }
            connection.Close();

            return result;
        }
        /// <summary>
        /// Links a pendency to an application when associate is true, via spInsPendencyApplication
        /// with userLogin. When associate is false, it unlinks them via spDelPendencyApplication,
        /// without userLogin. Any exception is caught and reported only as false, and true means
        /// the call finished without throwing, not that a row changed.
        /// </summary>
        public bool SaveAssociate(int pendencyId, int applicationId, string userLogin, bool associate)
        {
            DataTable result = null;
            bool ok = false;

            try
            {
                var parameters = new ParameterCollection();
                parameters.Add("pendencyId", ParameterDirection.Input, pendencyId, DbType.Int32, false);
                parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
                if (associate)
                {
                    parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);
                }

                var connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
                result = associate ?
                         connection.Execute(result, "p_Pendency", "spInsPendencyApplication", parameters) :
                         connection.Execute(result, "p_Pendency", "spDelPendencyApplication", parameters);
                connection.Close();

                ok = true;
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }
        /// <summary>
        /// Looks up a pendency id by name and optional company through spCheckPendencyExists. The
        /// first cell of the first row is parsed with ToInt, and 0 is returned when no row comes
        /// back.
        /// </summary>
        public int GetPendencyId(string pendencyName, int? compId)
        {
            int result = 0;
            DataTable dt = null;
            var parameters = new ParameterCollection();
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, true);
            parameters.Add("pendencyName", ParameterDirection.Input, pendencyName, DbType.String, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute(dt, "p_Pendency", "spCheckPendencyExists", parameters);
            connection.Close();
            if (dt.Rows.Count > 0)
            {
                result = dt.Rows[0][0].ToString().ToInt();
            }

            return result;
        }

        /// <summary>
        /// Returns the rows of spGetPendReasonByName for a name and company id, on a connection
        /// opened and closed for this call.
        /// </summary>
        public DataTable GetByName(string name, int? compId)
        {
            DataTable result = null;

            var parameters = new ParameterCollection();
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, true);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_Pendency", "spGetPendReasonByName", parameters);
            connection.Close();

            return result;
        }
        #endregion 
    }
}
