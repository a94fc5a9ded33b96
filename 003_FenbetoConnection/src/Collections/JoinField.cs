/*
 * Holds one field pair of a join condition and the operator that links it to the pair before it.
 * The property is nullable, but the constructor always sets it.
 */
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class JoinField
	{
		#region Propriedades

		public OperatorType? OperatorType { get; private set; }

		public string FieldName { get; private set; }

		public string JoinFieldName { get; private set; }

		#endregion

		#region Construtores

		public JoinField(OperatorType operatorType, string fieldName, string joinFieldName)
		{
			this.OperatorType = operatorType;
			this.FieldName = fieldName;
			this.JoinFieldName = joinFieldName;
		}
		#endregion

	}
}
