/*
 * Declares a transmission log keyed by a Guid protocol. Save writes a full record with attempts,
 * server, status id and error, while ChangeStatus sets only the status id. Get filters on many
 * optional criteria with a non-nullable out count.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface ITransmissionLogDataAccess
    {
        void ChangeStatus(Guid protocol, int transStatusId);
        void Delete(Guid protocol);
        DataTable Get(Guid? protocol, long? indexId, string identifier, int? applicationId, string workstation, DateTime? startClosingDate, DateTime? endClosingDate, int? transStatusId, DateTime? startDate, DateTime? endDate, int currentUserId, Filter filter, out int count);
        DataTable GetPendingActions(string workstation, int userId);
        void Save(Guid protocol, long? indexId, string identifier, int applicationId, string workstation, DateTime closingDate, long fileSize, int attempts, string server, string userLogin, int transmissionStatusId, string error, string endPath);
    }
}
