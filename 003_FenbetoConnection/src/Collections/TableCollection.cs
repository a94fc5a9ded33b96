/*
 * Ordered list of tables. The indexer returns the first table whose name matches exactly by ==, or
 * null if none does. Add creates a table, appends it and returns it.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Connection.Collections
{
	public class TableCollection : Collection<Tables>
	{
		public Tables this[string name] => this.FirstOrDefault(items => items.Name == name);
		public Tables Add(string name)
		{
			var table = new Tables(name);

			this.Add(table);

			return table;
		}
	}
}
