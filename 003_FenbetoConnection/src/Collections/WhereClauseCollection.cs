/*
 * Ordered list of where conditions. Its Add overloads each build a WhereClause, append it and
 * return it. The array overload fills only Values and leaves Value null. The single-value
 * overloads fill both fields, wrapping the value in a one-item array.
 */
using System.Collections.ObjectModel;
using System.Data;
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class WhereClauseCollection : Collection<WhereClause>
	{
		#region VERSION 1.0 / 2.0
		/// <summary>
		/// Example: In with {"1","2"} gives Values with both items and Value null. A null array
		/// makes Values hold a single null entry.
		/// </summary>
		public WhereClause Add(OperatorType operatorType, string tableName, string fieldName, DbType dataType, ConditionType conditionType, string[] values, int level)
		{
			var whereClause = new WhereClause(operatorType, tableName, fieldName, dataType, conditionType, values, null, level);
			this.Add(whereClause);

			return whereClause;
		}

		/// <summary>
		/// The value is both wrapped as Values and stored as Value, so code can read either field.
		/// </summary>
		public WhereClause Add(OperatorType operatorType, string tableName, string fieldName, DbType dataType, ConditionType conditionType, string value, int level)
		{
			var values = new[] { value };
			var whereClause = new WhereClause(operatorType, tableName, fieldName, dataType, conditionType, values, value, level);
			this.Add(whereClause);

			return whereClause;
		}
		#endregion

		#region ADDED VERSION 2.0
		/// <summary>
		/// Same as the overload above, but the operator is fixed to OperatorType.None.
		/// </summary>
		public WhereClause Add(string tableName, string fieldName, DbType dataType, ConditionType conditionType, string value, int level)
		{
			var values = new[] { value };
			var whereClause = new WhereClause(OperatorType.None, tableName, fieldName, dataType, conditionType, values, value, level);
			this.Add(whereClause);

			return whereClause;
		}
		#endregion


	}
}
