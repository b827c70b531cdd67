using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace Helpdesk.WebUI.EmailIntegration
{
    /// <summary>
    /// Sends the helpdesk's HTML mail through the SMTP settings in Web.config (system.net/mailSettings).
    /// </summary>
    public class ProcessEmail
    {
        private static readonly char[] separators = { ';', ',' };

        /// <summary>
        /// to and cc may each hold several addresses split by ";" or ","; nothing is sent when to holds none.
        /// </summary>
        public void SendEmail(string to, string subject, string body, string cc = null)
        {
            using (var message = new MailMessage())
            {
                foreach (string address in (to ?? "").Split(separators, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    if (address.Trim().Length > 0) message.To.Add(address.Trim());
                }
                if (message.To.Count == 0) return;
                foreach (string address in (cc ?? "").Split(separators, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    if (address.Trim().Length > 0) message.CC.Add(address.Trim());
                }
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
