/*
 * Ordered collection of index sources. Its Add overloads build a plain or detailed source entity,
 * append it and return it typed, so callers can set further properties on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexSourceCollection : Collection<AIndexSourceEntity>
    {
        /// <summary>
        /// Returns a new list copied from the items, so changes to that list do not reach the
        /// collection.
        /// </summary>
        public System.Collections.Generic.IList<AIndexSourceEntity> All { get { return Items.ToList(); } }

        public IndexSourceEntity Add(int id, string name, string alias)
        {
            var i = new IndexSourceEntity(id, name, alias);
            base.Add(i);
            return i;
        }

        public IndexSourceDetailsEntity Add(int id, string name, string alias, string details,
            DateTime insertDate, DateTime updateDate, int eventId, string eventName)
        {
            var i = new IndexSourceDetailsEntity(id, name, alias, details, insertDate, updateDate, eventId, eventName);
            base.Add(i);
            return i;
        }
    }
}
