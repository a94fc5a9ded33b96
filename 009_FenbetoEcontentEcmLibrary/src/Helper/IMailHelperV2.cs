/*
 * Declares a mail sender that takes attachments from file paths, named files or a stream, and
 * sends a message with optional CC, BCC and HTML body.
 */
using System.IO;
using System.Net.Mail;
using System.Collections.Generic;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    ///     Helper contract to send mails
    /// </summary>
	public interface IMailHelperV2
	{
		void AddAttachment(string[] attachments);
		void AddAttachment(Dictionary<string, string> attachmentsFiles);
		void AddAttachment(Stream attatchment, string fileName, string fileType = null);
		bool SendMail(string emailTo, string subject, string body, string emailCC = null, string emailBcc = null, bool isBodyHtml = true);
	}
}
