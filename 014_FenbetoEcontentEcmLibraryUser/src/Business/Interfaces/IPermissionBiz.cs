/*
 * Declares reading all permissions into a caller-chosen result type, and binding a DataTable into
 * a PermissionGroupCollection.
 */
using System.Data;
using Fenbeto.Econtent.Ecm.Library.User.Entities;


namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IPermissionBiz
    {
        PermissionGroupCollection BindCollection(DataTable data);

        /// <summary>
        /// Get the all permissions.
        /// </summary>
        TResult Get<TResult>(TResult result);
    }
}
