/*
 * Reads pick list definitions through the data access layer, turns their rows into entity objects,
 * and runs the select statement or stored procedure that each pick list defines. The Get overloads
 * choose what to build by the simple name of the generic type argument. They either return the raw
 * DataTable or pass it through a Bind method and then formatPickListType, which rewrites every
 * non-Advanced entity to fixed display settings. Execute either edits the stored select text,
 * adding filter, row-limit and sort clauses by finding keywords in it, or it collects stored
 * procedure parameter types and auto filters and hands them to ExecuteCommand. Most public methods
 * catch FenbetoCustomException and throw a new one with code "NotSpecified". Execute and
 * ExecuteQuery catch every exception.
 */
using System;
using Fenbeto.CustomException;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Business
{
    /// <summary>
    /// Implements IPickListBiz. Its only state is the two dependencies given to the constructor,
    /// and no call changes them.
    /// </summary>
    public class PickListBiz : IPickListBiz
    {
        #region Constructor

        /// <summary>
        /// Every read, execution, save and activation in this class goes through this object.
        /// </summary>
        private readonly IPickListDataAccess _dataAccess;
        /// <summary>
        /// Used only in the stored procedure branch of Execute, to load the auto filters of a pick
        /// list by its id.
        /// </summary>
        private readonly IPickListAutoFilterBiz _pickListAutoFilterBiz;

        /// <summary>
        /// Stores both dependencies without checking them, so a null shows up only when a method
        /// first uses it.
        /// </summary>
        public PickListBiz(IPickListDataAccess dataAccess, IPickListAutoFilterBiz pickListAutoFilterBiz)
        {
            _dataAccess = dataAccess;
            _pickListAutoFilterBiz = pickListAutoFilterBiz;
        }

        #endregion

        #region Get

        /// <summary>
        /// This method Get a collection of PickList Entity or PickList Detail Entity
        /// </summary>
        public TResult Get<TResult>(TResult result, ResultType type)
        {
            // Holds either a PickListCollection or a DataTable, which is cast to TResult once the
            // switch is done.
            object objReturn = null;
            // Needed only to receive the data access out parameter. The total it gets is thrown
            // away here.
            int count;
            // Only ResultType.Basic maps to Basic. Every other value asks the data access for
            // detailed rows.
            ResultPickListTypes returnType = type == ResultType.Basic ? ResultPickListTypes.Basic : ResultPickListTypes.Detailed;

            try
            {
                // Compares only Type.Name, so the namespace of TResult plays no part in the match.
                switch (typeof(TResult).Name)
                {
                    case "PickListCollection":
                        // Every criterion is null, so no id, name, paging, sort or active flag is
                        // passed. BindPickLists then builds Basic or Details entities according to
                        // the original ResultType.
                        objReturn = BindPickLists(_dataAccess.Get(null, null, null, null, null, null, null, null,
                                            null, out count, null, null, returnType, null), type);
                        break;
                    // Returns the rows as they come, with no binding and no formatPickListType
                    // rewrite.
                    case "DataTable":
                        objReturn = _dataAccess.Get(null, null, null, null, null, null, null, null,
                                            null, out count, null, null, returnType, null);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is caught here. The new exception gets code
                // "NotSpecified", and its message is the full ToString of the old one, including
                // the stack trace. Any other exception type passes through unchanged.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            // The value passed in as result is used only to infer TResult and is then overwritten.
            result = (TResult)objReturn;
            return result;
        }

        /// <summary>
        /// This method Get a collection of PickList Entity or PickList Detail Entity
        /// </summary>
        public TResult Get<TResult>(TResult result, int? id, string name, string alias,
            int? compId, string compAlias, int? userId, string permissionName,
            int? startRow, int? endRow, out int count,
            string orderBy, string sortDir, ResultType type, bool? isActive)
        {
            object objReturn = null;
            // Same mapping as the parameterless Get: anything other than Basic means Detailed.
            ResultPickListTypes returnType = type == ResultType.Basic ? ResultPickListTypes.Basic : ResultPickListTypes.Detailed;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "PickListCollection":
                        // Passes all criteria through as given. The data access assigns count in
                        // both supported branches, and the default branch throws before count is
                        // needed.
                        objReturn = BindPickLists(_dataAccess.Get(id, name, alias,
                            compId, compAlias, userId, permissionName,
                            startRow, endRow, out count, orderBy, sortDir, returnType, isActive), type);
                        break;
                    case "DataTable":
                        objReturn = _dataAccess.Get(id, name, alias, compId, compAlias, userId,
                            permissionName, startRow, endRow, out count, orderBy, sortDir, returnType, isActive);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)objReturn;
            return result;
        }

        /// <summary>
        /// This method Get a PickList Entity or PickList Detail Entity
        /// </summary>
        public TResult Get<TResult>(TResult result, int id, bool overwriteAdvancedTypeBySimple = true)
        {
            object objReturn = null;

            try
            {
                // Each entity type fixes the data access mode: PickListEntity uses Basic,
                // PickListDetailsEntity uses Detailed, and PickListSettingsEntity uses Setting.
                // overwriteAdvancedTypeBySimple reaches only the settings binder, so the other two
                // are always formatted.
                switch (typeof(TResult).Name)
                {
                    case "PickListEntity":
                        objReturn = BindPickListEntity(_dataAccess.Get(id, ResultPickListTypes.Basic));
                        break;
                    case "PickListDetailsEntity":
                        objReturn = BindPickListDetailsEntity(_dataAccess.Get(id, ResultPickListTypes.Detailed));
                        break;
                    case "PickListSettingsEntity":
                        objReturn = BindPickListSettingsEntity(_dataAccess.Get(id, ResultPickListTypes.Setting), overwriteAdvancedTypeBySimple);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            // When no row is found, the Bind methods return null, and casting that null to a
            // reference TResult gives null to the caller.
            result = (TResult)objReturn;
            return result;
        }

        /// <summary>
        /// This method Execute SQL Select of PickList
        /// </summary>
        public DataTable Execute(PickListSettingsEntity pickList, int? pageCount, PickListQueryFieldCollection queryFields,
            Dictionary<string, string> filtersQuery, Dictionary<string, DbType> systemFieldTypes, int applicationId, int userId, string userLogin)
        {
            // The invariant locale applies only until one of the branches below replaces the table
            // with the one the data access returns.
            var dataTable = new DataTable { Locale = CultureInfo.InvariantCulture };

            try
            {
                // A SelectString pick list has its stored text edited and run as a query. Any
                // other select type is treated as a stored procedure named by SelectCommand.
                if (pickList.SelectType == SelectTypes.SelectString)
                {
                    string sqlReturn = string.Empty;
                    var sqlFilters = new StringBuilder();
                    var sqlOrders = new StringBuilder();
                    var sqlTopOrRownum = new StringBuilder();
                    string sqlOrder = string.Empty;

                    // Every position below comes from a case-insensitive IndexOf, so it is the
                    // first occurrence anywhere in the text, even inside a longer word or a
                    // subquery.
                    int startWhere, startGroupBy, startOrderBy, startTopOrther, startSelect, lenght;

                    // Filter and sort clauses are built only when query fields exist. A field
                    // counts only if filtersQuery has a key with the same name.
                    if (queryFields != null && queryFields.Count > 0)
                    {
                        // Keeps the joined fields whose value is not the empty string, in
                        // ascending Order. Each one adds " Name operator 'value' union ". For
                        // example, a field CITY with operator text = and union And, whose value is
                        // O'Neil, gives " CITY = 'O''Neil' And ".
                        foreach (var filter in (from q in queryFields
                                                join f in filtersQuery on q.Name equals f.Key
                                                select new { q.Name, q.OperatorType, f.Value, q.Union, q.Order })
                                                .Where(w => w.Value != "").OrderBy(o => o.Order))
                        {
                            sqlFilters.Append(" ");
                            sqlFilters.Append(filter.Name);
                            sqlFilters.Append(" ");
                            sqlFilters.Append(filter.OperatorType);
                            sqlFilters.Append(" '");
                            // Doubling single quotes keeps the value inside the quoted literal. A
                            // null value passes the empty-string test and appends nothing, which
                            // leaves the empty literal ''.
                            sqlFilters.Append(filter.Value == null ? null : filter.Value.Replace("'", "''"));
                            sqlFilters.Append("' ");
                            sqlFilters.Append(filter.Union);
                            sqlFilters.Append(" ");
                        }

                        // The pattern has no IgnoreCase option, so only an uppercase ORDER BY is
                        // captured. The loop keeps the column list of the last match, which is
                        // used below to skip fields that are already sorted.
                        Regex regexOrderBy = new Regex(@"(?<order>ORDER BY)\s+(?<orders>[\w-_\,\=\.\<\>\'\(\)\s]+)");
                        for (Match matchs = regexOrderBy.Match(pickList.SelectCommand); matchs.Success; matchs = matchs.NextMatch())
                        {
                            sqlOrder = matchs.Groups["orders"].Value;
                        }

                        foreach (var filter in (from q in queryFields
                                                join f in filtersQuery on q.Name equals f.Key
                                                select new { q.Name, q.SortType, f.Value, q.SortOrder })
                                                .Where(w => w.Value != "").OrderBy(o => o.SortOrder))
                        {
                            // Contains is a case-sensitive substring test. A field is left out
                            // whenever its name appears anywhere in the existing order text, for
                            // example NAME inside FULLNAME. Each added entry ends with " , " so
                            // that it can join a list that already exists.
                            if (!sqlOrder.Contains(filter.Name))
                            {
                                sqlOrders.Append(" ");
                                sqlOrders.Append(filter.Name);
                                sqlOrders.Append(" ");
                                sqlOrders.Append(filter.SortType);
                                sqlOrders.Append(" , ");
                            }
                        }
                    }

                    // With a page count, Oracle gets a rownum predicate and other databases get
                    // TOP. Either is skipped when the text already contains "rownum" or "top"
                    // anywhere, ignoring case.
                    if (pageCount != null)
                    {
                        if (pickList.DataBaseType == DatabaseTypes.Oracle)
                        {
                            if (pickList.SelectCommand.IndexOf("rownum", StringComparison.InvariantCultureIgnoreCase) < 0)
                            {
                                sqlTopOrRownum.Append(" rownum<= ");
                                sqlTopOrRownum.Append(pageCount);
                                sqlTopOrRownum.Append(" ");
                            }
                        }
                        else
                        {
                            if (pickList.SelectCommand.IndexOf("top", StringComparison.InvariantCultureIgnoreCase) < 0)
                            {
                                sqlTopOrRownum.Append(" top ");
                                sqlTopOrRownum.Append(pageCount);
                                sqlTopOrRownum.Append(" ");
                            }
                        }
                    }

                    // These positions refer to the unmodified SelectCommand and are used only to
                    // place the row limit.
                    startWhere = pickList.SelectCommand.IndexOf("where", StringComparison.InvariantCultureIgnoreCase);
                    startGroupBy = pickList.SelectCommand.IndexOf("group by", StringComparison.InvariantCultureIgnoreCase);
                    startOrderBy = pickList.SelectCommand.IndexOf("order by", StringComparison.InvariantCultureIgnoreCase);
                    startTopOrther = pickList.SelectCommand.IndexOf("distinct", StringComparison.InvariantCultureIgnoreCase);
                    startSelect = pickList.SelectCommand.IndexOf("select", StringComparison.InvariantCultureIgnoreCase);
                    lenght = pickList.SelectCommand.Length;

                    if (sqlTopOrRownum.ToString().Length > 0)
                    {
                        if (pickList.DataBaseType == DatabaseTypes.Oracle)
                        {
                            if (startWhere >= 0)
                            {
                                // Inserts just after the five letters of "where", and the limit
                                // joins the existing condition with "and". For example, "SELECT A
                                // FROM T WHERE B=1" with 50 becomes "SELECT A FROM T WHERE
                                // rownum<= 50  and  B=1".
                                sqlReturn = pickList.SelectCommand.Insert(startWhere + 5, sqlTopOrRownum + " and ");
                            }
                            else
                            {
                                // With no WHERE, a new one goes in front of GROUP BY, or else in
                                // front of ORDER BY, or else at the end, so that it stays ahead of
                                // those clauses.
                                if (startGroupBy >= 0)
                                    sqlReturn = pickList.SelectCommand.Insert(startGroupBy, " where " + sqlTopOrRownum);
                                else
                                {
                                    if (startOrderBy >= 0)
                                        sqlReturn = pickList.SelectCommand.Insert(startOrderBy, " where " + sqlTopOrRownum);
                                    else
                                        sqlReturn = pickList.SelectCommand.Insert(lenght, " where " + sqlTopOrRownum);
                                }
                            }
                        }
                        else
                        {
                            // TOP goes after the eight letters of "distinct" if that word is
                            // present, otherwise after the six letters of "select". For example,
                            // "SELECT A FROM T" with 20 becomes "SELECT top 20  A FROM T".
                            if (startTopOrther >= 0)
                                sqlReturn = pickList.SelectCommand.Insert(startTopOrther + 8, sqlTopOrRownum.ToString());
                            else
                                sqlReturn = pickList.SelectCommand.Insert(startSelect + 6, sqlTopOrRownum.ToString());
                        }
                    }
                    else
                        sqlReturn = pickList.SelectCommand;

                    // The positions are found again in sqlReturn, because inserting the row limit
                    // may have shifted them or added a WHERE.
                    if (sqlFilters.ToString().Length > 0)
                    {
                        startWhere = sqlReturn.IndexOf("where", StringComparison.InvariantCultureIgnoreCase);
                        startGroupBy = sqlReturn.IndexOf("group by", StringComparison.InvariantCultureIgnoreCase);
                        startOrderBy = sqlReturn.IndexOf("order by", StringComparison.InvariantCultureIgnoreCase);
                        startTopOrther = sqlReturn.IndexOf("distinct", StringComparison.InvariantCultureIgnoreCase);
                        startSelect = sqlReturn.IndexOf("select", StringComparison.InvariantCultureIgnoreCase);
                        lenght = sqlReturn.Length;

                        // If a WHERE exists, including one just created for rownum, the filters go
                        // directly after it. The trailing union word of the last filter then links
                        // them to the existing condition. For example, "WHERE B=1" becomes "WHERE
                        // CITY = 'X' And  B=1".
                        if (startWhere >= 0)
                            sqlReturn = sqlReturn.Insert(startWhere + 5, sqlFilters.ToString());
                        else
                        {
                            // With no WHERE, nothing follows the filters, so the trailing union
                            // word is cut off: 3 characters for And, 2 for Or, and the name length
                            // for None. The EndsWith test matches the exact casing of each enum
                            // name.
                            if (sqlFilters.ToString().TrimEnd().EndsWith(UnionTypes.And.ToString()))
                                sqlFilters.Remove(sqlFilters.ToString().LastIndexOf(UnionTypes.And.ToString(), StringComparison.InvariantCultureIgnoreCase), 3);
                            if (sqlFilters.ToString().TrimEnd().EndsWith(UnionTypes.Or.ToString()))
                                sqlFilters.Remove(sqlFilters.ToString().LastIndexOf(UnionTypes.Or.ToString(), StringComparison.InvariantCultureIgnoreCase), 2);
                            if (sqlFilters.ToString().TrimEnd().EndsWith(UnionTypes.None.ToString()))
                                sqlFilters.Remove(sqlFilters.ToString().LastIndexOf(UnionTypes.None.ToString(), StringComparison.InvariantCultureIgnoreCase), UnionTypes.None.ToString().Length);

                            // The new WHERE is placed by the same rule as the rownum clause:
                            // before GROUP BY, else before ORDER BY, else at the end.
                            if (startGroupBy >= 0)
                                sqlReturn = sqlReturn.Insert(startGroupBy, " where " + sqlFilters.ToString());
                            else
                            {
                                if (startOrderBy >= 0)
                                    sqlReturn = sqlReturn.Insert(startOrderBy, " where " + sqlFilters.ToString());
                                else
                                    sqlReturn = sqlReturn.Insert(lenght, " where " + sqlFilters.ToString());
                            }
                        }
                    }

                    // Found again because inserting the filters moved every later keyword.
                    if (sqlOrders.ToString().Length > 0)
                    {
                        startWhere = sqlReturn.IndexOf("where", StringComparison.InvariantCultureIgnoreCase);
                        startGroupBy = sqlReturn.IndexOf("group by", StringComparison.InvariantCultureIgnoreCase);
                        startOrderBy = sqlReturn.IndexOf("order by", StringComparison.InvariantCultureIgnoreCase);
                        startTopOrther = sqlReturn.IndexOf("distinct", StringComparison.InvariantCultureIgnoreCase);
                        startSelect = sqlReturn.IndexOf("select", StringComparison.InvariantCultureIgnoreCase);
                        lenght = sqlReturn.Length;

                        // Inserts after the eight letters of "order by", so the new fields sort
                        // first and their trailing comma joins the existing list. For example,
                        // "ORDER BY A" becomes "ORDER BY CITY ASC ,  A".
                        if (startOrderBy >= 0)
                            sqlReturn = sqlReturn.Insert(startOrderBy + 8, sqlOrders.ToString());
                        else
                        {
                            // A new ORDER BY has nothing after it, so the trailing comma is
                            // removed before it is appended at the end.
                            if (sqlOrders.ToString().TrimEnd().EndsWith(","))
                                sqlOrders.Remove(sqlOrders.ToString().LastIndexOf(",", StringComparison.InvariantCultureIgnoreCase), 1);

                            sqlReturn = sqlReturn.Insert(lenght, " order by " + sqlOrders.ToString());
                        }
                    }

                    // Runs the finished text through the data access with the pick list connection
                    // settings.
                    dataTable = _dataAccess.Execute(pickList.ConnectionString, pickList.DataBaseType, sqlReturn, pickList.ConvergeConnection);
                }
                else
                {
                    // The empty dictionary is replaced straight away. The result maps each
                    // procedure parameter name to its DbType stored as an int.
                    var storedProcedureParameters = new Dictionary<string, int>();
                    storedProcedureParameters = GetProcedureParameters(pickList.ConnectionString, pickList.DataBaseType, pickList.Package, pickList.SelectCommand, pickList.ConvergeConnection);

                    IList<PickListAutoFilterEntityExec> filters = new List<PickListAutoFilterEntityExec>();
                    PickListAutoFilterCollection filtersCollection = new PickListAutoFilterCollection();
                    // Loads every auto filter of this pick list. The two null arguments add no
                    // further criteria.
                    filtersCollection = _pickListAutoFilterBiz.Get(filtersCollection, pickList.Id, null, null);

                    // Filters on APP_ID, USER_ID or USER_LOGIN take their values from the method
                    // arguments. Their DbType comes from systemFieldTypes, which must contain that
                    // field name or the lookup throws. The outer catch turns that into a
                    // FenbetoCustomException.
                    string[] fieldNames = new string[] { "APP_ID", "USER_ID", "USER_LOGIN" };
                    foreach (PickListAutoFilterEntity filter in filtersCollection.Where(f => fieldNames.Contains(f.FieldName)))
                    {
                        filters.Add(new PickListAutoFilterEntityExec()
                        {
                            DataName = filter.DataName,
                            Type = systemFieldTypes[filter.FieldName],
                            Value = (filter.FieldName == "APP_ID" ? (object)applicationId : (filter.FieldName == "USER_ID" ? (object)userId : (filter.FieldName == "USER_LOGIN" ? (object)userLogin : string.Empty)))
                        });
                    }

                    // Filters whose FieldName starts with "((" are sent with a null value. Their
                    // type is looked up by DataName in the procedure parameters, and a missing
                    // name throws. System filters are added before these ones.
                    foreach (PickListAutoFilterEntity filter in filtersCollection)
                    {
                        if (filter.FieldName.StartsWith("((", StringComparison.InvariantCultureIgnoreCase))
                        {
                            filters.Add(new PickListAutoFilterEntityExec()
                            {
                                DataName = filter.DataName,
                                Type = (DbType)storedProcedureParameters[filter.DataName],
                                Value = null
                            });
                        }
                    }

                    // SelectCommand serves as the procedure name, and Package is passed alongside
                    // it.
                    dataTable = ExecuteCommand(pickList.ConnectionString, pickList.DataBaseType, pickList.Package, pickList.SelectCommand, pickList.ConvergeConnection, filters);
                }
            }
            catch (Exception ex)
            {
                // Unlike most catches in this class, this one catches every exception and keeps
                // only its Message, without the stack trace.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            return dataTable;
        }

        /// <summary>
        /// This method Execute SQL Select of PickList
        /// </summary>
        public DataTable ExecuteQuery(string connectionString, DatabaseTypes databaseType, string selectString, bool convergeConnection, IEnumerable<PickListAutoFilterEntityExec> filters)
        {
            DataTable dataTable = null;

            try
            {
                // Runs caller-supplied query text with no package or procedure name. The filters
                // are passed to the data access as given.
                dataTable = _dataAccess.Execute(connectionString, databaseType, selectString, null, null, SelectTypes.SelectString, convergeConnection, filters);
            }
            catch (Exception ex)
            {
                // Catches every exception type and wraps its full ToString as the message.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return dataTable;
        }

        /// <summary>
        /// This method Execute Stored Procedure of PickList
        /// </summary>
        public DataTable ExecuteCommand(string connectionString, DatabaseTypes databaseType, string package, string procedureName, bool convergeConnection, IEnumerable<PickListAutoFilterEntityExec> filters)
        {
            DataTable dataTable = null;

            try
            {
                // No select text is passed. The procedure and package names, together with
                // SelectTypes.Command, tell the data access to call a stored procedure.
                dataTable = _dataAccess.Execute(connectionString, databaseType, null, package, procedureName, SelectTypes.Command, convergeConnection, filters);
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is wrapped here. Other exceptions reach the caller
                // as they are, or reach the outer catch in Execute.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return dataTable;
        }

        /// <summary>
        /// This method Load the Procedure parameters
        /// </summary>
        public Dictionary<string, int> GetProcedureParameters(string connectionString, DatabaseTypes databaseType, string package, string procedureName, bool convergeConnection)
        {
            Dictionary<string, int> dictionary = null;

            try
            {
                // Turns each parameter's DataType into an int keyed by Name, and Execute casts it
                // back to DbType. Two parameters with the same name would make ToDictionary throw
                // an ArgumentException, which this catch does not handle.
                dictionary = _dataAccess.GetProcedureParameters(connectionString, databaseType, package, procedureName, convergeConnection).ToDictionary(p => p.Name, p => (int)p.DataType);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return dictionary;
        }

        #endregion

        #region Save, Exec Store, AcitveDeactive

        /// <summary>
        /// Passes every setting, including the user name and password, straight to the data access.
        /// The id returned from there replaces the argument and is handed back to the caller.
        /// </summary>
        public int Save(int id, string name, string alias, string description, int? compId, string connectionString,
            DatabaseTypes databaseType, string selectString, string package, bool convergeConnection, bool multiSelection,
            SelectTypes selectType, ModalTypes modalType, string pickIdField, string pickDisplayField, string userName, string password, int type)
        {
            try
            {
                id = _dataAccess.Save(id, name, alias, description, compId, connectionString, databaseType, selectString, package, convergeConnection,
                    multiSelection, selectType, modalType, pickIdField, pickDisplayField, userName, password, type);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return id;
        }

        /// <summary>
        /// This method Active or Deactive PickList
        /// </summary>
        public void ActiveDeactive(int id, bool active)
        {
            try
            {
                // Passes the flag to the data access. A FenbetoCustomException is rethrown with
                // code "NotSpecified".
                _dataAccess.ActiveDeactive(id, active);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        #endregion

        #region Bind

        /// <summary>
        /// Reads only the first row and returns null for an empty table. That null check must stay
        /// first, because formatPickListType calls GetType on its argument. The integer columns are
        /// cast straight to enums without any range check.
        /// </summary>
        private PickListEntity BindPickListEntity(System.Data.DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            var pickList = new PickListEntity
                (
                dataTable.Rows[0]["PICK_ID"].ToString().ToInt(),
                dataTable.Rows[0]["PICK_NAME"].ToString(),
                dataTable.Rows[0]["PICK_ALIAS"].ToString(),
                dataTable.Rows[0]["PICK_IDFIELD"].ToString(),
                dataTable.Rows[0]["PICK_DISPFIELD"].ToString(),
                (ModalTypes)(dataTable.Rows[0]["PICK_CONTROLTYPE"].ToString().ToInt()),
                dataTable.Rows[0]["PICK_MULTISELECT"].ToString().ToBoolean(),
                dataTable.Rows[0]["PICK_ACTIVE"].ToString().ToBoolean(),
                (PicklistType)dataTable.Rows[0]["PICK_TYPE"].ToString().ToInt());

            return formatPickListType<PickListEntity>(pickList);
        }

        /// <summary>
        /// Adds details text, an optional COMP_ID, COMP_ALIAS and the two date columns to the basic
        /// fields. Only the first row is read.
        /// </summary>
        private PickListDetailsEntity BindPickListDetailsEntity(System.Data.DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            var pickList = new PickListDetailsEntity
                (
                dataTable.Rows[0]["PICK_ID"].ToString().ToInt(),
                dataTable.Rows[0]["PICK_NAME"].ToString(),
                dataTable.Rows[0]["PICK_ALIAS"].ToString(),
                dataTable.Rows[0]["PICK_IDFIELD"].ToString(),
                dataTable.Rows[0]["PICK_DISPFIELD"].ToString(),
                (ModalTypes)(dataTable.Rows[0]["PICK_CONTROLTYPE"].ToString().ToInt()),
                dataTable.Rows[0]["PICK_MULTISELECT"].ToString().ToBoolean(),
                dataTable.Rows[0]["PICK_DETAILS"].ToString(),
                dataTable.Rows[0]["COMP_ID"].ToString().ToNullableInt(),
                dataTable.Rows[0]["COMP_ALIAS"].ToString(),
                dataTable.Rows[0]["PICK_INSERTDATE"].ToString().ToDateTime(),
                dataTable.Rows[0]["PICK_UPDATEDATE"].ToString().ToDateTime(),
                dataTable.Rows[0]["PICK_ACTIVE"].ToString().ToBoolean(),
                (PicklistType)dataTable.Rows[0]["PICK_TYPE"].ToString().ToInt());

            return formatPickListType<PickListDetailsEntity>(pickList);
        }

        /// <summary>
        /// Adds connection, database type, credentials, select type, select text, package and
        /// converge settings. The flag is passed on so that the caller can keep Simple pick lists
        /// unmodified.
        /// </summary>
        private PickListSettingsEntity BindPickListSettingsEntity(System.Data.DataTable dataTable, bool overwriteAdvancedTypeBySimple)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            var pickList = new PickListSettingsEntity
                (
                dataTable.Rows[0]["PICK_ID"].ToString().ToInt(),
                dataTable.Rows[0]["PICK_NAME"].ToString(),
                dataTable.Rows[0]["PICK_ALIAS"].ToString(),
                dataTable.Rows[0]["PICK_IDFIELD"].ToString(),
                dataTable.Rows[0]["PICK_DISPFIELD"].ToString(),
                (ModalTypes)(dataTable.Rows[0]["PICK_CONTROLTYPE"].ToString().ToInt()),
                dataTable.Rows[0]["PICK_MULTISELECT"].ToString().ToBoolean(),
                (DataGroupTypes)(dataTable.Rows[0]["PICK_IDFIELD_DATAGROUP"].ToString().ToInt()),
                dataTable.Rows[0]["PICK_CONNECTIONSTRING"].ToString(),
                (DatabaseTypes)(dataTable.Rows[0]["PICK_DATABASETYPE"].ToString().ToInt()),
                dataTable.Rows[0]["PICK_USERNAME"].ToString(),
                dataTable.Rows[0]["PICK_PASSWORD"].ToString(),
                (SelectTypes)(dataTable.Rows[0]["PICK_SELECTTYPE"].ToString().ToInt()),
                dataTable.Rows[0]["PICK_SELECTSTRING"].ToString(),
                dataTable.Rows[0]["PICK_PACKAGE"].ToString(),
                dataTable.Rows[0]["PICK_CONVERGECONNECTION"].ToString().ToBoolean(),
                dataTable.Rows[0]["COMP_ID"].ToString().ToNullableInt(),
                dataTable.Rows[0]["PICK_ACTIVE"].ToString().ToBoolean(),
                (PicklistType)dataTable.Rows[0]["PICK_TYPE"].ToString().ToInt());

            return formatPickListType<PickListSettingsEntity>(pickList, overwriteAdvancedTypeBySimple);
        }

        /// <summary>
        /// Builds one entity per row, all Basic or all Details according to resultType. An empty
        /// table gives an empty collection, which formatPickListType returns unchanged.
        /// </summary>
        private PickListCollection BindPickLists(System.Data.DataTable dataTable, ResultType resultType)
        {
            var pickList = new PickListCollection();

            foreach (DataRow dr in dataTable.Rows)
            {
                if (resultType == ResultType.Basic)
                {
                    pickList.Add(new PickListEntity
                           (
                           dr["PICK_ID"].ToString().ToInt(),
                           dr["PICK_NAME"].ToString(),
                           dr["PICK_ALIAS"].ToString(),
                           dr["PICK_IDFIELD"].ToString(),
                           dr["PICK_DISPFIELD"].ToString(),
                           (ModalTypes)(dr["PICK_CONTROLTYPE"].ToString().ToInt()),
                           dr["PICK_MULTISELECT"].ToString().ToBoolean(),
                           dr["PICK_ACTIVE"].ToString().ToBoolean(),
                           (PicklistType)dr["PICK_TYPE"].ToString().ToInt()));
                }
                else
                {
                    pickList.Add(new PickListDetailsEntity
                        (
                        dr["PICK_ID"].ToString().ToInt(),
                        dr["PICK_NAME"].ToString(),
                        dr["PICK_ALIAS"].ToString(),
                        dr["PICK_IDFIELD"].ToString(),
                        dr["PICK_DISPFIELD"].ToString(),
                        (ModalTypes)(dr["PICK_CONTROLTYPE"].ToString().ToInt()),
                        dr["PICK_MULTISELECT"].ToString().ToBoolean(),
                        dr["PICK_DETAILS"].ToString(),
                        dr["COMP_ID"].ToString().ToNullableInt(),
                        dr["COMP_ALIAS"].ToString(),
                        dr["PICK_INSERTDATE"].ToString().ToDateTime(),
                        dr["PICK_UPDATEDATE"].ToString().ToDateTime(),
                        dr["PICK_ACTIVE"].ToString().ToBoolean(),
                        (PicklistType)dr["PICK_TYPE"].ToString().ToInt()));
                }
            }

            return formatPickListType<PickListCollection>(pickList);
        }

        /// <summary>
        /// Edits the objects in place and returns the same instance. With the flag false it returns
        /// them untouched. It switches on the runtime type name, and any name other than the four
        /// cases below is returned unchanged.
        /// </summary>
        private T formatPickListType<T>(object pickList, bool overwriteAdvancedTypeBySimple = true)
        {
            if (!overwriteAdvancedTypeBySimple)
                return (T)pickList;

            PickListEntity obj;
            PickListDetailsEntity obj1;
            PickListSettingsEntity obj2;

            switch (pickList.GetType().Name)
            {
                case "PickListEntity":

                    obj = (PickListEntity)pickList;
                    // Advanced pick lists keep their stored settings. Any other type gets display
                    // field "Nome", id field "Id" and the list modal type.
                    if (obj.Type == PicklistType.Advanced)
                        break;

                    obj.FieldNameDisplay = "Nome";
                    obj.FieldNameId = "Id";
                    obj.ModalType = ModalTypes.list;

                    break;
                case "PickListCollection":

                    // Every item is treated through the APickListEntity base, so Basic and Details
                    // entries in the collection get the same rewrite.
                    foreach (APickListEntity pl in (PickListCollection)pickList)
                    {
                        if (pl.Type == PicklistType.Advanced)
                            continue;

                        pl.FieldNameDisplay = "Nome";
                        pl.FieldNameId = "Id";
                        pl.ModalType = ModalTypes.list;
                    }

                    break;
                case "PickListDetailsEntity":

                    obj1 = (PickListDetailsEntity)pickList;
                    if (obj1.Type == PicklistType.Advanced)
                        break;

                    obj1.FieldNameDisplay = "Nome";
                    obj1.FieldNameId = "Id";
                    obj1.ModalType = ModalTypes.list;

                    break;
                case "PickListSettingsEntity":

                    // As well as the common overrides, a non-Advanced settings entity switches to
                    // a select string on the converged connection. For example, Id 7 gives "SELECT
                    // PICKITEM_ID [Id], PICKITEM_NAME [Nome] FROM PICKLISTITEMS WHERE PICK_ID = 7
                    // AND PICKITEM_ACTIVE = 1". Its aliases match the Id and Nome field names set
                    // just above.
                    obj2 = (PickListSettingsEntity)pickList;
                    if (obj2.Type == PicklistType.Advanced)
                        break;

                    obj2.FieldNameDisplay = "Nome";
                    obj2.FieldNameId = "Id";
                    obj2.ModalType = ModalTypes.list;
                    obj2.SelectType = SelectTypes.SelectString;
                    obj2.ConvergeConnection = true;
                    obj2.SelectCommand = string.Format("SELECT PICKITEM_ID [Id], PICKITEM_NAME [Nome] " +
                        "FROM PICKLISTITEMS WHERE PICK_ID = {0} AND PICKITEM_ACTIVE = 1", obj2.Id);

                    break;
            }

            return (T)pickList;
        }

        #endregion
    }
}
