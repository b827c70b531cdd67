using System;
using System.IO;
using System.Linq;
using System.Threading;
using Helpdesk.WebUI.Http.Tests;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using Xunit;

namespace Helpdesk.Mail.Tests
{
    /// <summary>
    /// Tickets from e-mail: a mail put into the helpdesk mailbox (tools/mailbox.sh, user helpdesk) is read by the
    /// running app (Web.config imap* settings, every imapInterval seconds); the tests check the database and mails.
    /// </summary>
    public class MailTicketTests
    {
        public MailTicketTests()
        {
            WebApp.EnsureStarted();
        }

        [Fact]
        public void MailFromKnownUserBecomesTicketWithItsAttachmentAndIsMarkedRead()
        {
            string subject = "Printer jams " + Guid.NewGuid().ToString("N");
            Deliver("client@minozo.local", subject, "<html><body><p>It jams on page 2.</p></body></html>", "log.bin");

            int id = int.Parse(WaitFor("SELECT ID FROM t_issues WHERE issue_summary = @p0", subject));

            Assert.Equal("4 1 Incident New", Scalar("SELECT CONCAT_WS(' ', i.identified_by, i.client_id, t.code_desc, s.code_desc) FROM t_issues i " +
                "JOIN lt_ticket_type t ON t.ID = i.ticket_type JOIN lt_status s ON s.ID = i.status_id WHERE i.ID = @p0", id));
            Assert.Equal("<p>It jams on page 2.</p>", Scalar("SELECT issue_desc FROM t_issues WHERE ID = @p0", id));
            Assert.Equal("log.bin application/octet-stream 010203", Scalar("SELECT CONCAT_WS(' ', attach_filename, attach_mimetype, HEX(attachment)) " +
                "FROM t_attachments WHERE issue_id = @p0", id));
            using (ImapClient inbox = Mailbox())
                Assert.Empty(inbox.Inbox.Search(SearchQuery.SubjectContains(subject).And(SearchQuery.NotSeen)));
        }

        [Fact]
        public void ReplyWithTicketNumberAddsCommentBySenderWithoutTheQuotedMail()
        {
            string subject = "Screen flickers " + Guid.NewGuid().ToString("N");
            Deliver("client@minozo.local", subject, "<p>Since Monday.</p>", null);
            int id = int.Parse(WaitFor("SELECT ID FROM t_issues WHERE issue_summary = @p0", subject));

            Deliver("tech@minozo.local", "RE: [External] [TICKET:" + id + "] - Incident opened: -" + subject + "-", "New cable fitted.\n--Original Message--\nSince Monday.", null);

            string comment = WaitFor("SELECT comments FROM t_issue_progress WHERE issue_id = @p0", id);
            Assert.StartsWith("Comments added by tech (by email) on ", comment);
            Assert.Contains("New cable fitted.", comment);
            Assert.DoesNotContain("Since Monday", comment);
            Assert.Equal("2 tech", Scalar("SELECT CONCAT_WS(' ', comment_by_userid, comment_by_username) FROM t_issue_progress WHERE issue_id = @p0", id));
            Assert.Equal("2 1", Scalar("SELECT CONCAT_WS(' ', modified_by, first_response_date IS NOT NULL) FROM t_issues WHERE ID = @p0", id));
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM t_issues WHERE issue_summary LIKE @p0", "%" + subject + "%"));
        }

        [Fact]
        public void MailFromUnknownAddressCreatesClientAccountAndTicket()
        {
            string address = "u" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.org";
            string subject = "Need access " + address;
            Deliver(address, subject, "<p>Please help.</p>", null);

            int id = int.Parse(WaitFor("SELECT ID FROM t_issues WHERE issue_summary = @p0", subject));

            Assert.Equal(address + " 1 1 client", Scalar("SELECT CONCAT_WS(' ', u.userName, u.clientId, u.activeUser, r.rolename) FROM t_user u " +
                "JOIN webpages_UsersInRoles ur ON ur.userId = u.userId JOIN webpages_roles r ON r.roleid = ur.roleId WHERE u.email = @p0", address));
            Assert.Equal(Scalar("SELECT userId FROM t_user WHERE email = @p0", address), Scalar("SELECT identified_by FROM t_issues WHERE ID = @p0", id));
            // the account's temporary password is its own, and the registration mail gives it
            string mail = WebApp.MailFiles().Select(f => MimeMessage.Load(f)).Single(m => m.Subject.StartsWith("New User Registration") && m.To.ToString() == address).HtmlBody;
            string password = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(mail, "Password : (.+?)</li>").Groups[1].Value);
            using (var browser = new Browser())
            {
                Assert.False(Browser.IsRedirect(browser.LogIn(address, "password")));
                Assert.True(Browser.IsRedirect(browser.LogIn(address, password)));
            }
        }

        private static ImapClient Mailbox()
        {
            var client = new ImapClient();
            client.Connect("127.0.0.1", 143);
            client.Authenticate("helpdesk", "helpdesk123");
            client.Inbox.Open(FolderAccess.ReadOnly);
            return client;
        }

        /// <summary>Puts a mail into the helpdesk mailbox, as a mail server delivers it: unread.</summary>
        private static void Deliver(string from, string subject, string html, string attachment)
        {
            var body = new BodyBuilder { HtmlBody = html };
            if (attachment != null) body.Attachments.Add(attachment, new byte[] { 1, 2, 3 }, new ContentType("application", "octet-stream"));
            var message = new MimeMessage { Subject = subject, Body = body.ToMessageBody() };
            message.From.Add(MailboxAddress.Parse(from));
            message.To.Add(MailboxAddress.Parse("helpdesk@localhost"));
            using (var client = new ImapClient())
            {
                client.Connect("127.0.0.1", 143);
                client.Authenticate("helpdesk", "helpdesk123");
                client.Inbox.Append(new AppendRequest(message));
            }
        }

        /// <summary>The first value the query returns within 90 s (the app reads the mailbox every few seconds).</summary>
        private static string WaitFor(string sql, params object[] args)
        {
            for (int i = 0; i < 90; i++, Thread.Sleep(1000))
            {
                string value = Scalar(sql, args);
                if (value != null) return value;
            }
            throw new TimeoutException("Nothing came of the mail: " + sql);
        }

        private static string Scalar(string sql, params object[] args)
        {
            object value = AppDatabase.Scalar(sql, args);
            return value == null || value is DBNull ? null : Convert.ToString(value);
        }

        /// <summary>The mails (.eml files) in the web app's pickup directory that contain the text.</summary>
        private static string[] Mails(string text)
        {
            return WebApp.MailFiles().Select(File.ReadAllText).Where(m => m.Contains(text)).ToArray();
        }
    }
}
