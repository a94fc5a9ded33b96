/*
 * Collection of users typed as AUserEntity, so it can hold any subclass. It offers a name lookup
 * and an Add that always creates a UserEntity.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class UserCollection : Collection<AUserEntity>
    {
        public List<AUserEntity> All => Items.ToList();

        public AUserEntity this[string name]
        {
            // Matches on Name, not LogOn, and returns the first exact, case-sensitive match, or
            // null when there is none.
            get { return Items.Where(items => items.Name.Equals(name)).FirstOrDefault(); }
        }

        public UserEntity Add(int id, string name, string logOn, string domain, string mail, string company, string password, string passwordHash, AuthenticationTypes authenticationType, bool active, int? poolId)
        {
            var item = new UserEntity(id, name, logOn, domain, mail, company, password, passwordHash, authenticationType, active, poolId);
            Add(item);
            return item;
        }
    }
}
