/*
 * Ordered collection of index types. Its Add overloads build a plain or detailed type entity,
 * append it and return it typed, so callers can keep using the same instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexTypeCollection : Collection<AIndexTypeEntity>
    {
        /// <summary>
        /// Returns a fresh copy of the items, so edits to it leave the collection unchanged.
        /// </summary>
        public System.Collections.Generic.IList<AIndexTypeEntity> All { get { return Items.ToList(); } }

        public IndexTypeEntity Add(int id, string name, string alias)
        {
            var i = new IndexTypeEntity(id, name, alias);
            base.Add(i);
            return i;
        }

        public IndexTypeDetailsEntity Add(int id, string name, string alias, string details,
            DateTime insertDate, DateTime updateDate)
        {
            var i = new IndexTypeDetailsEntity(id, name, alias, details, insertDate, updateDate);
            base.Add(i);
            return i;
        }
    }
}
