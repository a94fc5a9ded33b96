/*
 * Describes a server configuration by server, user, application alias and application code.
 */
namespace Fenbeto.EContent.Integration.Helper.Entities
{
    public class ConfigurationServerEntity
    {
        public string Server { get; set; }

        public string User { get; set; }

        public string ApplicationAlias { get; set; }

        public string ApplicationCode { get; set; }

        /// <summary>
        /// The constructor does not set this, so every new instance starts with false until a
        /// caller assigns it.
        /// </summary>
        public bool State { get; set; }

        public ConfigurationServerEntity(string server, string user, string applicationAlias, string applicationCode)
        {
            this.Server = server;
            this.User = user;
            this.ApplicationAlias = applicationAlias;
            this.ApplicationCode = applicationCode;
        }
    }
}
