/*
 * Ordered, mutable list of Field objects. It has a lookup by name and Add overloads that build a
 * Field through AddField, append it and return it, so the caller can keep a reference. Nothing
 * stops two fields from having the same name.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class FieldCollection : Collection<Field>
	{
		/// <summary>
		/// Compares names with ==, which is ordinal and case-sensitive. Returns the first match, or
		/// null when no field has that name.
		/// </summary>
		public Field this[string name] => this.FirstOrDefault(items => items.Name == name);

		#region Version 1.0

		public Field Add(string name, object value) { return AddField(name, null, null, value, null, null); }
		public Field Add(string name, string alias) { return AddField(name, alias, null, null, null, null); }
		public Field Add(string name, string alias, SortingType? orderBy) { return AddField(name, alias, null, null, null, orderBy); }

		#endregion Version 1.0

		#region Version 2.0

		/// <summary>
		/// Splits the text on the separator and adds one name-only field for each trimmed piece.
		/// Example: "Id, Name" with ',' adds "Id" and "Name". "a,,b" also adds a field with an
		/// empty name. A null string throws.
		/// </summary>
		public void Add(string fields, char separator)
		{
			var array = fields.Split(separator);

			foreach (var field in array) this.Add(field.Trim());
		}

		public Field Add(string name) { return AddField(name, null, null, null, null, null); }
		public Field Add(string name, object value, DbType dataType) { return AddField(name, null, dataType, value, null, null); }
		public Field Add(string name, string alias, DbType dataType, object value) { return AddField(name, alias, dataType, value, null, null); }
		public Field Add(string name, string alias, object value, AggregateFunction aggregateFunctions) { return AddField(name, alias, null, value, aggregateFunctions, null); }
		public Field Add(string name, string alias, DbType dataType, object value, AggregateFunction aggregateFunctions) { return AddField(name, alias, dataType, value, aggregateFunctions, null); }

		#endregion Version 2.0

		#region Version 1.0/2.0

		/// <summary>
		/// Shared by every Add overload. It builds the Field, appends it and returns that same
		/// instance.
		/// </summary>
		private Field AddField(string name, string alias, DbType? dataType, object value, AggregateFunction? aggregateFunction, SortingType? orderBy)
		{
			var field = new Field(name, alias, dataType, value, aggregateFunction, orderBy);

			this.Add(field);

			return field;
		}

		#endregion

	}
}
