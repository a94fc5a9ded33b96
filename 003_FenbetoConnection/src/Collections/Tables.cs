/*
 * Names a table and holds its joins and fields. The one-argument constructor creates empty
 * collections. The three-argument one keeps the instances it is given, null included.
 */
namespace Fenbeto.Connection.Collections
{
	public class Tables
	{
		#region Propriedades

		public string Name { get; private set; }
		public JoinCollection Joins { get; private set; }
		public FieldCollection Fields { get; private set; }

		#endregion

		#region Construtor

		public Tables(string name)
		{
			this.Name = name;
			this.Joins = new JoinCollection();
			this.Fields = new FieldCollection();
		}

		public Tables(string name, JoinCollection joins, FieldCollection fields)
		{
			this.Name = name;
			this.Joins = joins;
			this.Fields = fields;
		}

		#endregion
	}
}
