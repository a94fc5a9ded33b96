/*
 * Base for index input requests. Identifiers and routing values sit in protected nullable
 * properties, so each derived request re-exposes only the ones it needs and picks their
 * nullability. The field data and source file collections sit behind private properties, reached
 * through get properties and set methods.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public abstract class AIndexInputEntity
    {
        public int ApplicationId { get; set; }
        public string ApplicationCode { get; set; }
        protected long? Id { get; set; }
        protected int? TypeId { get; set; }
        protected int? DocumentTypeId { get; set; }
        protected int? QueueId { get; set; }
        protected int? PendencyId { get; set; }
        protected int? SituationId { get; set; }
        protected string Machine { get; set; }
        protected string BarCode { get; set; }
        protected string Identify { get; set; }
        protected int? FileCount { get; set; }
        protected bool UsingDoc { get; set; }

        public IndexSourceFileCollection GetSourceFileCollection { get { return SourceFileCollection; } }
        public void SetSourceFileCollection(IndexSourceFileCollection sourceFileCollection)
        {
            SourceFileCollection = sourceFileCollection;
        }
        
        public IndexFieldDataCollection GetFieldDataCollection { get { return FieldDataCollection; } }
        public void SetFieldDataCollection(IndexFieldDataCollection fieldData)
        {
            FieldDataCollection = fieldData;
        }

        /// <summary>
        /// Both collections stay null until the matching Set method is called. The Get properties
        /// return the same reference that was set.
        /// </summary>
        private IndexFieldDataCollection FieldDataCollection { get; set; }
        private IndexSourceFileCollection SourceFileCollection { get; set; }

        protected AIndexInputEntity()
        { }
    }
}
