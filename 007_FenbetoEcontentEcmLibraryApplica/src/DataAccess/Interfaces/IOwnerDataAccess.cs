/*
 * Contract for writing owners through a caller-supplied IFenbetoConnection (save, disable, delete)
 * and for reading owners and their relation counts as DataTables.
 */
using System.Data;

using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    public interface IOwnerDataAccess
    {
        int Save(
            int? id,
            int compId,
            string name,
            string alias,
            
            string registration,
            int typeId,
            IFenbetoConnection connection);

        /// <summary>
        /// The bool lets one call both disable and re-enable an owner.
        /// </summary>
        void Disabled(int id, bool disabled, IFenbetoConnection connection);

        void Delete(int id, IFenbetoConnection connection);

        /// <summary>
        /// Filtered, sorted and paged by the caller's arguments; a nullable count comes back
        /// through the out parameter, and resultType picks the shape of the result.
        /// </summary>
        DataTable Get(
            int? id,
            int? companyId,
            Filter filter,
            out int? count,
            int? currentUserId,
            int? permissionId,
            bool? showActive,
            string orderBy,
            string sortDir,
            ResultType resultType);

        DataTable GetRelationsCount(int id);
    }
}
