/*
 * Describes one column used in a query: its name, an optional alias, data type, value, aggregate
 * function and sort order. Every constructor passes through SetValues, and anything an overload
 * does not take is set to null. Once built, a Field cannot be changed from outside, because every
 * setter is private.
 */
using System.Data;
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Collections
{
	public class Field
	{
		#region Propriedades

		public string Name { get; private set; }

		public string Alias { get; private set; }

		public DbType? DataType { get; private set; }

		public object Value { get; private set; }

		public AggregateFunction? AggregateFunction { get; private set; }

		public SortingType? OrderBy { get; private set; }

		#endregion Propriedades

		#region Construtores

		/// <summary>
		/// Every member stays null, name included.
		/// </summary>
		public Field() { SetValues(null, null, null, null, null, null); }
		public Field(string name, object value) { SetValues(name, null, null, value, null, null); }
		public Field(string name, string alias) { SetValues(name, alias, null, null, null, null); }
		public Field(string name, string alias, object value) { SetValues(name, alias, null, value, null, null); }
		/// <summary>
		/// Carries only the name, alias and sort order. The type, value and aggregate stay null.
		/// </summary>
		public Field(string name, string alias, SortingType? ordeBy) { SetValues(name, alias, null, null, null, ordeBy); }
		public Field(string name, string alias, DbType? dataType, object value) { SetValues(name, alias, dataType, value, null, null); }
		/// <summary>
		/// The aggregate is required here, while the type and sort order stay null.
		/// </summary>
		public Field(string name, string alias, object value, AggregateFunction aggregateFunction) { SetValues(name, alias, null, value, aggregateFunction, null); }
		public Field(string name, string alias, DbType? dataType, object value, AggregateFunction? aggregateFunction, SortingType? orderBy) { SetValues(name, alias, dataType, value, aggregateFunction, orderBy); }

		/// <summary>
		/// The only place the properties are assigned. It stores each argument as given and does no
		/// checks.
		/// </summary>
		private void SetValues(string name, string alias, DbType? dataType, object value, AggregateFunction? aggregateFunction, SortingType? orderBy)
		{
			this.Name = name;
			this.Alias = alias;
			this.DataType = dataType;
			this.Value = value;
			this.AggregateFunction = aggregateFunction;
			this.OrderBy = orderBy;
		}

		#endregion Construtores
	}
}
