/*
 * Plain concrete permission that adds nothing to APermissionEntity; its constructor passes every
 * argument to the base in the same order, with appPool last.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class PermissionEntity : APermissionEntity
    {
        public PermissionEntity() { }
        public PermissionEntity(int id, string name, string alias, string group, int position, string description, DateTime insertDate,
         bool global, bool company, bool owner, bool app, int groupId, int order, bool appPool) :
            base(id, name, alias, group, position, description, insertDate, global, company, owner, app, groupId, order, appPool) { }

    }
}
