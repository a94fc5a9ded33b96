/*
 * Declares one parameterless read of countries as a DataTable.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface ICountryDataAccess
	{
		DataTable Get();
	}
}
