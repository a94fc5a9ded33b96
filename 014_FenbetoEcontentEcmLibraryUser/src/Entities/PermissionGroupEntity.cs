/*
 * Permission row that also carries the alias and order of its group. The constructor fills the
 * shared fields through APermissionEntity, then sets GroupAlias and GroupOrder.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class PermissionGroupEntity : APermissionEntity
    {
        public string GroupAlias { get; set; }
        public int GroupOrder { get; set; }

        public PermissionGroupEntity()
        {
        }

        /// <summary>
        /// groupAlias and groupOrder come just before appPool here, so the argument order differs
        /// from the base constructor's.
        /// </summary>
        public PermissionGroupEntity(int id, string name, string alias, string group, int position, string description, DateTime insertDate, 
            bool global, bool company, bool owner, bool app, int groupId, int order, string groupAlias, int groupOrder, bool appPool) : 
            base(id, name, alias, group, position, description, insertDate, global, company, owner, app, groupId, order, appPool)
        {
            GroupAlias = groupAlias;
            GroupOrder = groupOrder;
        }
    }
}
