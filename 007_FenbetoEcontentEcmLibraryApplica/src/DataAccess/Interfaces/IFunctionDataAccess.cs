/*
 * Contract exposing one parameterless Get that returns a DataTable.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    public interface IFunctionDataAccess
    {
        DataTable Get();
    }
}
