/*
 * Declares authentication domain access: an existence check by name, and a paged, sorted listing
 * with a non-nullable total count. It also covers lookup by id on a caller's connection,
 * activation toggling, deletion and saving.
 */
using Fenbeto.Connection;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IAuthenticationDomainDataAccess
    {
        void ActiveDeactive(int id, bool disable);

        bool CheckAuthenticationDomainExists(string domainName);

        void Delete(int id);

        DataTable GetAuthenticationDomainById(int authenticationId, IFenbetoConnection connection);

        DataTable GetAuthenticationDomains(string name, string findBy, int? compId, bool? showActive, out int count, int? startRow, int? endRow, string orderBy, string sortDir);

        int Save(int? id, string name, string alias, int? compId);
    }
}
