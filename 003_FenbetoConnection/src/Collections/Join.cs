/*
 * Describes a join to another table: the join kind, the joined table's name, and its field pairs.
 * The constructor starts the pairs with one And-linked pair made from the two given field names.
 */
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class Join
	{
		#region Propriedades

		public JoinType JoinType { get; private set; }

		public string TableName { get; private set; }

		public JoinFieldCollection Fields { get; private set; }

		#endregion

		#region Construtores

		public Join(JoinType joinType, string tableName, string fieldName, string joinFieldName)
		{
			this.JoinType = joinType;
			this.TableName = tableName;
			this.Fields = new JoinFieldCollection();

			this.Fields.Add(OperatorType.And, fieldName, joinFieldName);
		}

		#endregion
	}
}
