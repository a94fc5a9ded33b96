using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Fenbeto.Connection.Collections
{
	public class ParameterCollection : Collection<Parameters>
	{
		/// <summary>
		/// Copies the items into a new list on each read, so changes to that list do not reach the
		/// collection.
		/// </summary>
		public List<Parameters> All => this.ToList();

		/// <summary>
		/// Case-sensitive match on Name. Returns the first of any duplicates, or null when nothing
		/// matches.
		/// </summary>
		public Parameters this[string name] => this.All
			.Where(items => items.Name.Equals(name))
			.FirstOrDefault();

		/// <summary>
		/// Cria um parâmetro e o adiciona à coleção, passando seus atributos por parâmetro.
		/// </summary>
		/// <param name="name">Nome do parâmetro.</param>
		/// <param name="direction">Direção do parâmetro.</param>
		/// <param name="value">Valor do parâmetro.</param>
		/// <param name="dataType">Tipo de dado.</param>
		/// <param name="isNullable">Flag que indica se o parâmetro pode ser nulo.</param>
		/// <returns>Parameter</returns>
		public Parameters Add(string name, ParameterDirection direction, object value, DbType dataType, bool isNullable)
		{
			return AddParameters(name, direction, value, dataType, isNullable, null);
		}

		/// <summary>
		/// Cria um parâmetro e o adiciona à coleção, passando seus atributos por parâmetro.
		/// </summary>
		/// <param name="name">Nome do parâmetro.</param>
		/// <param name="direction">Direção do parâmetro.</param>
		/// <param name="value">Valor do parâmetro.</param>
		/// <param name="dataType">Tipo de dado.</param>
		/// <param name="isNullable">Flag que indica se o parâmetro pode ser nulo.</param>
		/// <param name="size">Tamanho do parâmetro.</param>
		/// <returns>Parameter</returns>
		public Parameters Add(string name, ParameterDirection direction, object value, DbType dataType, bool isNullable, int? size)
		{
			return AddParameters(name, direction, value, dataType, isNullable, size);
		}

		/// <summary>
		/// Cria um parâmetro e o adiciona à coleção; sem allowNulls, o parâmetro pode ser nulo.
		/// </summary>
		public Parameters Add(string name, ParameterDirection direction, object value, DbType dataType, bool? allowNulls = null)
		{
			// A null or omitted allowNulls makes the parameter nullable. A non-null bool argument
			// selects the overload taking bool, so this one runs only for four arguments or an
			// explicit null.
			return AddParameters(name, direction, value, dataType, allowNulls ?? true, null);
		}

		/// <summary>
		/// Names are not checked for duplicates. Both entries stay, and the indexer returns the
		/// first.
		/// </summary>
		private Parameters AddParameters(string name, ParameterDirection direction, object value, DbType dataType, bool isNullable, int? size)
		{
			var parameter = new Parameters(name, direction, value, dataType, isNullable, size);
			this.Add(parameter);

			return parameter;
		}
	}
}
