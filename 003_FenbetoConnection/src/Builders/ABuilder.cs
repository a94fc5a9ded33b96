/*
 * Defines the contract for a database builder: opening and closing a connection, transactions,
 * running procedures and queries, reading procedure parameters and producing SQL scripts.
 * Subclasses implement the abstract members. The static helpers here turn enum values into SQL
 * fragments, and they give an empty string for a value they do not map, except sorting, which
 * falls back to ascending. SizeLongType treats zero as unset and reports 8000 in its place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Builders
{
    public abstract class ABuilder
    {
        /// <summary>
        /// Opens the connection; the other connection members need it, so this call comes first.
        /// </summary>
        public abstract void Open();

        public abstract void Close();

        /// <summary>
        /// Starts a transaction at the given isolation level; CommitTransaction or
        /// RollbackTransaction then ends it.
        /// </summary>
        public abstract void BeginTransaction(IsolationLevel isolationLevel);

        public abstract void CommitTransaction();

        public abstract void RollbackTransaction();

        /// <summary>
        /// Each Execute overload takes a result value of the caller's chosen type and returns a
        /// value of that same type.
        /// </summary>
        public abstract TResult Execute<TResult>(TResult result, string packageName, string procedureName, ParameterCollection parameterCollection);

        public abstract TResult Execute<TResult>(TResult result, string packageName, string procedureName);

        public abstract TResult Execute<TResult>(TResult result, Procedure procedure);

        /// <summary>
        /// startRow and endRow are nullable and select a range of rows from the procedure's result.
        /// </summary>
        public abstract TResult Execute<TResult>(TResult result, Procedure procedure, int? startRow, int? endRow);

        public abstract TResult Execute<TResult>(TResult result, Query query);

        public abstract TResult Execute<TResult>(TResult result, string query);

        public abstract ParameterCollection OutputParameters { get; }

        public abstract IEnumerable<Parameters> GetProcedureParameters(string packageName, string procedureName);

        protected abstract void AttachParameters(ParameterCollection parameterCollection);

        /// <summary>
        /// Maps a System.Data DbType to an object holding the builder's own type for it.
        /// </summary>
        public abstract object GetDBType(DbType dbType);

        public abstract string MakeScript(Procedure procedure);

        public abstract string MakeScript(Query query);

        protected abstract string MakeScriptInsert(Query query);

        protected abstract string MakeScriptUpdate(Query query);

        protected abstract string MakeScriptDelete(Query query);

        protected abstract string MakeScriptSelect(Query query);

        /// <summary>
        /// Backing field for SizeLongType; zero is its default and means no size has been set.
        /// </summary>
        private int sizeLongType;

        public int SizeLongType
        {
            get
            {
                // Zero is read as unset, so it becomes 8000 and is stored. Example: setting
                // SizeLongType to 0 and reading it back gives 8000. Any non-zero value, negative
                // ones included, is returned unchanged.
                if (this.sizeLongType == 0)
                    this.sizeLongType = 8000;

                return this.sizeLongType;
            }
            set { this.sizeLongType = value; }
        }

        /// <summary>
        /// Returns the SQL function name for the aggregate, in mixed case such as Avg. Any unmapped
        /// value returns an empty string.
        /// </summary>
        protected static string GetAggregateFunction(AggregateFunction aggregateFunction)
        {
            switch (aggregateFunction)
            {
                case AggregateFunction.Avg:
                    return "Avg";

                case AggregateFunction.Count:
                    return "Count";

                case AggregateFunction.Max:
                    return "Max";

                case AggregateFunction.Min:
                    return "Min";

                case AggregateFunction.Sum:
                    return "Sum";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Symbol operators come back without spaces. Keyword operators such as between, is null,
        /// like, in and not in come back padded with spaces, so they stay apart from the text on
        /// either side when joined to it. Any unmapped value returns an empty string.
        /// </summary>
        protected static string GetConditionType(ConditionType conditionType)
        {
            switch (conditionType)
            {
                case ConditionType.Equal:
                    return "=";

                case ConditionType.Major:
                    return ">";

                case ConditionType.Minor:
                    return "<";

                case ConditionType.MajorEqual:
                    return ">=";

                case ConditionType.MinorEqual:
                    return "<=";

                case ConditionType.Different:
                    return "<>";

                case ConditionType.Between:
                    return " between ";

                case ConditionType.IsNull:
                    return " is null ";

                case ConditionType.Like:
                    return " like ";

                case ConditionType.In:
                    return " in ";

                case ConditionType.NotIn:
                    return " not in ";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the delimiter for a literal of the given type. Numeric types, Boolean, Binary,
        /// DateTime2 and DateTimeOffset get an empty string. Every other type, including String,
        /// Date, DateTime and Guid, gets a single quote.
        /// </summary>
        protected static string GetDelimiterDataType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Binary:
                case DbType.Byte:
                case DbType.Boolean:
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.Double:
                case DbType.Int16:
                case DbType.Int32:
                case DbType.Int64:
                case DbType.SByte:
                case DbType.Single:
                case DbType.UInt16:
                case DbType.UInt32:
                case DbType.UInt64:
                case DbType.VarNumeric:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    return string.Empty;

                default:
                    return "'";
            }
        }

        /// <summary>
        /// Returns the join keyword padded with spaces, for example " Left Join ", or an empty
        /// string for an unmapped value.
        /// </summary>
        protected static string GetJoinType(JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.InnerJoin:
                    return " Inner Join ";

                case JoinType.LeftJoin:
                    return " Left Join ";

                case JoinType.RightJoin:
                    return " Right Join ";

                case JoinType.FullJoin:
                    return " Full Join ";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the logical connector padded with spaces. Any value not listed,
        /// OperatorType.None included, gives an empty string and so adds no connector.
        /// </summary>
        protected static string GetOperatorType(OperatorType operatorType)
        {
            switch (operatorType)
            {
                case OperatorType.And:
                    return " And ";

                case OperatorType.AndNot:
                    return " And Not ";

                case OperatorType.Or:
                    return " Or ";

                case OperatorType.OrNot:
                    return " Or Not ";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Both null and any unlisted value fall to the default and give " ASC ". A missing sort
        /// order therefore means ascending.
        /// </summary>
        protected static string GetSortingType(SortingType? sortingType)
        {
            switch (sortingType)
            {
                case SortingType.Ascending:
                    return " ASC ";

                case SortingType.Descending:
                    return " DESC ";

                default:
                    return " ASC ";
            }

        }
    }
}
