using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    /// <summary>
    /// Protocols are keyed by Guid, but the search overload of Get takes the protocol as a string
    /// together with nullable ranges for every date. It returns the total through an out count.
    /// </summary>
    public interface ISilentLoginBiz
    {
        /// <summary>
        /// Delete the protocol.
        /// </summary>
        void Delete(Guid protocol);

        /// <summary>
        /// Gets the specified protocol.
        /// </summary>
        string Get(Guid protocol);
        /// <summary>
        /// Adds a nullable access-limit validation flag to the single-argument lookup.
        /// </summary>
        string Get(Guid protocol, bool? validateAccessLimit);

        /// <summary>
        /// Gets the information protocols.
        /// </summary>
        DataTable Get(string protocol, DateTime? expiresFirst, DateTime? expiresLast, DateTime? insertDateFirst, DateTime? insertDateLast, DateTime? updateDateFirst, DateTime? updateDateLast, DateTime? lastAccessFirst, DateTime? lastAccessLast, string module, out int? count, string identification, string user, bool? active, int? limitAccess, Filter filter, string orderBy, string sortDir);

        /// <summary>
        /// Insert the protocol.
        /// </summary>
        void Insert(Guid protocol, string xml, DateTime? expires, string module, string identification, string user, short limitAcces);

        /// <summary>
        /// Updates the protocol information.
        /// </summary>
        void Update(Guid protocol, bool active, string user);
        /// <summary>
        /// Records an error text for the protocol instead of an active flag and a user.
        /// </summary>
        void Update(Guid protocol, string error);

        /// <summary>
        /// Update the limit access of protocol.
        /// </summary>
        void UpdateLimitAccess(Guid protocol);
    }
}
