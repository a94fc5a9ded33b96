/*
 * Base for index sources. Id, Name, SystemDefault, EventId and EventName carry AllowFilter
 * attributes that pair each property with a filter name and DbType, while Alias has none.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public abstract class AIndexSourceEntity
    {
        [AllowFilter("indexSourceId", DbType.Int32)]
        public int Id { get; set; }

        [AllowFilter("indexSourceName", DbType.String)]
        public string Name { get; set; }

        public string Alias { get; set; }

        [AllowFilter("indexSourceDefault", DbType.Boolean)]
        public bool SystemDefault { get; set; }

        /// <summary>
        /// The constructor does not set EventId or EventName; IndexSourceDetailsEntity sets them in
        /// its own constructor.
        /// </summary>
        [AllowFilter("eventId", DbType.Int32)]
        public int EventId { get; set; }

        [AllowFilter("eventName", DbType.String)]
        public string EventName { get; set; }

        protected AIndexSourceEntity()
        { }

        protected AIndexSourceEntity(int id, string name, string alias)
        {
            Id = id;
            Name = name;
            Alias = alias;
        }
    }
}
