/*
 * Builds and sends email notifications for a client's help desk tickets: new, updated and closed
 * tickets, technician assignment, auto-assignment, end-of-ticket surveys and a broadcast SMS.
 * Several public entry points first load the client's ClientSettings rows into the shared
 * currClientSettings field. They then check on/off flags there and read notification template ids
 * from those settings. Templates are fetched from db.notification, replaceKeywords fills their
 * $keyword placeholders from the Issue and its related entities, and ProcessEmail.SendEmail sends
 * the result. The private helpers and CheckAndSendEndofIssueSurvey read currClientSettings, so
 * settings for the same client must be loaded before they run.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.WebUI.EmailIntegration;
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Linq;
using System.Text;
using System.Web;
using Helpdesk.WebUI.Models;

namespace Helpdesk.WebUI.Areas.Incidents.Models
{
    public class IssueNotifications
    {

        /// <summary>
        /// Values for the requestorOrTech argument of checkAndSendEmail; REQUESTOR is its default
        /// and selects issue.identifiedBy as recipient, TECHNICIAN selects issue.assignedTo.
        /// </summary>
        const string REQUESTOR = "REQUESTOR";
        const string TECHNICIAN = "TECHNICIAN";
        /// <summary>
        /// Settings of the client whose ticket is being handled; GetCurrClientSettings overwrites
        /// it and the check helpers read it, so an instance keeps the last loaded client's settings
        /// between calls.
        /// </summary>
        List<ClientSettings> currClientSettings;

        private void GetCurrClientSettings(MinoZoDB db, int clientId)
        {
            // ToList runs the query once, so the many FirstOrDefault lookups below search this
            // in-memory list.
            currClientSettings = db.clientSettings.Where(c => c.clientId == clientId).ToList();
        }

        /// <summary>
        /// Checks necessary settings to send notification
        /// Sends notification to requestor after new ticket is saved
        /// if client setting allows, sends notification email to tech group
        /// </summary>
        /// <param name="issue"></param>
        /// <param name="db"></param>
        /// <param name="hostname"></param>
        public void CheckAndSendNewIssueNotif(Issue issue, MinoZoDB db, string hostname)
        {
            GetCurrClientSettings(db, issue.clientId);

            // Requestor and CC mail use the open-issue flags, and the template id comes from the
            // NOTIF_OPEN_ISSUE setting.
            checkAndSendEmail(issue,db,"REQ_SEND_OPEN_ISSUE_MSG","CC_SEND_OPEN_ISSUE_MSG", "NOTIF_OPEN_ISSUE", hostname);
           
            // Incident tickets use the NOTIFY_TECH flag and list, and every other ticket type uses
            // the service-request pair; both use the open-issue template.
            if (issue.ticketType.codeDesc == HelpdeskConstants.INCIDENT)
                checkAndNotifyTech(issue, db, "NOTIFY_TECH", "NOTIFY_TECH_LIST", "NOTIF_OPEN_ISSUE", hostname);
            else
                checkAndNotifyTech(issue, db, "NOTIFY_SR_TECH", "NOTIFY_SR_TECH_LIST", "NOTIF_OPEN_ISSUE", hostname);

        }

        /// <summary>
        /// one ticket closed notification email sent only to the requestor with the survey option.
        /// </summary>
        /// <param name="issue"></param>
        /// <param name="db"></param>
        /// <param name="hostname"></param>
        public void CheckAndSendClosedIssueNotif(Issue issue, MinoZoDB db, string hostname)
        {
            GetCurrClientSettings(db, issue.clientId);

            // only notifies requestor
            checkAndSendEmail(issue, db, "REQ_SEND_CLOSED_ISSUE_MSG", "CC_SEND_CLOSED_ISSUE_MSG", "NOTIF_CLOSED_ISSUE",hostname);

            CheckAndSendEndofIssueSurvey(issue, db, hostname);
        }

        /// <summary>
        /// used whenever bulk update is used
        /// </summary>
        /// <param name="issues"></param>
        /// <param name="db"></param>
        /// <param name="hostname"></param>
        public void CheckAndSendClosedIssueNotif(Issue[] issues, MinoZoDB db, string hostname)
        {
            var clientId = 0;

            foreach (var issue in issues)
            {
                // Settings are reloaded for each issue whose clientId differs from the local
                // clientId, so the helpers below see that issue's client.
                if (issue.clientId != clientId) {
                    GetCurrClientSettings(db, issue.clientId);
                }
                
                // only notifies requestor
                checkAndSendEmail(issue, db, "REQ_SEND_CLOSED_ISSUE_MSG", "CC_SEND_CLOSED_ISSUE_MSG", "NOTIF_CLOSED_ISSUE", hostname);
                // The survey check reads the currClientSettings loaded above for this issue.
                CheckAndSendEndofIssueSurvey(issue, db, hostname);
            }
        }

        public void CheckAndSendUpdatedIssueNotif(Issue issue, MinoZoDB db, string hostname, int currentUserId, string comments = null)
        {
            GetCurrClientSettings(db, issue.clientId);

            // if ticket submitter and user that is making the edit are the same, notify the tech
            if (currentUserId == issue.identifiedBy)
            {
                if (issue.assignedTo.HasValue) // notify assigned tech only
                {
                    // TECHNICIAN makes checkAndSendEmail look up issue.assignedTo, and no CC
                    // setting key is given for technician mail.
                    checkAndSendEmail(issue, db, "TECH_SEND_UPDATED_ISSUE_MSG", null, "TECH_NOTIF_UPDATED_ISSUE", hostname, null, TECHNICIAN);
                }   
            }
            else // notify requestor
            {
                checkAndSendEmail(issue, db, "REQ_SEND_UPDATED_ISSUE_MSG", "CC_SEND_UPDATED_ISSUE_MSG", "NOTIF_UPDATED_ISSUE", hostname, comments);
            }
        }

        /// <summary>
        /// Sends one templated mail for a ticket when either the recipient flag (reqTechSettingStr)
        /// or the CC flag (ccSettingStr) is on for the client. The recipient is the requestor or
        /// the assigned technician, depending on requestorOrTech, and CC addresses come from
        /// issue.ccEmailList. The template id is read from the notifSettingStr setting.
        /// </summary>
        private void checkAndSendEmail(Issue issue, MinoZoDB db, string reqTechSettingStr, string ccSettingStr, string notifSettingStr, string hostname, string comments = null, string requestorOrTech = REQUESTOR)
        {
            string reqTechEmail = string.Empty;
            string ccEmail = string.Empty;

            // A flag counts as on only when settingValue is exactly the string "true".
            ClientSettings reqTechSetting = currClientSettings.FirstOrDefault(cs => cs.setting.codeName == reqTechSettingStr && cs.settingValue == "true");

            ClientSettings ccSetting = currClientSettings.FirstOrDefault(cs => cs.setting.codeName == ccSettingStr && cs.settingValue == "true");

            CalvivelUser reqTechUser = null;
            if (reqTechSetting != null)
            {
                if (requestorOrTech == REQUESTOR)
                {
                    reqTechUser = db.user.Find(issue.identifiedBy);
                    reqTechEmail = reqTechUser.email; // get requestor email from identifiedBy
                }
                else
                {
                    reqTechUser = db.user.Find(issue.assignedTo);
                    reqTechEmail = reqTechUser.email; // get tech email from assignedTo
                }
            }

            if(ccSetting != null)
            {
                ccEmail = issue.ccEmailList;
            }

            //if any of the settings is on, continue
            if (ccSetting != null || reqTechSetting != null)
            {
                // The notifSettingStr setting is expected to exist and hold an integer
                // notification id, since its value goes straight to int.Parse.
                var notificationID = int.Parse(currClientSettings.FirstOrDefault(cs => cs.setting.codeName == notifSettingStr).settingValue);
                var notification = db.notification.Find(notificationID);

                //change to mobile number if notif type is SMS
                if (notification.notifType == "SMS" && reqTechUser != null)
                {
                    reqTechEmail = reqTechUser.emailSMSGateway;
                }

                // With only the CC flag on, reqTechEmail is still string.Empty, which is not null,
                // so the mail is still sent with the CC list.
                if (reqTechEmail != null) // send only if email is not null
                {
                    // The body is built with HTML encoding of ticket values; the subject is not
                    // encoded.
                    var message = replaceKeywords(issue, notification.detail, hostname, "notification", comments, true);
                    var subject = replaceKeywords(issue, notification.summary, hostname, "notification", comments);

                    var pEmail = new ProcessEmail();
                    // For example, ID 42 and subject S give "[Ticket:42] - S".
                    var toEmailSubject = new StringBuilder("[Ticket:").Append(issue.ID).Append("] - ").Append(subject).ToString();
                    pEmail.SendEmail(reqTechEmail, toEmailSubject, message, ccEmail);
                }
            }
        }

        /// <summary>
        /// Sends caller-supplied subject and body templates to techEmail after keyword replacement.
        /// Unlike the other senders, it reads no client settings and adds no ticket prefix to the
        /// subject.
        /// </summary>
        public void SendAutoAssignEmail(Issue issue, MinoZoDB db, string techEmail, string hostname, string subject, string detail)
        {
            var messageSubject = replaceKeywords(issue, subject, hostname, "notification");
            var message = replaceKeywords(issue, detail, hostname, "notification", null, true);

            var pEmail = new ProcessEmail();
            pEmail.SendEmail(techEmail, messageSubject, message, string.Empty);
        }

        /// <summary>
        /// send email notification to technician
        /// </summary>
        /// <param name="issue"></param>
        /// <param name="db"></param>
        /// <param name="techEmail"></param>
        /// <param name="hostname"></param>
        public void SendAssignmentEmail(Issue issue, MinoZoDB db, string techEmail, string hostname)
        {
            if (techEmail != null)
            {
                GetCurrClientSettings(db, issue.clientId);
                // ?. and ?? "0" turn a missing NOTIF_ASSIGN_TECH setting into id 0, which the
                // check below treats as no assignment mail; a present but non-numeric value still
                // makes int.Parse throw.
                string assignedTechNotif = currClientSettings.FirstOrDefault(cs => cs.setting.codeName == "NOTIF_ASSIGN_TECH")?.settingValue;

                int assignedTechNotifId = int.Parse(assignedTechNotif ?? "0");

                if (assignedTechNotifId > 0)
                {
                    var notif = db.notification.Find(assignedTechNotifId);

                    if (notif != null)
                    {

                        var message = replaceKeywords(issue, notif.detail, hostname, "notification", null, true);
                        var subject = replaceKeywords(issue, notif.summary, hostname, "notification");

                        var pEmail = new ProcessEmail();
                        pEmail.SendEmail(techEmail, subject, message, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// send end of ticket survey if client setting is on
        /// </summary>
        /// <param name="issue"></param>
        /// <param name="db"></param>
        public void CheckAndSendEndofIssueSurvey(Issue issue, MinoZoDB db, string hostname)
        {
            // Relies on currClientSettings already being loaded for issue.clientId by the caller,
            // because this method does not load them itself.
            string requestorEmail = string.Empty;

            //requestor
            ClientSettings sendSurveySettings = currClientSettings.FirstOrDefault(cs => cs.setting.codeName == "SEND_SURVEY" && cs.settingValue == "true");

            if (sendSurveySettings != null)
                requestorEmail = db.user.Find(issue.identifiedBy).email;

            if (sendSurveySettings != null)
            {
                // With "survey" as the action type, replaceKeywords points $link at the feedback
                // form instead of the ticket edit page.
                var notificationID = int.Parse(currClientSettings.FirstOrDefault(cs => cs.setting.codeName == "SURVEY_MSG").settingValue);

                var notification = db.notification.Find(notificationID);

                var survey = replaceKeywords(issue, notification.detail, hostname, "survey", null, true);

                var subject = replaceKeywords(issue, notification.summary, hostname, "survey");

                var pEmail = new ProcessEmail();
                pEmail.SendEmail(requestorEmail, subject, survey, string.Empty);
            }
        }


        /// <summary>
        /// Checks if tech notif is on and sends email using Notify Tech list and the email value
        /// </summary>
        /// <param name="issue"></param>
        /// <param name="db"></param>
        /// <param name="techSettingStr"></param>
        /// <param name="techListStr"></param>
        /// <param name="notifSettingStr"></param>
        private void checkAndNotifyTech(Issue issue, MinoZoDB db, string techSettingStr, string techListStr, string notifSettingStr, string hostname)
        {
            // techCCEmails is only assigned here, so technician mail goes out without CC.
            string techEmails = string.Empty;
            string techCCEmails = string.Empty;

            ClientSettings techSetting = currClientSettings.FirstOrDefault(cs => cs.setting.codeName == techSettingStr && cs.settingValue == "true");

            if (techSetting != null) // if technician setting is on
            {
                // The list setting's value is passed to the GetNotifyEmailIds stored procedure,
                // and its first result row is taken as the whole recipient string.
                var techList = currClientSettings.FirstOrDefault(cs => cs.setting.codeName == techListStr).settingValue;
                
                techEmails = db.Database.SqlQuery<string>("CALL GetNotifyEmailIds(@techList)", new MySqlParameter("techList", techList)).FirstOrDefault();
            }

            if (techSetting != null)
            {
                var notificationID = int.Parse(currClientSettings.FirstOrDefault(cs => cs.setting.codeName == notifSettingStr).settingValue);

                var notification = db.notification.Find(notificationID);

                //create technician email message
                var subject = replaceKeywords(issue, notification.summary, hostname, "notification");
                // The fixed intro is prepended before keyword replacement, so the requestor
                // template's placeholders are still filled in the technician copy.
                var detail = new StringBuilder("<p>Dear Technician, </p> <p>A new ticket has been created in the help desk. Please see the notification email that was sent to the requestor below </p>").Append(notification.detail).ToString();

                var message = replaceKeywords(issue, detail, hostname, "notification", null, true);

                var pEmail = new ProcessEmail();
                pEmail.SendEmail(techEmails, subject, message, techCCEmails);
            }
        }

        /// <summary>
        /// Replaces keywords in notification message
        /// </summary>
        /// <param name="issue"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private string replaceKeywords(Issue issue, string str, string hostname, string actionType = "notification", string comments = null)
        {
            // Defaults to plain text without encoding, which the subject lines use.
            return replaceKeywords(issue, str, hostname, actionType, comments, false);
        }

        private string replaceKeywords(Issue issue, string str, string hostname, string actionType, string comments, bool htmlBody)
        {
            // value HTML-encodes ticket data when building a mail body, so characters such as < in
            // ticket text appear as text in the HTML; subjects keep the raw text.
            Func<string, string> value = s => htmlBody ? HttpUtility.HtmlEncode(s) : s;
            string link = null;
            if (hostname != null)
            {
                // notification vs survey logic
                if (actionType == "notification")
                {
                    // For example, hostname H and incident ticket 42 give H +
                    // "Incidents/Ticket/Edit/42"; other ticket types link to the service-request
                    // edit page.
                    link = hostname + (issue.ticketType.codeDesc == HelpdeskConstants.INCIDENT ? "Incidents/Ticket/Edit/" : "ServiceRequests/Request/Edit/") + issue.ID;
                }
                else
                {
                    link = hostname + "Feedback/UserFeedback/Create";
                }
            }

            // A null link or null comments remove $link or $progress, because String.Replace with
            // a null replacement deletes the token. The issueSummary is wrapped in dashes, and
            // $Technician becomes "None" when no user is assigned.
            str = str.Replace("$ticketSummary", "-" + value(issue.issueSummary) + "-")
                     .Replace("$link", value(link))
                     .Replace("$Requestor", value(issue.identifiedByUser.userName))//make sure to eager load
                     .Replace("$ticketType", value(issue.ticketType.codeDesc))//make sure to eager load
                     .Replace("$ticketStatus", value(issue.status.codeDesc))//make sure to eager load
                     .Replace("$ticketID", issue.ID.ToString())
                     .Replace("$ticketPriority", value(issue.priority.codeDesc))//make sure to eager load
                     .Replace("$helpdesk", value(Helpers.CustomizationLoader.Customization.supportTeamName))
                     .Replace("$progress", value(comments))
                     .Replace("$Technician", issue.assignedToUser == null ? "None" : value(issue.assignedToUser.userName))
                     .Replace("\r\n", "<br/>")// replace all new lines
            ;

            return str;
        }

        /// <summary>
        /// Sends a notification template to the SMS gateway address of every user that has one. It
        /// uses the shared HelpdeskDBContext.Context rather than a passed-in db and applies no
        /// keyword replacement.
        /// </summary>
        public void SendSMSNotification(int notifId)
        {
            var db = Domain.Entities.HelpdeskDBContext.Context;
            Domain.Entities.Admin.Notification notif = db.notification.Find(notifId);

            if (notif != null)
            {

                StringBuilder userMobileNums = new StringBuilder();
                var users = db.user.Where(u => u.emailSMSGateway != null).ToList();
                foreach (var u in users)
                {
                    // Each address is prefixed by ";", so the list starts with a separator, for
                    // example ";a;b".
                    userMobileNums.Append(";").Append(u.emailSMSGateway);
                }

                // A length above 1 means at least one address was appended.
                if (userMobileNums != null && userMobileNums.Length > 1)
                {
                    var pEmail = new ProcessEmail();
                    var subject = notif.summary;

                    pEmail.SendEmail(userMobileNums.ToString(), subject, notif.detail, null);
                }
            }
        }


    }
}
