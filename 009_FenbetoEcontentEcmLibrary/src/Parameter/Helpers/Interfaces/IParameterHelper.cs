namespace Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces
{
    /// <summary>
    /// Parâmetros do sistema usados pelos módulos (e-mail, criptografia externa, storage, sessão).
    /// </summary>
    public interface IParameterHelper
    {
        string SmtpCredentialUser { get; }
        string SmtpCredentialPassword { get; }
        string SmtpFromMail { get; }
        string SmtpFromAlias { get; }
        string SmtpServerAddress { get; }
        string SmtpServerPort { get; }
        string SmtpEnableSsl { get; }
        string ExternalCryptographyKey { get; }
        bool WriteBytesSaveThumb { get; }
        string StorageDefaultPath { get; }
        int? ProcessExpiresMinutes { get; }
        string SessionTimeout { get; }
        string SessionRememberDay { get; }
    }
}
