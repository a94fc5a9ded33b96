/*
 * Lists log types as id and description pairs under an abstract base; Add builds an
 * IndexLogTypeEntity from both values and returns it after appending.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexLogTypeCollection : System.Collections.ObjectModel.Collection<AIndexLogTypeEntity>
    {
        public IList<AIndexLogTypeEntity> All
        {
            get { return Items.ToList(); }
        }

        public IndexLogTypeEntity Add(int id, string desc)
        {
            var entity = new IndexLogTypeEntity(id, desc);
            Add(entity);

            return entity;
        }
    }

    public abstract class AIndexLogTypeEntity
    {
        public long Id { get; set; }
        public string Desc { get; set; }


        protected AIndexLogTypeEntity()
        { }


        /// <summary>
        /// The int id is widened into the long Id.
        /// </summary>
        protected AIndexLogTypeEntity(int id, string desc)
        {
            Id = id;
            Desc = desc;
        }
    }

    
}
