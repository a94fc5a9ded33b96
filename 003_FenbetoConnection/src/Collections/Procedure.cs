/*
 * Names a stored procedure, with an optional package, and holds its parameter collection.
 * Constructors without a package store an empty string. Constructors without a collection create
 * an empty ParameterCollection. A collection that is passed in is stored as the same instance, so
 * later changes to it show here, and null is stored as null.
 */
namespace Fenbeto.Connection.Collections
{
	public class Procedure
	{
		#region Propriedades

		public string Package { get; private set; }

		public string Name { get; private set; }

		public ParameterCollection Parameters { get; private set; }

		#endregion

		#region Construtor

		public Procedure(string name)
		{
			this.SetValues(string.Empty, name, new ParameterCollection());
		}

		public Procedure(string package, string name)
		{
			this.SetValues(package, name, new ParameterCollection());
		}

		public Procedure(string name, ParameterCollection parameters)
		{
			this.SetValues(string.Empty, name, parameters);
		}

		public Procedure(string package, string name, ParameterCollection parameters)
		{
			this.SetValues(package, name, parameters);
		}

		private void SetValues(string package, string name, ParameterCollection parameters)
		{
			this.Package = package;
			this.Name = name;
			this.Parameters = parameters;
		}
		#endregion
	}
}
