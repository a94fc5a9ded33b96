/*
 * Input request for indexing that re-exposes the base values publicly. Id and TypeId stay
 * nullable, while the other numeric ids and FileCount read as 0 when unset.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexSystemInputEntity : AIndexInputEntity
    {
        public new long? Id { get { return base.Id; } set { base.Id = value; } }
        public new int? TypeId { get { return base.TypeId; } set { base.TypeId = value; } }
        /// <summary>
        /// Because an unset value reads as 0, callers cannot tell it apart from an explicit 0. The
        /// setter still stores a non-null value in the base.
        /// </summary>
        public int DocumentTypeId { get { return base.DocumentTypeId ?? 0; } set { base.DocumentTypeId = value; } }
        public int QueueId { get { return base.QueueId ?? 0; } set { base.QueueId = value; } }
        public int SituationId { get { return base.SituationId ?? 0; } set { base.SituationId = value; } }
        public int PendencyId { get { return base.PendencyId ?? 0; } set { base.PendencyId = value; } }
        public string Machine { get { return base.Machine; } set { base.Machine = value; } }
        public string BarCode { get { return base.BarCode; } set { base.BarCode = value; } }
        public string Identify { get { return base.Identify; } set { base.Identify = value; } }
        public bool UsingDoc { get { return base.UsingDoc; } set { base.UsingDoc = value; } }
        public int FileCount { get { return base.FileCount ?? 0; } set { base.FileCount = value; } }
        /// <summary>
        /// RemoveSource is the only property kept on this class itself rather than in the base.
        /// </summary>
        public bool? RemoveSource { get; set; }

        public IndexSystemInputEntity()
        { }
    }
}
