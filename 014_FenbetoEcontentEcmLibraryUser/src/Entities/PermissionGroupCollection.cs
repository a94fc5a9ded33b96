/*
 * Collection of permissions that also carry their group's alias and order. It offers a lookup by
 * name and an Add that builds, appends and returns an entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class PermissionGroupCollection : Collection<PermissionGroupEntity>
    {
        public List<PermissionGroupEntity> All => Items.ToList();

        /// <summary>
        /// Returns the first item in insertion order whose Name equals name exactly (ordinal,
        /// case-sensitive), or null when none matches.
        /// </summary>
        public PermissionGroupEntity this[string name]
        {
            get { return Items.Where(items => items.Name.Equals(name)).FirstOrDefault(); }
        }

        public PermissionGroupEntity Add(int id, string name, string alias, string group, int position, string description, DateTime insertDate, 
            bool global, bool company, bool owner, bool app, int groupId, int order, string groupAlias, int groupOrder, bool appPool)
        {
            var item = new PermissionGroupEntity(id, name, alias, group, position, description, insertDate, global, company, owner, app, groupId, order, groupAlias, groupOrder, appPool);
            Add(item);
            return item;
        }
    }
}
