/*
 * Ordered list of joins. Add builds a Join from its parts, appends it and returns it.
 */
using System.Collections.ObjectModel;
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class JoinCollection : Collection<Join>
	{
		public Join Add(JoinType joinType, string joinTableName, string fieldName, string joinFieldName)
		{
			var join = new Join(joinType, joinTableName, fieldName, joinFieldName);

			this.Add(join);

			return join;
		}
	}
}
