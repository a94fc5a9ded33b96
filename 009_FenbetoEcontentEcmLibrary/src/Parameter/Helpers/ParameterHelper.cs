using System.Configuration;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Parameter.Helpers
{
    /// <summary>
    /// Lê os parâmetros do arquivo de configuração (appSettings); as chaves de smtp são as mesmas do MailHelper.
    /// </summary>
    public class ParameterHelper : IParameterHelper
    {
        public string SmtpCredentialUser => ConfigurationManager.AppSettings["smtpCredentialUser"];
        public string SmtpCredentialPassword => ConfigurationManager.AppSettings["smtpCredentialPassword"];
        public string SmtpFromMail => ConfigurationManager.AppSettings["smtpFromMail"];
        public string SmtpFromAlias => ConfigurationManager.AppSettings["smtpFromAlias"];
        public string SmtpServerAddress => ConfigurationManager.AppSettings["smtpServerAddress"];
        public string SmtpServerPort => ConfigurationManager.AppSettings["smtpServerPort"];
        public string SmtpEnableSsl => ConfigurationManager.AppSettings["smtpEnableSsl"];
        public string ExternalCryptographyKey => ConfigurationManager.AppSettings["ExternalCryptographyKey"];
        public bool WriteBytesSaveThumb => ConfigurationManager.AppSettings["WriteBytesSaveThumb"].ToBoolean(false);
        public string StorageDefaultPath => ConfigurationManager.AppSettings["StorageDefaultPath"];
        public int? ProcessExpiresMinutes => ConfigurationManager.AppSettings["ProcessExpiresMinutes"].ToNullableInt();
        public string SessionTimeout => ConfigurationManager.AppSettings["SessionTimeout"];
        public string SessionRememberDay => ConfigurationManager.AppSettings["SessionRememberDay"];
    }
}
