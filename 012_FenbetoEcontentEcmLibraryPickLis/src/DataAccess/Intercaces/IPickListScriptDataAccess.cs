/*
 * Reads pick list scripts as DataTables, either all at once or by name with a ResultType.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces
{
    public interface IPickListScriptDataAccess
    {
        DataTable Get();
        DataTable Get(string name, ResultType resultType);
    }
}
