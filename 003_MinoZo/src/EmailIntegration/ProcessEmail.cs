using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Areas.Incidents.Models;
using log4net;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;

namespace Helpdesk.WebUI.EmailIntegration
{
    /// <summary>
    /// Sends the helpdesk's HTML mail through the SMTP settings in Web.config (system.net/mailSettings),
    /// and turns the unread mail of the helpdesk's IMAP mailbox (appSettings imap*) into tickets.
    /// </summary>
    public class ProcessEmail
    {
        private static readonly char[] separators = { ';', ',' };
        private static readonly ILog log = LogManager.GetLogger("MinoZoApplication");

        /// <summary>
        /// Marks the unread messages read, then hands each with its attached files to IssueService.CreateIssue:
        /// a new ticket, or a comment on ticket N when the subject holds [Ticket:N]. Errors are logged.
        /// </summary>
        public void ReadEmail()
        {
            try
            {
                var settings = ConfigurationManager.AppSettings;
                using (var client = new ImapClient())
                {
                    client.Connect(settings["imapHost"], int.Parse(settings["imapPort"]));
                    client.Authenticate(settings["imapUser"], settings["imapPassword"]);
                    client.Inbox.Open(FolderAccess.ReadWrite);
                    IList<UniqueId> unread = client.Inbox.Search(SearchQuery.NotSeen);
                    client.Inbox.AddFlags(unread, MessageFlags.Seen, true);
                    foreach (UniqueId uid in unread)
                    {
                        try
                        {
                            MimeMessage message = client.Inbox.GetMessage(uid);
                            var attachments = new List<Mail.ImapMain.Attachment>();
                            foreach (MimePart part in message.Attachments.OfType<MimePart>())
                            {
                                var data = new MemoryStream();
                                part.Content.DecodeTo(data);
                                attachments.Add(new Mail.ImapMain.Attachment(part.FileName, part.ContentType.MimeType, data.ToArray()));
                            }
                            log.Debug("In ProcessEmail.ReadEmail. Mail from " + message.From + ": " + message.Subject);
                            using (var db = new MinoZoDB())
                            {
                                new IssueService().CreateIssue(db, message.From.Mailboxes.First().Address, message.Date.LocalDateTime,
                                    message.Subject ?? "", message.HtmlBody ?? message.TextBody ?? "", attachments, this);
                            }
                        }
                        catch (Exception e)
                        {
                            log.Error("In ProcessEmail.ReadEmail. Mail " + uid + " was not turned into a ticket", e);
                        }
                    }
                    client.Disconnect(true);
                }
            }
            catch (Exception e)
            {
                log.Error("In ProcessEmail.ReadEmail. The mailbox could not be read", e);
            }
        }

        /// <summary>
        /// to and cc may each hold several addresses split by ";" or ","; nothing is sent when to holds none.
        /// </summary>
        private static void AddAddresses(MailAddressCollection list, string addresses)
        {
            foreach (string address in (addresses ?? "").Split(separators, System.StringSplitOptions.RemoveEmptyEntries))
            {
                if (address.Trim().Length > 0) list.Add(address.Trim());
            }
        }

        public void SendEmail(string to, string subject, string body, string cc = null)
        {
            using (var message = new MailMessage())
            {
                AddAddresses(message.To, to);
                AddAddresses(message.CC, cc);
                if (message.To.Count == 0 && message.CC.Count == 0) return;
                var smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                message.From = new MailAddress(smtp.From);
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = true;
                using (var client = new SmtpClient())
                {
                    // Mono's SmtpClient reads the host from the settings but not the delivery method,
                    // and takes only an absolute pickup directory (a relative one is under the web root)
                    client.DeliveryMethod = smtp.DeliveryMethod;
                    client.PickupDirectoryLocation = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                        smtp.SpecifiedPickupDirectory.PickupDirectoryLocation ?? "");
                    client.Send(message);
                }
            }
        }
    }
}
