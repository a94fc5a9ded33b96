/*
 * Sends one SMTP message at a time, using server settings read through the parameter helper and
 * attachment streams from the file-storage service. The MailMessage is created lazily and shared,
 * so AddAttachment calls made before SendMail add to the same message. A send-completion handler
 * disposes the message and clears the field, so the next use starts fresh. SendMail runs the send
 * on a Task and blocks until it ends, so errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;
using System.Threading.Tasks;
using System.IO;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    public class MailHelperV2 : IMailHelperV2
    {
        private readonly IParameterHelper _parameterHelper;
        private readonly IFileStorageBiz _fileStorageBiz;
        private MailMessage _mailMessage;

        #region Constructors

        public MailHelperV2(IParameterHelper parameterHelper, IFileStorageBiz fileStorageBiz)
        {
            _parameterHelper = parameterHelper;
            _fileStorageBiz = fileStorageBiz;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Attaches each stored file under its file name with the MIME type reported by storage;
        /// unlike the dictionary overload, it does not check that the file exists.
        /// </summary>
        public void AddAttachment(string[] attachments)
        {
            if (_mailMessage == null) _mailMessage = new MailMessage();
            foreach (var attatchment in attachments)
            {
                Attachment attachment = new Attachment(_fileStorageBiz.GetStream(attatchment), Path.GetFileName(attatchment), _fileStorageBiz.GetMimeType(attatchment));
                attachment.ContentDisposition.FileName = Path.GetFileName(attatchment);
                _mailMessage.Attachments.Add(attachment);
            }
        }

        /// <summary>
        /// Attaches a caller-supplied stream; when fileType is null the MIME type is looked up from
        /// fileName.
        /// </summary>
        public void AddAttachment(Stream attatchment, string fileName, string fileType = null)
        {
            if (_mailMessage == null) _mailMessage = new MailMessage();
            fileType = fileType ?? _fileStorageBiz.GetMimeType(fileName);
            Attachment attachment = new Attachment(attatchment, fileName, fileType);
            attachment.ContentDisposition.FileName = fileName;
            _mailMessage.Attachments.Add(attachment);
        }

        /// <summary>
        /// Keys are the names shown in the mail and values are storage paths; missing files are
        /// skipped and all attachments are typed application/octet-stream.
        /// </summary>
        public void AddAttachment(Dictionary<string, string> attachmentsFiles)
        {
            if (_mailMessage == null) _mailMessage = new MailMessage();
            foreach (var attachmentFile in attachmentsFiles)
            {
                if (_fileStorageBiz.FileExists(attachmentFile.Value))
                {
                    Attachment attachment = new Attachment(_fileStorageBiz.GetStream(attachmentFile.Value), attachmentFile.Key, "application/octet-stream");
                    _mailMessage.Attachments.Add(attachment);
                }
            }
        }

        public bool SendMail(string emailTo, string subject, string body, string emailCC = null, string emailBcc = null, bool isBodyHtml = true)
        {
            bool success = false;
            if (_mailMessage == null) _mailMessage = new MailMessage();
            try
            {
                // At least one recipient field must be non-empty. To, CC and Bcc each take
                // whatever MailAddressCollection.Add parses, including comma-separated lists.
                if (string.IsNullOrEmpty(emailTo) && string.IsNullOrEmpty(emailCC) && string.IsNullOrEmpty(emailBcc))
                {
                    throw new FenbetoCustomException("NotSpecified", "É necessário informar ao menos um endereço de e-mail nos parametros 'emailTo', 'emailCC' ou 'emailBcc'.");
                }
                Task sender = new Task(delegate
              {
                  var cred = new NetworkCredential(_parameterHelper.SmtpCredentialUser, _parameterHelper.SmtpCredentialPassword);

                  _mailMessage.From = new MailAddress(_parameterHelper.SmtpFromMail, _parameterHelper.SmtpFromAlias);
                  if (!string.IsNullOrEmpty(emailTo))
                      _mailMessage.To.Add(emailTo);
                  _mailMessage.Subject = subject;
                  _mailMessage.Body = body;
                  _mailMessage.IsBodyHtml = isBodyHtml;
                  if (!string.IsNullOrEmpty(emailCC))
                      _mailMessage.CC.Add(emailCC);
                  if (!string.IsNullOrEmpty(emailBcc))
                      _mailMessage.Bcc.Add(emailBcc);
                  SmtpClient smtpClient = new SmtpClient();
                  {
                      smtpClient.Credentials = cred;
                      smtpClient.Host = _parameterHelper.SmtpServerAddress;
                      smtpClient.EnableSsl = _parameterHelper.SmtpEnableSsl.ToBoolean(false);
                      // A non-numeric port setting throws FormatException, which surfaces below
                      // with the same invalid-format message as a malformed sender or recipient
                      // address.
                      smtpClient.Port = int.Parse(_parameterHelper.SmtpServerPort);

                      smtpClient.SendCompleted += (s, e) =>
                      {
                          smtpClient.Dispose();
                          _mailMessage.Dispose();
                          _mailMessage = null;
                      };

                      smtpClient.SendMailAsync(_mailMessage).GetAwaiter().GetResult();
                  }
              });
                sender.Start();
                // Blocks until the task ends and rethrows any exception raised inside it, so the
                // catch clauses below apply.
                sender.GetAwaiter().GetResult();
                success = true;
            }
            catch (FormatException)
            {
                throw new System.Exception("InvalidFormatMail|Formato inválido de e-mail.");
            }
            catch (FenbetoCustomException e)
            {
                // Rewraps the exception, using the original's full text as the message.
                throw new FenbetoCustomException("NotSpecified", e.ToString());
            }
            return success;
        }
        public bool ValidateEmailAddress(string emailAddress)
        {
            try
            {
                string check = emailAddress;
                Regex rg = new Regex(@"^[\w.!#$%&'*+/=?^`{|}~-]+@[a-zA-Z0-9_-]+(\.[a-zA-Z0-9_-]+)*\.[a-zA-Z]{2,}$");

                if (rg.IsMatch(check))
                    return true;
                else
                    return false;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion Public Methods
    }
}
