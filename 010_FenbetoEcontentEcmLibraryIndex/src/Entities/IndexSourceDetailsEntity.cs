/*
 * Index source with details text and insert and update dates, which only the constructor can set.
 * The constructor also fills the inherited EventId and EventName.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexSourceDetailsEntity : AIndexSourceEntity
    {
        public string Details { get; private set; }
        public DateTime InsertDate { get; private set; }
        public DateTime UpdateDate { get; private set; }

        public IndexSourceDetailsEntity()
        { }

        public IndexSourceDetailsEntity(int id, string name, string alias, string details,
            DateTime insertDate, DateTime updateDate, int eventId, string eventName)
            : base(id, name, alias)
        {
            Details = details;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            // The base constructor leaves these two at their defaults, so they are assigned here.
            this.EventId = eventId;
            this.EventName = eventName;
        }
    }
}
