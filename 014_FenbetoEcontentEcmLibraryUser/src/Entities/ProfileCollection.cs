/*
 * Collection of profiles. Add turns column values into a ProfileEntity, appends it without
 * checking for a repeated id and returns it; All returns a copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class ProfileCollection : Collection<ProfileEntity>
    {
        public List<ProfileEntity> All => Items.ToList();

        public ProfileEntity Add (int id, string name, string description, int companyId, string companyAlias, DateTime insertDate, 
            DateTime updateDate, string userLogin, bool disabled)
        {
            var item = new ProfileEntity(id, name, description, companyId, companyAlias, insertDate, updateDate, userLogin, disabled);
            Add(item);
            return item;
        }
    }
}
