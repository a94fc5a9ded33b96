/*
 * Reads, saves and activates pick-list definitions through stored procedures in the p_PickList
 * package. It also runs a pick list's own data source, which is either SELECT text or a stored
 * procedure, on the helper's default connection or on one built from a stored connection string
 * and database type. Every public method opens its connection, makes its calls and closes it
 * again, so no connection state outlives a call. For query sources, ValidateSqlInjection first
 * checks the text against a fixed term list, and InjectFilters then splices in equality conditions
 * whose values GetValue renders. For procedure sources, the same filters are sent as typed input
 * parameters instead. getDataProvider turns the stored database type into a provider whenever the
 * default connection is not used.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess
{
    public class PickListDataAccess : BaseDataAccess, IPickListDataAccess
    {
        #region Constructors

        /// <summary>
        /// Takes the helper that supplies both the default connection and connections built from
        /// stored connection strings; every method reaches it through ConnectionHelper.
        /// </summary>
        public PickListDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Lists pick lists matching any mix of optional filters, with paging by startRow/endRow
        /// and sorting by orderBy/sortDir. Every argument goes in as a nullable parameter, so a
        /// null reaches the procedure as not specified. count receives the TOTALRECORDS value of
        /// the first returned row.
        /// </summary>
        public DataTable Get(int? id
            , string name
            , string alias
            , int? compId
            , string compAlias
            , int? userId
            , string permissionName
            , int? startRow
            , int? endRow
            , out int count
            , string orderBy
            , string sortDir
            , ResultPickListTypes resultType
            , bool? isActive)
        {
            DataTable result = null;
            count = 0;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("pickListId", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, true);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, true);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, true);
            parameters.Add("compAlias", ParameterDirection.Input, compAlias, DbType.String, true);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
            parameters.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);
            parameters.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, true);
            // Simple sends 0, and every other result type sends 1, so Detailed and Setting both
            // ask for the detailed columns.
            parameters.Add("detailed", ParameterDirection.Input, resultType == ResultPickListTypes.Simple ? 0 : 1, DbType.Boolean, true);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            // Output slot for the cursor through which the procedure returns its rows.
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);
            // A three-way mapping: null becomes DBNull, true becomes 1 and false becomes 0, so
            // "not specified" stays distinct from inactive.
            parameters.Add("isActive", ParameterDirection.Input, (isActive == null) ? DBNull.Value : (isActive == true) ? (object)1 : (object)0, DbType.Boolean, true);


            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();

            string procedureName = "spGetPickList";

            result = conn.Execute<DataTable>(result, "p_PickList", procedureName, parameters);

            // Example: a page of 10 rows whose TOTALRECORDS is 57 gives count 57. A null or empty
            // table gives 0 without reading the column.
            count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;

            conn.Close();
            return result;
        }

        /// <summary>
        /// Fetches one pick list by id, and the result type chooses both the procedure and whether
        /// the detailed flag is sent. Only Detailed adds detailed = true, while Simple leaves it
        /// out. Setting calls spGetPickListSettings with the same id and cursor parameters. Any
        /// other enum value runs nothing and returns null.
        /// </summary>
        public DataTable Get(int id, ResultPickListTypes resultType)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("pickListId", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);

            if (resultType == ResultPickListTypes.Detailed)
            {
                parameters.Add("detailed", ParameterDirection.Input, true, DbType.Boolean, true);
            }

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();

            switch (resultType)
            {
                case ResultPickListTypes.Simple:
                case ResultPickListTypes.Detailed:
                    result = conn.Execute<DataTable>(result, "p_PickList", "spGetPickList", parameters);
                    break;
                case ResultPickListTypes.Setting:
                    result = conn.Execute<DataTable>(result, "p_PickList", "spGetPickListSettings", parameters);
                    break;
                default:
                    break;
            }
            
            conn.Close();
            return result;
        }

        /// <summary>
        /// Runs raw select text with no term check and no filter injection. When convergeConnection
        /// is true, the default connection is used and connectionString and databaseType are
        /// ignored. When it is false, a connection is built from connectionString with the provider
        /// that getDataProvider picks.
        /// </summary>
        public DataTable Execute(string connectionString, DatabaseTypes databaseType, string selectString, bool convergeConnection)
        {
            IFenbetoConnection conn;
            DataTable result = null;
            if (convergeConnection)
            {
                conn = ConnectionHelper.FenbetoConnection;
            }
            else
            {
                conn = ConnectionHelper.GetByConnectionStringAndDataProvider(connectionString, getDataProvider(databaseType));
            }
            
            conn.Open();

            result = conn.Execute<DataTable>(result, selectString);

            conn.Close();

            return result;
        }

        /// <summary>
        /// Runs a pick list's data source with optional filter values. For SelectTypes.Query, the
        /// text must pass ValidateSqlInjection before InjectFilters splices the filters in. Any
        /// other select type calls package.procedureName, with each filter sent as an input
        /// parameter named by DataName and typed by Type. The connection choice works as in the
        /// simpler Execute overload.
        /// </summary>
        public DataTable Execute(string connectionString, DatabaseTypes databaseType, string selectString, string package, string procedureName, SelectTypes selectType, bool convergeConnection, IEnumerable<PickListAutoFilterEntityExec> filters)
        {
            IFenbetoConnection conn;
            DataTable result = null;
            if (convergeConnection)
            {
                conn = ConnectionHelper.FenbetoConnection;
            }
            else
            {
                conn = ConnectionHelper.GetByConnectionStringAndDataProvider(connectionString, getDataProvider(databaseType));
            }
            conn.Open();

            if (selectType == SelectTypes.Query)
            {
                string invalidTerms = ValidateSqlInjection(selectString);
                if (!string.IsNullOrEmpty(invalidTerms))
                {
                    conn.Close();
                    throw new FenbetoCustomException("QueryContainInvalidTerm", "This query contains one or more invalids terms: " + invalidTerms);
                }
                // A null filter set leaves the text unchanged. An empty set does too, because
                // InjectFilters edits only when at least one filter exists.
                if (filters != null)
                {
                    selectString = InjectFilters(selectString, filters);
                }
                result = conn.Execute<DataTable>(result, selectString);
            }
            else
            {
                // SQL Server reads the procedure text with sp_helptext, while other providers
                // query all_source for the upper-cased package name. In both cases the name is
                // escaped by EscapeLiteral before it is quoted.
                string spHelpText = conn.ProviderType == DataProvider.SqlProvider ? "sp_helptext '" + EscapeLiteral(procedureName) + "'" : "select text from all_source where name = '" + EscapeLiteral(package.ToUpper()) + "'";

                result = conn.Execute<DataTable>(result, spHelpText);

                ParameterCollection parameters = new ParameterCollection();

                parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, true);
                if (filters != null)
                {
                    foreach (var filter in filters)
                    {
                        // Null values and values whose string form is empty are both sent as
                        // DBNull, so an empty entry and a missing value reach the procedure the
                        // same way.
                        if (filter.Value == null || filter.Value.ToString() == string.Empty)
                        {
                            parameters.Add(filter.DataName, ParameterDirection.Input, DBNull.Value, filter.Type, true);
                        }
                        else
                        {
                            parameters.Add(filter.DataName, ParameterDirection.Input, filter.Value, filter.Type, true);
                        }
                    }
                }

                result = conn.Execute<DataTable>(result, package, procedureName, parameters);
            }
            
            conn.Close();

            return result;
        }

        /// <summary>
        /// Adds each filter as a DataName = value equality, with the value rendered by GetValue, at
        /// the first place that fits: after an existing WHERE, else before GROUP BY, else before
        /// ORDER BY, else at the end. Matching ignores case, and each keyword needs a
        /// non-alphanumeric character on both sides, so a name such as NOWHERE_X does not count as
        /// WHERE.
        /// </summary>
        private string InjectFilters(string selectString, IEnumerable<PickListAutoFilterEntityExec> filters)
        {
            if (filters.Count() > 0)
            {
                Match matchedGroup = Regex.Match(selectString, "[^a-zA-Z0-9]WHERE[^a-zA-Z0-9]", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                if (matchedGroup != null && matchedGroup.Success)
                {
                    // Index points at the character just before WHERE, so Index + 6 lands right
                    // after the keyword. Each filter is followed by AND, which keeps the existing
                    // condition attached. Example: with filters a=1 and b='x', "SELECT * FROM t
                    // WHERE c > 0" becomes "SELECT * FROM t WHERE a = 1 AND  b = 'x' AND  c > 0".
                    return selectString.Insert(matchedGroup.Index + 6, string.Join("", filters.Select(x => string.Format(CultureInfo.CurrentCulture, " {0} = {1} AND ", x.DataName, GetValue(x.Value, x.Type))).ToArray()));
                }

                matchedGroup = Regex.Match(selectString, "[^a-zA-Z0-9]GROUP BY[^a-zA-Z0-9]", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                if (matchedGroup != null && matchedGroup.Success)
                {
                    // With no WHERE, a new WHERE clause joined by AND is inserted at the character
                    // before GROUP BY, so the grouping applies to the filtered rows.
                    return selectString.Insert(matchedGroup.Index, " WHERE " + string.Join(" AND ", filters.Select(x => string.Format(CultureInfo.CurrentCulture, " {0} = {1} ", x.DataName, GetValue(x.Value, x.Type))).ToArray()));
                }
                
                matchedGroup = Regex.Match(selectString, "[^a-zA-Z0-9]ORDER BY[^a-zA-Z0-9]", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                if (matchedGroup != null && matchedGroup.Success)
                {
                    // Same as the GROUP BY case: the new WHERE clause goes in before ORDER BY so
                    // that the sort still comes last.
                    return selectString.Insert(matchedGroup.Index, " WHERE " + string.Join(" AND ", filters.Select(x => string.Format(CultureInfo.CurrentCulture, " {0} = {1} ", x.DataName, GetValue(x.Value, x.Type))).ToArray()));
                }
                // With no WHERE, GROUP BY or ORDER BY, the clause is appended at the end. Example:
                // "SELECT * FROM t" with one Int32 filter id=5 becomes "SELECT * FROM t WHERE  id
                // = 5 ".
                return selectString + " WHERE " + string.Join(" AND ", filters.Select(x => string.Format(CultureInfo.CurrentCulture, " {0} = {1} ", x.DataName, GetValue(x.Value, x.Type))).ToArray());
            }
            return selectString;
        }

        /// <summary>
        /// Renders a filter value as an SQL literal. Int32 is converted with the current culture
        /// and written invariant, giving bare digits, and a value that cannot convert throws from
        /// Convert. DateTime is written in the yyyy-MM-dd HH:mm:ss pattern inside quotes. String
        /// and every other type are quoted with embedded single quotes doubled, so O'Neil becomes
        /// 'O''Neil'.
        /// </summary>
        private string GetValue(object value, DbType type)
        {
            switch (type)
            {
                case DbType.Int32:
                    return Convert.ToInt32(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                case DbType.String:
                    return string.Format(CultureInfo.CurrentCulture, "'{0}'", EscapeLiteral(value));
                case DbType.DateTime:
                    return string.Format(CultureInfo.CurrentCulture, "'{0}'", EscapeLiteral(string.Format(CultureInfo.CurrentCulture, "{0:yyyy-MM-dd HH:mm:ss}", value)));
                default:
                    return string.Format(CultureInfo.CurrentCulture, "'{0}'", EscapeLiteral(value));
            }
        }

        /// <summary>
        /// Returns the parameter list that the connection reports for package.procedureName. The
        /// connection is chosen the same way as in Execute, and the list is copied before the
        /// connection closes.
        /// </summary>
        public List<Parameters> GetProcedureParameters(string connectionString, DatabaseTypes databaseType, string package, string procedureName, bool convergeConnection)
        {
            IFenbetoConnection conn;
            if (convergeConnection)
            {
                conn = ConnectionHelper.FenbetoConnection;
            }
            else
            {
                conn = ConnectionHelper.GetByConnectionStringAndDataProvider(connectionString, getDataProvider(databaseType));
            }
            
            conn.Open();

            string spHelpText = string.Empty;

            if (conn.ProviderType == DataProvider.SqlProvider)
            {
                spHelpText = "sp_helptext '" + EscapeLiteral(procedureName) + "'";
            }
            else
            {
                spHelpText = "select text from all_source where name = '" + EscapeLiteral(package.ToUpper()) + "'";
            }

            DataTable result = new DataTable();
            result = conn.Execute<DataTable>(result, spHelpText);

            List<Parameters> parameters = conn.GetProcedureParameters(package, procedureName).ToList();

            conn.Close();
            return parameters;
        }

        /// <summary>
        /// Inserts or updates a pick list through spSavePickList and returns its id. Because id is
        /// an input-output parameter, a non-empty returned id replaces the argument; otherwise the
        /// id passed in comes back. If id is null and no value is returned, id.Value throws
        /// InvalidOperationException. Enums are stored as their integer values, and modalType is
        /// sent under the name controlType.
        /// </summary>
        public int Save(int? id
            , string name
            , string alias
            , string description
            , int? compId
            , string connectionString
            , DatabaseTypes databaseType
            , string selectString
            , string package
            , bool convergeConnection
            , bool multiSelection
            , SelectTypes selectType
            , ModalTypes modalType
            , string pickIdField
            , string pickDisplayField
            , string userName
            , string password
            , int type)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, false);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, false);
            parameters.Add("details", ParameterDirection.Input, description, DbType.String, true);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, true);
            parameters.Add("connectionString", ParameterDirection.Input, connectionString, DbType.String, true);
            parameters.Add("databaseType", ParameterDirection.Input, (int)databaseType, DbType.Int32, false);
            parameters.Add("selectString", ParameterDirection.Input, selectString, DbType.String, true);
            parameters.Add("package", ParameterDirection.Input, package, DbType.String, true);
            parameters.Add("convergeConnection", ParameterDirection.Input, convergeConnection, DbType.Boolean, true);
            parameters.Add("multiSelection", ParameterDirection.Input, multiSelection, DbType.Boolean, false);
            parameters.Add("selectType", ParameterDirection.Input, (int)selectType, DbType.Int32, false);
            parameters.Add("controlType", ParameterDirection.Input, (int)modalType, DbType.Int32, false);
            parameters.Add("pickIdField", ParameterDirection.Input, pickIdField, DbType.String, true);
            parameters.Add("pickDisplayField", ParameterDirection.Input, pickDisplayField, DbType.String, true);
            parameters.Add("userName", ParameterDirection.Input, userName, DbType.String, true);
            parameters.Add("password", ParameterDirection.Input, password, DbType.String, true);
            parameters.Add("type", ParameterDirection.Input, type, DbType.Int32, false);

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();
            conn.Execute<int?>(id, "p_PickList", "spSavePickList", parameters);

            if (conn.OutputParameters.Count > 0 && !string.IsNullOrEmpty(conn.OutputParameters["id"].Value.ToString()))
            {
                id = conn.OutputParameters["id"].Value.ToString().ToInt();
            }

            conn.Close();

            return id.Value;
        }

        /// <summary>
        /// Sets the active flag of one pick list through spActiveDeactivePicklist. Nothing is read
        /// back.
        /// </summary>
        public void ActiveDeactive(int id, bool active)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("picklistId", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("active", ParameterDirection.Input, active, DbType.Boolean, false);

            var conn = ConnectionHelper.FenbetoConnection;
            conn.Open();

            conn.Execute<int>(id, "p_PickList", "spActiveDeactivePicklist", parameters);

            conn.Close();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps a stored database type to a connection provider: Access uses OLE DB, MySQL uses
        /// ODBC, and Oracle and SQL Server use their own providers. Any other value falls back to
        /// SQL Server.
        /// </summary>
        private DataProvider getDataProvider(DatabaseTypes dataBaseType)
        {
            switch (dataBaseType)
            {
                case DatabaseTypes.MSAccess:
                    return DataProvider.OleDbProvider;
                case DatabaseTypes.MySql:
                    return DataProvider.OdbcProvider;
                case DatabaseTypes.Oracle:
                    return DataProvider.OracleProvider;
                case DatabaseTypes.SqlServer:
                    return DataProvider.SqlProvider;
                default:
                    return DataProvider.SqlProvider;
            }
        }

        /// <summary>
        /// Returns the listed terms that appear in the Text column of any row, separated by spaces,
        /// or an empty string when none appear. Unlike ValidateSqlInjection, the matching here is
        /// case-sensitive.
        /// </summary>
        private string ValidateProcedureSP_HelpText(DataTable dataTable)
        {
            string[] invalidTerms = new string[] { "delete", "drop", "insert", "create", "alter", "xp_", "sp_", "update", "--", "#" };

            var results = dataTable.AsEnumerable().Select(row => row["Text"]).ToArray();
            string[] terms = invalidTerms.Where(x => results.Where(y => y.ToString().Contains(x)).Count() > 0).ToArray();

            if (terms.Count() == 0)
            {
                return string.Empty;
            }
            return string.Join(" ", terms);
        }

        /// <summary>
        /// Lower-cases the text and reports every listed term found anywhere in it, separated by
        /// commas, or an empty string when none match. Matching is by plain substring, so a column
        /// named last_update is reported as update.
        /// </summary>
        private string ValidateSqlInjection(string selectString)
        {
            string[] invalidTerms = new string[] { "delete", "drop", "insert", "create", "alter", "xp_", "sp_", "update", "--", "#" };

            string[] terms = invalidTerms.Where(x => selectString.ToLowerInvariant().Contains(x)).ToArray();
            if (terms.Count() == 0)
            {
                return string.Empty;
            }
            return string.Join(", ", terms);
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal. Every quoted
        /// literal this class builds passes through here.
        /// </summary>
        private static string EscapeLiteral(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture).Replace("'", "''");
        }

        #endregion
    }
}
