/*
 * Record of one transmission log entry: a protocol Guid, the related index id if any, and the
 * identifier, application and workstation. It also holds dates, size, attempt count, server, user,
 * status, error, end path, and whether this entry is the last status. The full constructor copies
 * its seventeen parameters one to one. The parameterless constructor leaves every property at its
 * default so it can be filled property by property.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class TransmissionLogEntity
    {
        public Guid Protocol { get; set; }
        /// <summary>
        /// Nullable, so an entry can exist without an index id.
        /// </summary>
        public long? IndexId { get; set; }
        public string Identifier { get; set; }
        public string ApplicationAlias { get; set; }
        public string Workstation { get; set; }
        public DateTime ClosingDate { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// A plain count with no range check applied here.
        /// </summary>
        public int Attempts { get; set; }
        /// <summary>
        /// InitDate and EndDate may be null, unlike ClosingDate and InsertDate, which are
        /// non-nullable.
        /// </summary>
        public DateTime? InitDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Server { get; set; }
        public string UserLogin { get; set; }
        public string TransmissionStatus { get; set; }
        public string Error { get; set; }
        public DateTime InsertDate { get; set; }
        public string EndPath { get; set; }
        public bool IsLastStatus { get; set; }

        public TransmissionLogEntity()
        { }

        public TransmissionLogEntity(Guid protocol, long? indexId, string identifier, string applicationAlias, string workstation,
            DateTime closingDate, long fileSize, int attempts, DateTime? initDate, DateTime? endDate, string server, string userLogin, string transmissionStatus, string error,
            DateTime insertDate, string endPath, bool isLastStatus)
        {
            this.Protocol = protocol;
            this.IndexId = indexId;
            this.Identifier = identifier;
            this.ApplicationAlias = applicationAlias;
            this.Workstation = workstation;
            this.ClosingDate = closingDate;
            this.FileSize = fileSize;
            this.Attempts = attempts;
            this.InitDate = initDate;
            this.EndDate = endDate;
            this.Server = server;
            this.UserLogin = userLogin;
            this.TransmissionStatus = transmissionStatus;
            this.Error = error;
            this.InsertDate = insertDate;
            this.EndPath = endPath;
            this.IsLastStatus = isLastStatus;
        }
    }
}
