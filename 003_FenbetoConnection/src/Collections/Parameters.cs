/*
 * Describes one procedure parameter: its name, direction, data type, whether it accepts null, and
 * an optional size. Every member is fixed by the constructor except Value, which keeps a public
 * setter.
 */
using System.Data;

namespace Fenbeto.Connection.Collections
{
	public class Parameters
	{
		#region Propriedades

		public string Name { get; private set; }

		public ParameterDirection Direction { get; private set; }

		public object Value { get; set; }

		public DbType DataType { get; private set; }

		public bool IsNullable { get; private set; }
		/// <summary>
		/// Null means no size was given.
		/// </summary>
		public int? Size { get; private set; }

		#endregion Propriedades

		#region Construtor

		public Parameters(string name, ParameterDirection direction, object value, DbType dataType, bool isNullable, int? size)
		{
			this.Name = name;
			this.Direction = direction;
			this.Value = value;
			this.DataType = dataType;
			this.IsNullable = isNullable;
			this.Size = size;
		}

		#endregion Construtor
	}
}
