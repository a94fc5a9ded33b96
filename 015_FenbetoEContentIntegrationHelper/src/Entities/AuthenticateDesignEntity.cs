/*
 * Pairs a server with a list of logged users; the constructor always starts that list with exactly
 * the one user passed in.
 */
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Collections.Generic;

namespace Fenbeto.EContent.Integration.Helper.Entities
{
    public class AuthenticateDesignEntity
    {
        public string Server
        {
            get;
            set;
        }

        public List<UserLoggedEntity> AuthenticateUser
        {
            get;
            set;
        }

        public AuthenticateDesignEntity(string server, UserLoggedEntity user)
        {
            AuthenticateUser = new List<UserLoggedEntity>();
            this.Server = server;
            AuthenticateUser.Add(user);
        }
    }
}
