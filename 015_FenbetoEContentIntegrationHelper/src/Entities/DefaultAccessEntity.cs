/*
 * Groups the server, login and application to use by default; all three are plain strings set
 * together by the constructor and can be replaced later.
 */
namespace Fenbeto.EContent.Integration.Helper.Entities
{
    public class DefaultAccessEntity
    {
        public string Server
        {
            get;
            set;
        }

        public string Login
        {
            get;
            set;
        }

        public string Application
        {
            get;
            set;
        }

        public DefaultAccessEntity(string server, string login, string application)
        {
            this.Server = server;
            this.Login = login;
            this.Application = application;
        }
    }
}
