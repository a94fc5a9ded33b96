/*
 * Declares storage of silent-login entries keyed by a Guid protocol. An entry is inserted with
 * XML, expiry, module, identification, user and an access limit, then read, updated, limit-updated
 * and deleted.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface ISilentLoginDataAccess
    {
        void Delete(Guid protocol);

        string Get(Guid protocol, bool? validateAccessLimit);

        /// <summary>
        /// This search overload takes the protocol as a string, date ranges per field and sorting,
        /// and returns a total count.
        /// </summary>
        DataTable Get(string protocol, DateTime? expiresFirst, DateTime? expiresLast, DateTime? insertDateFirst, DateTime? insertDateLast, DateTime? updateDateFirst, DateTime? updateDateLast, DateTime? lastAccessFirst, DateTime? lastAccessLast, string module, out int? count, string identification, string user, bool? active, int? limitAccess, Filter filter, string orderBy, string sortDir);

        void Insert(Guid protocol, string xml, DateTime? expires, string module, string identification, string user, short limitAcces);

        void Update(Guid protocol, bool? active, string user, string error);

        void UpdateLimitAccess(Guid protocol);
    }
}
