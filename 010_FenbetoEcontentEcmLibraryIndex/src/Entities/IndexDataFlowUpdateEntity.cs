/*
 * Update request for an index's data flow that re-exposes the base id, document type, queue,
 * situation and pendency as non-nullable values.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexDataFlowUpdateEntity : AIndexInputEntity
    {
        /// <summary>
        /// Each getter reads .Value, so reading a value that was never set throws
        /// InvalidOperationException.
        /// </summary>
        public new long Id { get { return base.Id.Value; } set { base.Id = value; } }
        public new int DocumentTypeId { get { return base.DocumentTypeId.Value; } set { base.DocumentTypeId = value; } }
        public new int QueueId { get { return base.QueueId.Value; } set { base.QueueId = value; } }
        public new int SituationId { get { return base.SituationId.Value; } set { base.SituationId = value; } }
        public new int PendencyId { get { return base.PendencyId.Value; } set { base.PendencyId = value; } }

        public IndexDataFlowUpdateEntity()
        { }
    }
}
