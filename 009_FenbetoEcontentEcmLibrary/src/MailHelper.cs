using System;
using System.Collections.Generic;
using System.Web;
using System.Net.Mail;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Configuration;
using Fenbeto.CustomException;
using System.Threading.Tasks;

namespace Fenbeto.Econtent.Ecm.Library
{
    /// <summary>
    /// Classe utilitária para auxilio no envio de e-mails.
    /// </summary>
    public static class MailHelper
    {
        #region Send Mail - v1

        /// <summary>
        /// Enviar e-mail.
        /// </summary>
        /// <param name="emailFrom">E-mail remetente.</param>
        /// <param name="displayName">Nome exibido para o remetente.</param>
        /// <param name="emailTo">E-mail destinatário.</param>
        /// <param name="subject">Assunto.</param>
        /// <param name="body">Corpo do e-mail.</param>
        /// <param name="isBodyHtml">Indica se o corpo do e-mail é um Html.</param>
        /// <param name="host">Host do servidor SMTP.</param>
        /// <param name="port">Porta do servidor SMTP.</param>
        /// <param name="credencial">Credênciais para envio do e-mail.</param>
        /// <returns>Retorna se o e-mail foi enviado ou não.</returns>
        [Obsolete("Utilizar ImailHelperV2 com DI")]
        public static bool SendMail(string emailFrom, string displayName, string emailTo, string subject, string body, bool isBodyHtml, string host, int port, ICredentialsByHost credencial, bool enableSsl)
        {
            MailMessage mailMessage = new MailMessage();

            // CC and BCC are passed as null, so emailTo must be non-empty or the send throws.
            return SendCompleteMail(emailFrom, displayName, emailTo, null, null, subject, body, mailMessage, isBodyHtml, host, port, credencial, enableSsl);
        }

        /// <summary>
        /// Enviar e-mail.
        /// </summary>
        /// <param name="emailFrom">E-mail remetente.</param>
        /// <param name="displayName">Nome exibido para o remetente.</param>
        /// <param name="emailTo">E-mail destinatário.</param>
        /// <param name="emailCC">E-mail destinatário do tipo CC. Caso não queira enviar passar null.</param>
        /// <param name="emailBcc">E-mail destinatário do tipo BCC. Caso não queira enviar passar null.</param>
        /// <param name="subject">Assunto.</param>
        /// <param name="body">Corpo do e-mail.</param>
        /// <param name="attachments">Anexos de arquivo do tipo application/octet-stream.</param>
        /// <param name="isBodyHtml">Indica se o corpo do e-mail é um Html.</param>
        /// <param name="host">Host do servidor SMTP.</param>
        /// <param name="port">Porta do servidor SMTP.</param>
        /// <param name="credencial">Credênciais para envio do e-mail.</param>
        /// <returns>Retorna se o e-mail foi enviado ou não.</returns>
        [Obsolete("Usar MailHelperV2 com DI")]
        public static bool SendMail(string emailFrom, string displayName, string emailTo, string emailCC, string emailBcc, string subject, string body, string[] attachments, bool isBodyHtml, string host, int port, ICredentialsByHost credencial, bool enableSsl)
        {
            MailMessage mailMessage = new MailMessage();

            if (attachments != null)
            {
                foreach (string file in attachments)
                {
                    // Each path is attached under its file name as application/octet-stream. A
                    // missing file throws here, before anything is sent.
                    Attachment attachment = new Attachment(file, "application/octet-stream");
                    mailMessage.Attachments.Add(attachment);
                }
            }

            return SendCompleteMail(emailFrom, displayName, emailTo, emailCC, emailBcc, subject, body, mailMessage, isBodyHtml, host, port, credencial, enableSsl);
        }

        /// <summary>
        /// Enviar e-mail.
        /// </summary>
        /// <param name="emailFrom">E-mail remetente.</param>
        /// <param name="displayName">Nome exibido para o remetente.</param>
        /// <param name="emailTo">E-mail destinatário.</param>
        /// <param name="emailCC">E-mail destinatário do tipo CC. Caso não queira enviar passar null.</param>
        /// <param name="emailBcc">E-mail destinatário do tipo BCC. Caso não queira enviar passar null.</param>
        /// <param name="subject">Assunto.</param>
        /// <param name="body">Corpo do e-mail.</param>
        /// <param name="attachment">Anexos de arquivo em stream.</param>
        /// <param name="attachmentsFiles">Anexos de arquivo em array de string com o caminho físico do arquivo.</param>
        /// <param name="isBodyHtml">Indica se o corpo do e-mail é um Html.</param>
        /// <param name="host">Host do servidor SMTP.</param>
        /// <param name="port">Porta do servidor SMTP.</param>
        /// <param name="credencial">Credênciais para envio do e-mail.</param>
        /// <returns>Retorna se o e-mail foi enviado ou não.</returns>
        public static bool SendMail(string emailFrom, string displayName, string emailTo, string emailCC, string emailBcc, string subject, string body, Stream attachment, string[] attachmentsFiles, string fileName, string fileType, bool isBodyHtml, string host, int port, ICredentialsByHost credencial, bool enableSsl)
        {
            MailMessage mailMessage = new MailMessage();

            if (attachment != null)
            {
                // The stream is attached with the given name and MIME type. It belongs to the
                // message from here on and is disposed along with it after the send.
                Attachment mailAttachment = new Attachment(attachment, fileName, fileType);
                mailMessage.Attachments.Add(mailAttachment);
            }

            if (attachmentsFiles != null)
            {
                foreach (string file in attachmentsFiles)
                {
                    Attachment attachment1 = new Attachment(file, "application/octet-stream");
                    mailMessage.Attachments.Add(attachment1);
                }
            }

            return SendCompleteMail(emailFrom, displayName, emailTo, emailCC, emailBcc, subject, body, mailMessage, isBodyHtml, host, port, credencial, enableSsl);
        }

        /// <summary>
        /// Enviar e-mail.
        /// </summary>
        /// <param name="emailFrom">E-mail remetente.</param>
        /// <param name="displayName">Nome exibido para o remetente.</param>
        /// <param name="emailTo">E-mail destinatário.</param>
        /// <param name="emailCC">E-mail destinatário do tipo CC. Caso não queira enviar passar null.</param>
        /// <param name="emailBcc">E-mail destinatário do tipo BCC. Caso não queira enviar passar null.</param>
        /// <param name="subject">Assunto.</param>
        /// <param name="body">Corpo do e-mail.</param>
        /// <param name="attachment">Anexos de arquivo em stream.</param>
        /// <param name="attachmentsFiles">Anexos de arquivo em array de string com o caminho físico do arquivo.</param>
        /// <param name="isBodyHtml">Indica se o corpo do e-mail é um Html.</param>
        /// <param name="host">Host do servidor SMTP.</param>
        /// <param name="port">Porta do servidor SMTP.</param>
        /// <param name="credencial">Credênciais para envio do e-mail.</param>
        /// <returns>Retorna se o e-mail foi enviado ou não.</returns>
        public static bool SendMail(string emailFrom, string displayName, string emailTo, string emailCC, string emailBcc, string subject, string body, Stream attachment, Dictionary<string, string> attachmentsFiles, string fileName, string fileType, bool isBodyHtml, string host, int port, ICredentialsByHost credencial, bool enableSsl)
        {
            MailMessage mailMessage = new MailMessage();

            if (attachment != null)
            {
                Attachment mailAttachment = new Attachment(attachment, fileName, fileType);
                mailMessage.Attachments.Add(mailAttachment);
            }

            if (attachmentsFiles != null)
            {
                foreach (var file in attachmentsFiles)
                {
                    // Key is the attachment name the recipient sees and Value is the path on disk.
                    // Paths that do not exist are skipped without an error.
                    if (File.Exists(file.Value))
                    {
                        // FileShare.Read lets other readers open the file while it is attached.
                        // The stream is closed when the message is disposed in SendCompleted.
                        var stream = new FileStream(file.Value, FileMode.Open, FileAccess.Read, FileShare.Read);
                        Attachment attachment1 = new Attachment(stream, file.Key, "application/octet-stream");
                        mailMessage.Attachments.Add(attachment1);
                    }
                }
            }

            return SendCompleteMail(emailFrom, displayName, emailTo, emailCC, emailBcc, subject, body, mailMessage, isBodyHtml, host, port, credencial, enableSsl);
        }

        /// <summary>
        /// Enviar e-mail.
        /// </summary>
        /// <param name="emailTo">E-mail destinatário.</param>
        /// <param name="subject">Assunto.</param>
        /// <param name="body">Corpo do e-mail.</param>
        /// <returns>Retorna se o e-mail foi enviado ou não.</returns>
        public static bool SendMail(string emailTo, string subject, string body, bool enableSsl)
        {
            MailMessage mailMessage = new MailMessage();

            // Every SMTP setting comes from appSettings, and the body is always sent as HTML. A
            // missing smtpServerPort key converts to port 0.
            return SendCompleteMail(ConfigurationManager.AppSettings["smtpFromMail"], ConfigurationManager.AppSettings["smtpFromAlias"], emailTo, null, null, subject, body, mailMessage, true, ConfigurationManager.AppSettings["smtpServerAddress"], Convert.ToInt32(ConfigurationManager.AppSettings["smtpServerPort"]), new NetworkCredential(ConfigurationManager.AppSettings["smtpCredentialUser"], ConfigurationManager.AppSettings["smtpCredentialPassword"]), enableSsl);
        }

        private static bool SendCompleteMail(string emailFrom, string displayName, string emailTo, string emailCC, string emailBcc, string subject, string body, MailMessage mailMessage, bool isBodyHtml, string host, int port, ICredentialsByHost credencial)
        {
            bool result = false;

            try
            {
                var task = new Task(() =>
                    {
                        /* Definicoes do remetente */
                        mailMessage.From = new MailAddress(emailFrom, displayName);
                        mailMessage.To.Add(emailTo);

                        /* Conteudo. */
                        mailMessage.Subject = subject;
                        mailMessage.Body = body;
                        mailMessage.IsBodyHtml = isBodyHtml;

                        /* Caso tenha cc e bcc passados. */
                        if (!String.IsNullOrEmpty(emailCC))
                        {
                            mailMessage.CC.Add(emailCC);
                        }

                        if (!String.IsNullOrEmpty(emailBcc))
                        {
                            mailMessage.Bcc.Add(emailBcc);
                        }

                        /* Objeto responsável por enviar a mensagem. */
                        SmtpClient smtpClient = new SmtpClient();

                        /* Montando objeto */
                        smtpClient.Credentials = credencial;
                        smtpClient.Host = host;
                        smtpClient.Port = port;

                        /* Ação depois do envio do e-mail. */
                        smtpClient.SendCompleted += (s, e) =>
                        {
                            smtpClient.Dispose();
                            mailMessage.Dispose();
                        };

                        /* Realiza o envio. */
                        smtpClient.SendAsync(mailMessage, null);
                    });

                task.Start();

                result = true;
            }
            catch (FormatException)
            {
                throw new Exception("InvalidFormatMail|Formato inválido de e-mail.");
            }
            catch (FenbetoCustomException customException)
            {
                throw new FenbetoCustomException("NotSpecified", customException.ToString());
            }

            return result;
        }

        /// <summary>
        /// Enviar e-mail.
        /// </summary>
        /// <param name="emailFrom">E-mail remetente.</param>
        /// <param name="displayName">Nome exibido para o remetente.</param>
        /// <param name="emailTo">E-mail destinatário.</param>
        /// <param name="emailCC">E-mail destinatário do tipo CC. Caso não queira enviar passar null.</param>
        /// <param name="emailBcc">E-mail destinatário do tipo BCC. Caso não queira enviar passar null.</param>
        /// <param name="subject">Assunto.</param>
        /// <param name="body">Corpo do e-mail.</param>
        /// <param name="isBodyHtml">Indica se o corpo do e-mail é um Html.</param>
        /// <param name="host">Host do servidor SMTP.</param>
        /// <param name="port">Porta do servidor SMTP.</param>
        /// <param name="credencial">Credênciais para envio do e-mail.</param>
        /// <returns>Retorna se o e-mail foi enviado ou não.</returns>
        private static bool SendCompleteMail(string emailFrom, string displayName, string emailTo, string emailCC, string emailBcc, string subject, string body, MailMessage mailMessage, bool isBodyHtml, string host, int port, ICredentialsByHost credencial, bool enableSsl)
        {
            bool result = false;

            try
            {
                // At least one of To, CC or BCC is required. This check runs before the task is
                // built, and the catch below wraps it in a new FenbetoCustomException carrying the
                // full exception text.
                if (String.IsNullOrEmpty(emailTo) && String.IsNullOrEmpty(emailCC) && String.IsNullOrEmpty(emailBcc))
                {
                    throw new FenbetoCustomException("NotSpecified", "É necessário informar ao menos um endereço de e-mail nos parametros 'emailTo', 'emailCC' ou 'emailBcc'.");
                }

                // The message is built and sent inside a task, but the caller blocks on GetResult,
                // so this method returns only after the SMTP send has finished.
                var task = new Task(() =>
                    {
                        /* Definicoes do remetente */
                        mailMessage.From = new MailAddress(emailFrom, displayName);
                        if (!String.IsNullOrEmpty(emailTo))
                        {
                            mailMessage.To.Add(emailTo);
                        }

                        /* Conteudo. */
                        mailMessage.Subject = subject;
                        mailMessage.Body = body;
                        mailMessage.IsBodyHtml = isBodyHtml;

                        /* Caso tenha cc e bcc passados. */
                        if (!String.IsNullOrEmpty(emailCC))
                        {
                            // The CC and BCC strings may each hold several comma-separated
                            // addresses.
                            mailMessage.CC.Add(emailCC);
                        }

                        if (!String.IsNullOrEmpty(emailBcc))
                        {
                            mailMessage.Bcc.Add(emailBcc);
                        }

                        /* Objeto responsável por enviar a mensagem. */
                        SmtpClient smtpClient = new SmtpClient();

                        /* Montando objeto */
                        smtpClient.Credentials = credencial;
                        smtpClient.Host = host;
                        smtpClient.EnableSsl = enableSsl;
                        smtpClient.Port = port;

                        // SendAsync reports its outcome only through the SendCompleted event. The
                        // TaskCompletionSource turns that event into something the task can wait
                        // on.
                        var completion = new TaskCompletionSource<Exception>();

                        /* Ação depois do envio do e-mail. */
                        smtpClient.SendCompleted += (s, e) =>
                        {
                            // Client and message, together with attachment streams, are disposed
                            // only after the send finishes. Disposing them earlier would close
                            // streams while they are still being sent.
                            smtpClient.Dispose();
                            mailMessage.Dispose();
                            // e.Error is null on success. It is passed on whether or not the send
                            // failed.
                            completion.SetResult(e.Error);
                        };

                        /* Realiza o envio. */
                        smtpClient.SendAsync(mailMessage, null);

                        // The task thread blocks here until the event fires. A send error is
                        // rethrown so that it reaches the caller.
                        Exception sendError = completion.Task.Result;
                        if (sendError != null)
                        {
                            throw sendError;
                        }

                    });

                task.Start();
                // GetResult rethrows the task's exception directly rather than inside an
                // AggregateException, so the FormatException catch below can see it.
                task.GetAwaiter().GetResult();

                // This is reached only after a successful send. Every failure throws, so this
                // overload never returns false.
                result = true;
            }
            catch (FormatException)
            {
                // A FormatException becomes a plain Exception whose text is "code|message".
                // SmtpException and other exceptions propagate unchanged.
                throw new Exception("InvalidFormatMail|Formato inválido de e-mail.");
            }
            catch (FenbetoCustomException customException)
            {
                throw new FenbetoCustomException("NotSpecified", customException.ToString());
            }

            return result;
        }
        #endregion

        #region ValidateEmailAddress
        /// <summary>
        /// Verifica se o email é válido.
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public static bool ValidateEmailAddress(string emailAddress)
        {
            try
            {
                string email = emailAddress;
                Regex rex = new Regex(@"^[\w.!#$%&'*+/=?^`{|}~-]+@[a-zA-Z0-9_-]+(\.[a-zA-Z0-9_-]+)*\.[a-zA-Z]{2,}$");

                // A null address makes IsMatch throw ArgumentNullException, which the catch below
                // rethrows unchanged.
                if (rex.IsMatch(email))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
