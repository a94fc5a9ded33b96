/*
 * Index type with details text and insert and update dates. These have private setters, so outside
 * code sets them only through the constructor.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexTypeDetailsEntity : AIndexTypeEntity
    {
        public string Details { get; private set; }
        public DateTime InsertDate { get; private set; }
        public DateTime UpdateDate { get; private set; }

        public IndexTypeDetailsEntity()
        { }

        public IndexTypeDetailsEntity(int id, string name, string alias, string details,
            DateTime insertDate, DateTime updateDate)
            : base(id, name, alias)
        {
            Details = details;
            InsertDate = insertDate;
            UpdateDate = updateDate;
        }
    }
}
