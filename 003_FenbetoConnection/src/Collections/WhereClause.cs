/*
 * Holds one where condition: the operator that links it to earlier conditions, the table and
 * field, the data type, the comparison, the operand values and a Level. Every property is set once
 * by the constructor.
 */
using System.Collections.Generic;
using System.Data;
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class WhereClause
	{
		#region Propriedades

		public OperatorType OperatorType { get; private set; }

		public string TableName { get; private set; }

		public string FieldName { get; private set; }

		public DbType DataType { get; private set; }

		public ConditionType ConditionType { get; private set; }

		/// <summary>
		/// Holds the operands for conditions that take several, such as In or Between.
		/// </summary>
		public IList<string> Values { get; private set; }

		public string Value { get; private set; }

		/// <summary>
		/// An integer stored as given; nothing in this class reads it.
		/// </summary>
		public int Level { get; private set; }

		#endregion Propriedades

		#region Construtor

		public WhereClause(OperatorType operatorType, string tableName, string fieldName, DbType dataType, ConditionType conditionType, IList<string> values, string value, int level)
		{
			// A null list is replaced by a one-item list that holds Value, so Values is never
			// null, though it can contain a null entry. Example: values null and value "5" give
			// Values = ["5"].
			if (values == null)
			{
				values = new List<string> { value };
			}

			this.OperatorType = operatorType;
			this.TableName = tableName;
			this.FieldName = fieldName;
			this.DataType = dataType;
			this.ConditionType = conditionType;
			this.Values = values;
			this.Value = value;
			this.Level = level;
		}

		#endregion Construtor
	}
}
