/*
 * Collection of user-to-profile assignments. Add builds a UserProfileEntity from names and ids,
 * appends it with no duplicate check and returns it; All returns a copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class UserProfileCollection : Collection<UserProfileEntity> 
    {
        public List<UserProfileEntity> All => Items.ToList();

        public UserProfileEntity Add(int userId, string userName, int profileId, string profileName, int companyId, string companyName, DateTime insertDate)
        {
            var item = new UserProfileEntity(userId, userName, profileId, profileName, companyId, companyName, insertDate);
            Add(item);
            return item;
        }
    }
}
