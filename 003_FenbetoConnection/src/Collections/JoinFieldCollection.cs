/*
 * Ordered list of join field pairs. Add builds a pair, appends it and returns it.
 */
using System.Collections.ObjectModel;
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class JoinFieldCollection : Collection<JoinField>
	{
		public JoinField Add(OperatorType operatorType, string fieldName, string joinFieldName)
		{
			var join = new JoinField(operatorType, fieldName, joinFieldName);

			this.Add(join);

			return join;
		}
	}
}
