using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	/// <summary>
	/// Describes a query to build: its type, the tables with their fields and joins, flags for
	/// distinct and grouping, an optional row limit, and where clauses.
	/// </summary>
	public class Query
	{
		#region Propriedades

		public QueryType QueryType { get; private set; }
		public TableCollection Tables { get; private set; }
		public bool Distinct { get; set; }
		public bool GroupBy { get; set; }
		/// <summary>
		/// Null means no limit. Only the six-argument constructor sets it, and its int is converted
		/// to int? for the call.
		/// </summary>
		public int? Top { get; set; }

		/// <summary>
		/// The public setter can still assign null after construction.
		/// </summary>
		public WhereClauseCollection WhereClauses { get; set; }

		#endregion

		#region Construtor

		public Query(QueryType queryType)
		{
			this.SetProperties(queryType, new TableCollection(), false, false, null, null);
		}

		public Query(QueryType queryType, TableCollection tables)
		{
			this.SetProperties(queryType, tables, false, false, null, null);
		}

		public Query(QueryType queryType, TableCollection tables, WhereClauseCollection whereClauses)
		{
			this.SetProperties(queryType, tables, false, false, null, whereClauses);
		}

		/// <summary>
		/// Unlike the other constructors, this one requires a top value, so a Query built through
		/// it always has a limit.
		/// </summary>
		public Query(QueryType queryType, TableCollection tables, bool distinct, bool groupBy, int top, WhereClauseCollection whereClauses)
		{
			this.SetProperties(queryType, tables, distinct, groupBy, top, whereClauses);
		}

		/// <summary>
		/// Every constructor goes through here. The tables are stored as given, null included.
		/// </summary>
		private void SetProperties(QueryType queryType, TableCollection tables, bool distinct, bool groupBy, int? top, WhereClauseCollection whereClauses)
		{
			this.QueryType = queryType;
			this.Tables = tables;
			this.Distinct = distinct;
			this.GroupBy = groupBy;
			this.Top = top;
			// A null where-clause collection becomes an empty one, so WhereClauses is never null
			// right after construction and can be added to at once.
			this.WhereClauses = (whereClauses == null) ? new WhereClauseCollection() : whereClauses;
		}
		#endregion
	}
}
