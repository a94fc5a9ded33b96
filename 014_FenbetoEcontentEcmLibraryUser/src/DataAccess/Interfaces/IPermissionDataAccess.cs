/*
 * Exposes the permission list as a DataTable property that is read-only through this interface.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IPermissionDataAccess
    {
        DataTable Permissions { get; }
    }
}
