/*
 * Ordered collection of transmission log records. Add takes all seventeen values, builds the
 * entity, appends it and returns it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class TransmissionLogCollection : Collection<TransmissionLogEntity>
    {
        public System.Collections.Generic.IList<TransmissionLogEntity> All { get { return Items.ToList(); } }

        public TransmissionLogEntity Add(Guid protocol, long? indexId, string identifier, string applicationAlias, string workstation,
            DateTime closingDate, long fileSize, int attempts, DateTime? initDate, DateTime? endDate, string server, string userLogin, string transmissionStatus, string error,
            DateTime insertDate, string endPath, bool isLastStatus)
        {
            // Arguments are passed by position in the constructor's order. Several neighbouring
            // parameters share a type, such as the string and DateTime runs, so a reordering here
            // would still compile but would swap values.
            var e = new TransmissionLogEntity(protocol, indexId, identifier, applicationAlias, workstation,
            closingDate, fileSize, attempts, initDate, endDate, server, userLogin, transmissionStatus, error, insertDate, endPath, isLastStatus);
            base.Add(e);
            return e;
        }
    }
}
