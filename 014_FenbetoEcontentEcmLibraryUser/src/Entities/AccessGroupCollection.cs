/*
 * Collection of access groups. Its Add overload builds an AccessGroupEntity from column values,
 * appends it and returns it so callers can keep using the same instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class AccessGroupCollection : Collection<AAccessGroupEntity>
    {
        /// <summary>
        /// All copies the current items into a new List, so changes to that list leave the
        /// collection untouched.
        /// </summary>
        public List<AAccessGroupEntity> All => Items.ToList();
        public AAccessGroupEntity Add(int id, string name, string description, string userLogin, bool disabled, int? compId, string compAlias, DateTime insertDate, DateTime updateDate, bool isIntegration, bool isWeb)
        {
            var item = new AccessGroupEntity(id, name, description, userLogin, disabled, compId, compAlias, insertDate, updateDate, isIntegration, isWeb);
            Add(item);
            return item;
        }
    }
}
