/*
 * Collection of password reset records. Add builds a UserPasswordResetEntity, appends it and
 * returns it; All returns a separate list copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class UserPasswordResetCollection : Collection<UserPasswordResetEntity>
    {
        public List<UserPasswordResetEntity> All => Items.ToList();

        public UserPasswordResetEntity Add(int id, string token, Guid key, int userId, DateTime insertDate)
        {
            var item = new UserPasswordResetEntity(id, token, key, userId, insertDate);
            Add(item);
            return item;
        }
    }
}
