/*
 * Handles help desk tickets against the MinoZo database. It builds paged grid rows, turns inbound
 * emails into new tickets or into comments on existing ones, creates and updates tickets from web
 * form posts, closes or assigns tickets in bulk from the grid, and writes an audit trail into each
 * ticket's history text. Most methods work on the shared HelpdeskDBContext.Context or on a passed
 * MinoZoDB. They stage entity changes, call SaveChanges, and only then pass the saved ticket to
 * IssueNotifications. Ticket IDs from that save feed the custom field rows and the
 * AutoAssignTicket stored procedure. Role checks in GetData and MaySee use the same visibility
 * rules, so the grid and single-ticket access agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Issues;
using MySql.Data.MySqlClient;
using Helpdesk.Domain.Abstract;
using System.Globalization;
using System.Web.Mvc;
using Mail;
using Mail.ImapMain;
using Helpdesk.WebUI.EmailIntegration;
using System.Web.Security;
using System.Configuration;
using Helpdesk.Domain.Entities.Security;
using System.DirectoryServices;
using System.Web;
using System.IO;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;
using WebMatrix.WebData;
using Helpdesk.Domain.Entities.Customization;
using System.Data.Entity;
using log4net;
using Helpdesk.WebUI;
using Helpdesk.WebUI.Helpers;
using System.Data.SqlClient;
using System.Security.Principal;
using Helpdesk.WebUI.Models;

namespace Helpdesk.WebUI.Areas.Incidents.Models
{
    /// <summary>
    /// Holds no per-request state of its own; every method takes its context either from
    /// HelpdeskDBContext.Context or from a parameter, so work done across several calls shares that
    /// context's tracked entities.
    /// </summary>
    public class IssueService
    {
        /// <summary>
        /// One logger is shared by all instances, and every step below writes Debug entries to it
        /// under the application logger name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("MinoZoApplication");

        #region Service Methods
        /// <summary>
        /// Returns an anonymous object with total pages, the current page, the record count and a
        /// rows array; each row has an id and a cell array of strings in a fixed column order.
        /// Filtering runs in this order: ticket type, the search or sort helper, closed tickets,
        /// then role, and finally paging.
        /// </summary>
        public object GetData(string sidx, string sord, int page, int rows, bool _search, string filters, string tktType, bool isClient, bool isTech, bool isManager, int currentUserId)
        {
            // Reads through the shared context, so entities loaded here are tracked alongside any
            // pending edits in that context.
            MinoZoDB db = HelpdeskDBContext.Context;

            // Contains is a substring match, so an empty tktType matches every ticket type.
            var q = db.issues.Where(i => i.ticketType.codeDesc.Contains(tktType)).AsQueryable();
            // An empty sidx falls back to sorting by "ID"; the filter text and the search flag go
            // to the same helper, together with the sort direction.
            q = q.SetWhereAndOrder(filters, _search, string.IsNullOrEmpty(sidx) ? "ID" : sidx, sord);

            // Outside a search, tickets whose status description contains "Closed" are hidden; a
            // search can return closed tickets as well.
            if (!_search)
            {
                q = q.Where(i => !i.status.codeDesc.Contains("Closed"));
            }

            // The client check comes first, so a user flagged as both client and technician only
            // sees tickets they identified.
            if (isClient)
            {
                q = q.Where(i => i.identifiedBy == currentUserId);
            }
            else if (isTech && !isManager && !CustomizationLoader.Customization.displayAllTicketsToTech)
            {
                // A technician who is not a manager sees tickets they identified, unassigned
                // tickets and tickets assigned to them, unless the displayAllTicketsToTech
                // customization is on; managers and other users are not narrowed here.
                q = q.Where(i => i.identifiedBy == currentUserId || i.assignedTo == null || i.assignedTo == currentUserId);
            }

            // page is 1-based, so page 1 skips nothing.
            var pageIndex = page - 1;

            // The count runs before Skip and Take, so records and total describe the whole
            // filtered set and not just the current page.
            var totalRecords = (q.Count());
            // Rounds up a partial last page; for example 45 records at 20 rows gives 45/20 = 2.25,
            // which rounds up to 3 pages.
            var totalPages = (int)Math.Ceiling((float)totalRecords / (float)rows);

            // For page 3 with 20 rows, this skips 40 records and takes the next 20.
            q = q.Skip(pageIndex * rows).Take(rows);

            // The property names total, page, records, rows, id and cell become the keys of the
            // serialized result, so renaming them changes the output shape.
            var jsonData = new
            {
                total = totalPages,
                page = page,
                records = totalRecords,
                rows = (
                    from i in q.ToList()
                    select new
                    {
                        // The cell order must stay aligned with the grid's columns. The
                        // description is cut to its first 200 characters before
                        // Environment.NewLine sequences are removed, so it can end up shorter than
                        // 200. Dates use the yy-MM-dd format, a missing request cost shows as
                        // "0.0", and missing optional values become null.
                        id = i.ID,
                        cell = new string[] {  i.ID.ToString(), 
                                                i.issueSummary,
                                               (i.issueDesc != null && i.issueDesc.Length > 200) ? i.issueDesc.Substring(0,200).Replace(Environment.NewLine,"") : i.issueDesc?.Replace(Environment.NewLine, ""), 
                                                i.identifiedByUser.userName, 
                                              (!i.identifiedDate.HasValue?null: i.identifiedDate.Value.ToString("yy-MM-dd")) ,
                                                 (!i.targetResolutionDate.HasValue? null:i.targetResolutionDate.Value.ToString("yy-MM-dd")), 
                                                (i.assignedToUser==null ?null: i.assignedToUser.userName), 
                                               (!i.assignedDate.HasValue? null:i.assignedDate.Value.ToString("yy-MM-dd")),
                                                i.category.codeDesc, 
                                                i.subCategory?.codeDesc, 
                                                i.client.clientName, 
                                                i.project?.projectName,
                                                i.status.codeDesc, 
                                                i.priority.codeDesc, 
                                                i.urgency.codeDesc, 
                                                i.impact.codeDesc,
                                                i.ticketType.codeDesc, 
                                                (!i.requestCost.HasValue? "0.0": i.requestCost.ToString()), 
                                                (!i.approvedBy.HasValue?null:i.approvedByUser.userName),
                                                (!i.approvedDate.HasValue?null:i.approvedDate.Value.ToString("yy-MM-dd"))}
                    }).ToArray()
            };

            // The anonymous type is returned as object so the result can be serialized without a
            // named class.
            return jsonData;
        }
        
        /// <summary>
        /// Processes one inbound email. It first makes sure the sender exists as a user, creating
        /// an account through Active Directory or locally and mailing the credentials if needed. If
        /// the subject holds "[Ticket N]", the body is added as a progress comment on ticket N.
        /// Otherwise a new ticket is created from client defaults with an SLA-based target date.
        /// Attachments are then added, everything is saved once, and the new-ticket or
        /// updated-ticket notification is sent; new tickets also go through auto-assignment.
        /// </summary>
        public void CreateIssue(MinoZoDB db, string email, DateTime date, string subject, string body, 
                                ICollection<Mail.ImapMain.Attachment> attach, ProcessEmail sendEmail)
        {
            log.Debug("In IssueService.CreateIssues. Creating the issue ticket");
            // The support URL goes into the welcome mail and is passed to every notification call
            // below.
            string supportUrl = CustomizationLoader.Customization.supportUrl;
            // Set only on the new-ticket path; after the save it chooses between new-ticket
            // handling with auto-assignment and the update notification.
            bool newIssue = false;
            log.Debug("In IssueService.CreateIssues. The hostname is " + supportUrl);
            // Only active users match, so an inactive account with the same email is treated as
            // unknown and a new account is created.
            var user = db.user.FirstOrDefault(u => u.email == email && u.activeUser == true);
            if (user == null)
            {
                // The temporary password is 10 characters long with at least one non-alphanumeric
                // character; it is mailed to the sender below.
                string password = Membership.GeneratePassword(10, 1);
                // A missing or empty UseActiveDirectory setting means false; any other value goes
                // through Boolean.Parse, which accepts "true" or "false" in any case and throws
                // FormatException for other text.
                var UseActiveDirectory = Boolean.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
                if (UseActiveDirectory)
                {
                    log.Debug("In IssueService.CreateIssues. User not found and AD being used. Trying to find the user in AD");
                    // Looks the sender up by SMTP proxy address; the entry's distinguishedName
                    // becomes the username and givenName becomes the full name.
                    var found = FindAccountByEmail(email);
                    var username = found.Properties["distinguishedName"][0] as string;
                    var fullname = found.Properties["givenName"][0] as string;
                    MembershipCreateStatus createStatus;
                    // Creates the account with the single role "client"; on success the user is
                    // reloaded by that username with its roles included.
                    var member = CalvivelSecurity.CreateAccount(username, password, email, fullname, null, string.Empty, null, 1, 1, false, new string[] { "client" }, out createStatus);
                    if (createStatus == MembershipCreateStatus.Success)
                    {
                        log.Debug("In IssueService.CreateIssues. User found in AD and creating in the local database with username " + username);
                        user = db.user.Include("roles").FirstOrDefault(u => u.userName == username);
                    }
                    else
                    {
                        log.Debug("In IssueService.CreateIssues. Error creating the user - createStatus = " + createStatus);
                        // Throwing here ends the processing of this email before anything is saved
                        // through db.
                        throw new MembershipCreateUserException(createStatus);
                    }
                }
                else
                {
                    log.Debug("In IssueService.CreateIssues. User not found and not using AD. So creating user in the local database");
                    // The local account uses the email as its username and sets clientId 1,
                    // userType 1 and an active flag; the final false means no confirmation token
                    // is required.
                    WebSecurity.CreateUserAndAccount(email, password, new { userName = email, email, clientId = 1, userType = 1, activeUser = true }, false);
                    // New email senders always get the "client" role, which limits their grid and
                    // ticket access to tickets they identified.
                    Roles.AddUserToRole(email, "client");
                    log.Debug("In IssueService.CreateIssues. User created and assigned role 'client'");
                }

                // The password is HTML-encoded because generated passwords can contain characters
                // such as < or &; the email address and support URL are inserted as they are.
                string newUserMsg = (new StringBuilder().Append("<p>Hi ").Append(email).AppendLine(",</p>")
                          .AppendLine("<p>Thank you for contacting us.</p><p>Please note, a new user has been created on the " + CustomizationLoader.Customization.supportTeamName + " for you. You can login to the system at the link below to follow progress of your support query, add new support tickets or update existing ticket details. </p> ")
                          .AppendLine(supportUrl)
                          .AppendLine("<p>Details of your username and password are below:</p>")
                          .Append("<ul><li>Username : ").AppendLine(email).Append("</li><li>Password : ").Append(HttpUtility.HtmlEncode(password)).AppendLine("</li></ul>")
                          .AppendLine("<p>P.S: Your password above is a temporary one. When you login to the system for the first time, the system will prompt you to change your password. We suggest changing it to something more secure and to include letters, numbers and special characters.</p>").ToString());
                // The credentials mail goes out before the ticket is saved, so the sender receives
                // it even if a later step fails.
                sendEmail.SendEmail(email, "New User Registration on " + CustomizationLoader.Customization.supportTeamName, newUserMsg, null);
                log.Debug("In IssueService.CreateIssues. Sending email about new user creation and logon details to " + email);

                // Re-reads the user by email without the activeUser filter, which picks up the
                // account just created on either path.
                user = db.user.FirstOrDefault(u => u.email == email);
            }
            // Removes the html and body wrapper tags and "\0\0\0" sequences so the body can be
            // stored as a fragment in a ticket description or comment.
            body = body.Replace("<html>","").Replace("<body>","").Replace("</html>","").Replace("</body>","").Replace("\0\0\0","");
            Issue issueTicket;

            //identify if issue number is in subject line signifying existing ticket
            if (subject.IndexOf("[Ticket",StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The +8 skips the seven characters of "[Ticket" plus one separator. For "Re:
                // [Ticket 123] Printer", pos lands on "1", len is 3 up to "]", and 123 is parsed.
                // Non-numeric text in that span makes int.Parse throw.
                int pos = subject.IndexOf("[Ticket", StringComparison.OrdinalIgnoreCase) + 8;
                int len = subject.IndexOf("]", pos) - pos;
                int ticketNo = int.Parse(subject.Substring(pos, len));
                log.Debug("In IssueService.CreateIssues. Existing ticket, so adding as a progress information. Ticket ID = " + ticketNo);
                // Find looks the ticket up by primary key, checking entities already tracked by db
                // before querying.
                issueTicket = db.issues.Find(ticketNo);
                // Only the reply text before "--Original Message" is kept, which drops the quoted
                // earlier mail; without that marker the whole body is used.
                int originalPos = body.IndexOf("--Original Message");
                // The comment text is prefixed with the sender's username and today's short date,
                // followed by a newline.
                string newComment = new StringBuilder("Comments added by ").Append(user.userName).Append(" (by email) on ").Append(DateTime.Now.ToShortDateString()).Append("\n ").Append(originalPos >= 0 ? body.Substring(0, originalPos) : body).ToString();
                var theComment = new IssueProgress
                {
                    issueId = issueTicket.ID,
                    commentBy = user.userId,
                    commentByUsername = user.userName,
                    commentedOn = DateTime.Now,
                    progressComments = newComment
                };
                // Added through the ticket's progress collection, so it is written by the single
                // SaveChanges below together with the ticket changes.
                issueTicket.progress.Add(theComment);
                //add comment
                issueTicket.modifiedBy = user.userId;
                // Every emailed reply updates the modifier and time, including replies from the
                // client.
                issueTicket.modifiedOn = DateTime.Now;
                // The first response date is set only once, and only when the sender is the
                // assignee or holds the technician or manager role; client replies never start it.
                if ((issueTicket.modifiedBy == issueTicket.assignedTo) || user.IsInRole("technician") || user.IsInRole("manager"))
                {
                    if (!issueTicket.firstResponseDate.HasValue)
                    {
                        issueTicket.firstResponseDate = DateTime.Now;
                    }
                }
            }
            else
            {
                // From here on, the subject does not reference a ticket, so a new one is built.
                log.Debug("In IssueService.CreateIssues. New issue, so creating a new ticket");
                newIssue = true;
                //get default values for relevant fields from client settings
                List<ClientSettings> cSettings = db.clientSettings.Include("setting").Where(cs => cs.clientId == user.clientId).ToList();
                // Fixed defaults are status 1, project 1, service type 1, category 1, sub-category
                // 2 and the Incident ticket type. Ratings start at zero, and an empty attachments
                // list lets addAttachments add to it.
                issueTicket = new Issue()
                {
                    issueSummary = subject,
                    issueDesc = body,
                    identifiedDate = date,
                    createdOn = DateTime.Now,
                    identifiedBy = user.userId,
                    identifiedByUser = user,
                    statusId = 1, //new default
                    impactId = int.Parse(cSettings.FirstOrDefault(cs => cs.setting.codeName == "DEFAULT_IMPACT").settingValue),
                    urgencyId = int.Parse(cSettings.FirstOrDefault(cs => cs.setting.codeName == "DEFAULT_URGENCY").settingValue),
                    priorityId = int.Parse(cSettings.FirstOrDefault(cs => cs.setting.codeName == "DEFAULT_PRIORITY").settingValue),
                    relatedProject = 1, //default
                    clientId = user.clientId,
                    serviceTypeId = 1,
                    categoryId = 1,
                    subCategoryId = 2,
                    ticketTypeId = db.ticketTypes.FirstOrDefault(tt => tt.codeDesc == HelpdeskConstants.INCIDENT).ID, //default ticket type, 
                    rating = 0,
                    totalRaters = 0,
                    averageRating = 0m,
                    attachments = new List<Domain.Entities.Issues.Attachment>()
                };
                //use 'admin' as default for created
                var adminUser = db.user.FirstOrDefault(u => u.userName == "admin");
                // The ticket is recorded as created by the "admin" account; the email sender is
                // stored as identifiedBy instead.
                issueTicket.createdBy = adminUser.userId;

                //calculate target resolution date based on SLA
                var sla = db.sla.FirstOrDefault(s => s.clientId == user.clientId && s.priorityId == issueTicket.priorityId);
                // When the sender's client has no SLA for this priority, the SLA of client 1 for
                // the same priority is used instead.
                if (sla == null)
                {
                    sla = db.sla.FirstOrDefault(s => s.clientId == 1 && s.priorityId == issueTicket.priorityId);
                }
                // Counts from the email's date, not from the time of processing. For example, a
                // 4-period SLA of type Hour on mail sent at 09:00 targets 13:00 the same day; any
                // other period type adds days instead.
                issueTicket.targetResolutionDate = (sla.slaPeriodType == (int)SlaPeriodType.Hour) ? date.AddHours(sla.period) : date.AddDays(sla.period);
                db.issues.Add(issueTicket);
                log.Debug("In IssueService.CreateIssues. New issue added to the database");
            }
            // Both paths set the status and priority navigation properties, so the entity passed
            // to notifications carries their descriptions.
            issueTicket.status = db.issueStatus.Find(issueTicket.statusId);
            issueTicket.priority = db.priorities.Find(issueTicket.priorityId);
            // Only email parts flagged as attachments are stored; other parts are skipped.
            addAttachments(db, issueTicket, attach);
            // One save commits the comment or new ticket together with its attachments; a new
            // ticket gets its ID here, which the stored procedure in SetAutoAssignment needs.
            db.SaveChanges();
            log.Debug("In IssueService.CreateIssues. Attachments added and issue details saved to the database");
            //Check email notif rules and send off mail
            IssueNotifications notif = new IssueNotifications();
            if (newIssue)
            {
                log.Debug("In IssueService.CreateIssues. Going to check and sent New Ticket notification");
                // The new-ticket notification goes out before auto-assignment, so it reflects the
                // ticket before any technician is set.
                notif.CheckAndSendNewIssueNotif(issueTicket, db, supportUrl);
                log.Debug("In IssueService.CreateIssue. Calling SetAutoAssignment ");
                SetAutoAssignment(issueTicket, db, notif, supportUrl);
                log.Debug("In IssueService.CreateIssue. SetAutoAssignment completed");
            }
            else
            {
                log.Debug("In IssueService.CreateIssues. Going to check and send Updated Ticket notification");
                // Sends the update notification with the sender's user ID and no separate comment
                // text.
                notif.CheckAndSendUpdatedIssueNotif(issueTicket, db, supportUrl, user.userId, null);
            }
            log.Debug("In IssueService.CreateIssues. Issue notifications checked and sent off");
        
        }

        /// <summary>
        /// Searches each child container directly under the Active Directory root for an entry
        /// whose proxyAddresses contains "SMTP:" plus the email. It returns the first match found,
        /// or null when no container has one.
        /// </summary>
        private SearchResult FindAccountByEmail(string email)
        {
            // Escapes the LDAP filter special characters. The backslash is replaced first, so the
            // backslashes added by the later replacements are not escaped again; for example "a*b"
            // becomes "a\2ab".
            string filter = string.Format("(proxyaddresses=SMTP:{0})", email.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00"));

            // The root path comes from the ADConnectionString connection string; the root and each
            // child entry are disposed when the search leaves their using blocks.
            using (DirectoryEntry root = new DirectoryEntry(ConfigurationManager.ConnectionStrings["ADConnectionString"].ToString()))
            {
                foreach (DirectoryEntry child in root.Children)
                {
                    // Wraps each child in a using block so every enumerated entry is disposed,
                    // including those searched before a match is returned.
                    using (DirectoryEntry child1 = child)
                    {

                        using (DirectorySearcher searcher = new DirectorySearcher(child1))
                        {
                            // Follows all referrals, so entries held by other domain controllers
                            // can be found.
                            searcher.ReferralChasing = ReferralChasingOption.All;
                            // The loaded properties include distinguishedName and givenName, which
                            // CreateIssue reads from the result.
                            searcher.PropertiesToLoad.Add("proxyAddresses");
                            searcher.PropertiesToLoad.Add("objectGuid");
                            searcher.PropertiesToLoad.Add("displayName");
                            searcher.PropertiesToLoad.Add("distinguishedName");
                            searcher.PropertiesToLoad.Add("givenName");
                            searcher.Filter = filter;

                            // FindOne returns the first match within this child's subtree, the
                            // searcher's default scope, or null.
                            SearchResult found = searcher.FindOne();
                            if (found != null)
                                return found;
                        }
                    }
                }
            }

            // Reached only when no child container produced a match.
            return null;
        }

        /// <summary>
        /// Turns each email part flagged IsAttachment into an attachment entity that links to the
        /// issue. The entity is added both to the issue's collection and to the context;
        /// issue.attachments must not be null. Nothing is saved here.
        /// </summary>
        public void addAttachments(MinoZoDB db, Issue issue, ICollection<Mail.ImapMain.Attachment> attach)
        {
            foreach (Mail.ImapMain.Attachment attachment in attach)
            {
                if (attachment.IsAttachment)
                {
                    Domain.Entities.Issues.Attachment theAttach = new Domain.Entities.Issues.Attachment();
                    theAttach.attachFilename = attachment.Filename;
                    theAttach.attachLastUpdate = DateTime.Now;
                    theAttach.attachMimetype = attachment.ContentType;
                    theAttach.attachment = attachment.GetData();
                    theAttach.issue = issue;
                    issue.attachments.Add(theAttach);
                    db.attachments.Add(theAttach);
                }
            }
        }
        #endregion

        /// <summary>
        /// Compares the snapshot oldIssue with the edited issue and appends a block to historyInfo
        /// only when at least one tracked field changed. The block starts with the user name in
        /// upper case and the current time in the culture's short "g" format, and each entry ends
        /// with the delimiter. For every changed field, the needed navigation properties must be
        /// loaded on both objects.
        /// </summary>
        public void updateHistory(Issue oldIssue, Issue issue, string currentUserName)
        {
            // Separates the header and each change entry inside one history block.
            string delimiter = "\n---------------------------\n";
            
            StringBuilder updateHistory = new StringBuilder();
            // A newline is added only when history already exists, so the first block starts at
            // the top and later blocks begin on their own line.
            if(issue.historyInfo == null || issue.historyInfo == string.Empty)
            {
                updateHistory.Append("");
            }
            else
            {
                updateHistory.Append("\n");
            }
            updateHistory.Append("Changes made to the ticket by user '").Append(currentUserName.ToUpper()).Append("' on :").Append(DateTime.Now.ToString("g", DateTimeFormatInfo.CurrentInfo)).Append(delimiter);
            bool changesMade = false;
            //check for changes in each field
            if (issue.statusId != oldIssue.statusId && oldIssue.status.codeDesc.IndexOf("closed",StringComparison.OrdinalIgnoreCase) >= 0)
            {
                updateHistory.Append(" \nThe Ticket has been re-opened.  The Resolution Summary entered previously was ").Append(delimiter)
                             .Append(oldIssue.resolutionSummary).Append(delimiter);
                changesMade = true;
                
            }
            if (oldIssue.identifiedBy != issue.identifiedBy)
            {
                // Both identifiedByUser navigations are read, so they must be loaded whenever the
                // identifiedBy ID changes.
                updateHistory.Append(" \n The Identified By field has been changed from ").Append(oldIssue.identifiedByUser.userName).Append(" to ")
                            .Append(issue.identifiedByUser.userName).Append(delimiter);
                changesMade = true;
            
            }
            // Only notes that the resolution summary changed; the new text itself is not copied.
            if (oldIssue.resolutionSummary != issue.resolutionSummary)
            {
                updateHistory.Append(" \n Resolution Summary has been updated for the ticket").Append(delimiter);
                changesMade = true;
            }
            // A change into a status containing "closed" is recorded as a closure, which takes the
            // place of the generic "changed from ... to ..." status entry.
            if (issue.statusId != oldIssue.statusId && issue.status.codeDesc.ToLower().Contains("closed"))
            {
                string statusDesc = " \n Ticket has been closed ";
                updateHistory.Append(statusDesc).Append(delimiter);
                changesMade = true;
            }
            else if (oldIssue.statusId != issue.statusId)
            {
                StringBuilder statusDesc = new StringBuilder(" \n Ticket Status changed from ").Append(oldIssue.status.codeDesc).Append(" to ").Append(issue.status.codeDesc).Append(delimiter);
                updateHistory.Append(statusDesc);
                changesMade = true;
            }
            // This entry and those that follow print the old and new code descriptions, so the
            // matching navigation properties on both objects must reflect the changed IDs.
            if (oldIssue.priorityId != issue.priorityId)
            {
                updateHistory.Append("  \n Ticket Priority changed from ").Append(oldIssue.priority.codeDesc).Append(" to ")
                            .Append(issue.priority.codeDesc).Append(delimiter);
                changesMade = true;
            }
            if( oldIssue.impactId != issue.impactId)
            {
                updateHistory.Append(" \n Ticket Impact changed from ").Append(oldIssue.impact.codeDesc).Append(" to ")
                            .Append(issue.impact.codeDesc).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.urgencyId != issue.urgencyId)
            {
                updateHistory.Append(" \n Ticket Urgency changed from ").Append(oldIssue.urgency.codeDesc).Append(" to ")
                            .Append(issue.urgency.codeDesc).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.serviceTypeId != issue.serviceTypeId)
            {
                updateHistory.Append("  \n Ticket Service Type changed from ").Append(oldIssue.serviceType.codeDesc).Append(" to ")
                            .Append(issue.serviceType.codeDesc).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.categoryId != issue.categoryId)
            {
                updateHistory.Append(" \n Ticket Category has been changed from ").Append(oldIssue.category.codeDesc).Append(" to ").Append(issue.category.codeDesc).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.subCategoryId != issue.subCategoryId)
            {
                // A missing sub-category prints as empty text because of the null-conditional
                // access.
                updateHistory.Append(" \n Ticket Sub-category has been changed from ").Append(oldIssue.subCategory?.codeDesc).Append(" to ").Append(issue.subCategory?.codeDesc).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.targetResolutionDate != issue.targetResolutionDate)
            {
                // These are nullable dates, and a null one prints as an empty string.
                updateHistory.Append(" \n Ticket Target Resolution Date has been changed from ").Append(oldIssue.targetResolutionDate.ToString()).Append(" to ")
                            .Append(issue.targetResolutionDate.ToString()).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.ticketTypeId != issue.ticketTypeId)
            {
                updateHistory.Append(" \n Ticket Type has been changed from ").Append(oldIssue.ticketType.codeDesc).Append(" to ")
                            .Append(issue.ticketType.codeDesc).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.assignedTo != issue.assignedTo)
            {
                // Only a new assignee is recorded; clearing the assignee writes nothing and does
                // not by itself set changesMade.
                if (issue.assignedToUser != null)
                {
                    StringBuilder assign = new StringBuilder(" \n Ticket has been assigned to ").Append(issue.assignedToUser.userName).Append(delimiter);
                    updateHistory.Append(assign);
                    changesMade = true;
                }
            }
            if (oldIssue.requestCost != issue.requestCost)
            {
                updateHistory.Append(" \n Request cost has been changed from ").Append(oldIssue.requestCost).Append(" to ").Append(issue.requestCost).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.approvedBy != issue.approvedBy)
            {
                // Prints the approvedBy value, which is a user ID rather than a user name.
                updateHistory.Append(" \n Request has been authorized by ").Append(issue.approvedBy).Append(delimiter);
                changesMade = true;
            }
            if (oldIssue.escalationLevel != issue.escalationLevel)
            {
                StringBuilder escalate = new StringBuilder(" \n Ticket has been escalated to level ").Append(issue.escalationLevel).Append(delimiter);
                updateHistory.Append(escalate);
                changesMade = true;
            }
            if (oldIssue.actualResolutionDate != issue.actualResolutionDate)
            {
                // A null resolution date is reported as a reset instead of as a change to empty.
                if (issue.actualResolutionDate == null)
                {
                    updateHistory.Append(" \n Ticket Actual Resolution Date has been reset.").Append(delimiter);
                }
                else
                {
                    updateHistory.Append(" \n Ticket Actual Resolution Date has been changed to ").Append(issue.actualResolutionDate.ToString()).Append(delimiter);
                }
                changesMade = true;
            }
            if (oldIssue.resolutionCodeId != issue.resolutionCodeId)
            {
                // Both null and 0 count as clearing the resolution code; any other value prints
                // the resolutionCode description, which must be loaded.
                if (issue.resolutionCodeId==null || issue.resolutionCodeId == 0)
                {
                    updateHistory.Append(" \n Ticket Resolution Code has been reset. ").Append(delimiter);
                }
                else
                {
                    updateHistory.Append(" \n Ticket Resolution Code has been set to ").Append(issue.resolutionCode.codeDesc)
                                .Append(delimiter);
                }
                changesMade = true;
            }
            if (changesMade)
            {
                // The block is appended to the issue in memory; saving is left to the calling
                // method.
                issue.historyInfo = issue.historyInfo + updateHistory.ToString();
            }
        }

        #region Issue Service Methods

        //used for new issues where form post isn't needed 
        public void CreateIssue(Issue issue, FormCollection coll, string hostname, string tktType, HttpRequestBase request, int currentUserId)
        {
            // Creates a ticket from a posted form. It adds the uploaded files, fills in the
            // creation metadata and ticket type, and saves so the issue gets its ID. It then
            // stores the custom field values under that ID and saves again, sends the new-ticket
            // notification and tries auto-assignment. The first save is needed because the custom
            // field rows reference issue.ID, which is 0 until then.
            log.Debug("In IssueService.CreateIssue. Starting...");
            MinoZoDB db = HelpdeskDBContext.Context;
            // issue.ID is still 0 at this point, so the helper gives the issue a fresh attachments
            // list before adding the files.
            addAttachments(issue, db, request);
            issue.createdOn = DateTime.Now;
            issue.status = db.issueStatus.Find(issue.statusId);
            issue.priority = db.priorities.Find(issue.priorityId);
            issue.createdBy = currentUserId;
            // Picks the first ticket type whose description contains tktType, so the substring
            // must identify a single type.
            issue.ticketType = db.ticketTypes.FirstOrDefault(tt => tt.codeDesc.Contains(tktType));
            issue.ticketTypeId = issue.ticketType.ID;
            issue.rating = 0;
            issue.totalRaters = 0;
            issue.averageRating = 0m;
            log.Debug("In IssueService.CreateIssue. Adding issue to the database");
            db.issues.Add(issue);
            db.SaveChanges();
            log.Debug("In IssueService.CreateIssue. Issue added and saved");
            // Custom field rows are keyed by the ID that the save above assigned.
            UpdateCustomFieldData(coll, issue.ID, db, tktType);
            log.Debug("In IssueService.CreateIssue. Finished call to UpdateCustomFieldData");
            db.SaveChanges();
            IssueNotifications notif = new IssueNotifications();
            notif.CheckAndSendNewIssueNotif(issue, db, hostname);
            log.Debug("In IssueService.CreateIssue. Checking and sending New Issue notification");
            //Check to see if ticket can be auto-assigned
            log.Debug("In IssueService.CreateIssue. Calling SetAutoAssignment ");
            // Runs after both saves, because the stored procedure works on the ticket row in the
            // database.
            SetAutoAssignment(issue, db, notif, hostname);
            log.Debug("In IssueService.CreateIssue. SetAutoAssignment completed");
        }

        /// <summary>
        /// Calls the MySQL procedure AutoAssignTicket with the ticket and category IDs and reads
        /// its first row. When that row names a technician email, the issue is reloaded, because
        /// the procedure changed the row outside the context. assignedToUser is then loaded so the
        /// email can use it, and the subject and body returned by the procedure are sent. A null
        /// techEmail means no assignment and no mail.
        /// </summary>
        private void SetAutoAssignment(Issue issue, MinoZoDB db, IssueNotifications issueNotif, string hostname)
        {
            var assignment = db.Database.SqlQuery<AutoAssignmentNotification>("CALL AutoAssignTicket(@ticketID, @categoryID)", new MySqlParameter("ticketID", issue.ID), new MySqlParameter("categoryID", issue.categoryId)).FirstOrDefault();
            if (assignment.techEmail != null)
            {
                log.Debug("In IssueService.SetAutoAssignment. TechEmail is " + assignment.techEmail);
                // Reload replaces the tracked values with the database row, so it must follow a
                // SaveChanges or unsaved edits to the issue would be lost.
                db.Entry(issue).Reload();
                db.Entry(issue).Reference(i => i.assignedToUser).Load();
                issueNotif.SendAutoAssignEmail(issue, db, assignment.techEmail, hostname, assignment.subject, assignment.body);
                log.Debug("In IssueService.SetAutoAssignment. Completed");
            }
        }

        //used for updating issues via web form post 
        public void UpdateIssue(Issue issue, Issue oldIssue, MinoZoDB db, FormCollection coll, string hostname, string tktType, HttpRequestBase request, string currentUserName, int currentUserId)
        {
            // Applies an edit already bound to issue, with oldIssue as the state before the edit.
            // It adds attachments and custom fields, reloads changed lookups, writes history,
            // sends a closed or updated notification, adjusts assignment counts and saves once.
            // The UpdateTicketsAssigned procedure calls run at once, outside that final
            // SaveChanges. Any exception is logged and rethrown.
            bool closing = false;
            log.Debug("In IssueService.UpdateIssue. Starting...");
            try
            {
                // For an existing issue, ID is non-zero, so uploaded files are added to its
                // current attachments collection.
                addAttachments(issue, db, request);
                log.Debug("In IssueService.UpdateIssue. Attachments, if any, added");
                UpdateCustomFieldData(coll, issue.ID, db, tktType);
                log.Debug("In IssueService.UpdateIssue. Custom field data updated");
                //record resolution code corresponding to resolution code id
                if ((issue.resolutionCodeId != oldIssue.resolutionCodeId) && (issue.resolutionCodeId > 0))
                {
                    // Each lookup is reloaded only when its ID changed and is positive, so
                    // updateHistory and the notifications see the new descriptions instead of the
                    // old navigation values.
                    issue.resolutionCode = db.resolutionCodes.Find(issue.resolutionCodeId);
                }
                //record other fields if changed
                if (issue.statusId != oldIssue.statusId && issue.statusId > 0)
                {
                    issue.status = db.issueStatus.Find(issue.statusId);
                }
                if (issue.priorityId != oldIssue.priorityId && issue.priorityId > 0)
                {
                    issue.priority = db.priorities.Find(issue.priorityId);
                }
                if (issue.impactId != oldIssue.impactId && issue.impactId > 0)
                {
                    issue.impact = db.impact.Find(issue.impactId);
                }
                if (issue.urgencyId != oldIssue.urgencyId && issue.urgencyId > 0)
                {
                    issue.urgency = db.urgency.Find(issue.urgencyId);
                }
                if (issue.categoryId != oldIssue.categoryId && issue.categoryId > 0)
                {
                    issue.category = db.categories.Find(issue.categoryId);
                }
                if (issue.subCategoryId != oldIssue.subCategoryId && issue.subCategoryId > 0)
                {
                    issue.subCategory = db.categories.Find(issue.subCategoryId);
                }
                if (issue.serviceTypeId != oldIssue.serviceTypeId && issue.serviceTypeId > 0)
                {
                    issue.serviceType = db.serviceTypes.Find(issue.serviceTypeId);
                }
                log.Debug("In IssueService.UpdateIssue. Going to call updateHistory");
                // Must come after the lookup refresh above, because the history entries print the
                // new code descriptions.
                updateHistory(oldIssue, issue, currentUserName);
                log.Debug("In IssueService.UpdateIssue. History updated");
                //get notification triggers
                IssueNotifications notif = new IssueNotifications();
                // The free-text "comments" form value is passed only to the update notification.
                string comments = coll["comments"];

                //check to see if closing the issue
                if (issue.statusId != oldIssue.statusId && issue.status.codeDesc.IndexOf("closed",StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The checkbox posts "true,false" when checked and "false" when not, so a
                    // Contains("true") test reads it.
                    var saveToKB = coll["SaveToKB"];
                    bool saveIssue = saveToKB.Contains("true");
                    log.Debug("In IssueService.UpdateIssue. Save to KB? = " + saveIssue.ToString());
                    if (saveIssue)
                    {
                        // addIssueToKB adds nothing when the ticket has no sub-category.
                        addIssueToKB(db, issue);
                    }
                    // Remembered so the assigned-ticket count can be reduced once the
                    // notifications are done.
                    closing = true;
                    log.Debug("In IssueService.UpdateIssue. Going to check and send Closed Issue notification");
                    notif.CheckAndSendClosedIssueNotif(issue, db, hostname);
                    log.Debug("In IssueService.UpdateIssue. Notifications sent off, if set");
                }
                else //otherwise raise update notification if set
                {
                    log.Debug("In IssueService.UpdateIssue. Going to check and send Updated Issue notification");
                    notif.CheckAndSendUpdatedIssueNotif(issue, db, hostname, currentUserId, comments);
                    log.Debug("In IssueService.UpdateIssue. Notifications sent off, if set");
                }
                //if assigned to value has changed, raise notification if set
                if (issue.assignedTo.HasValue && issue.assignedTo != oldIssue.assignedTo)
                {
                    // Runs when the ticket gets a new assignee. The procedure is given the new
                    // technician, 1 to add, and the previous technician, or 0 when the ticket was
                    // unassigned.
                    log.Debug("In IssueService.UpdateIssue. Ticket has been asssigned or re-assigned. Going to call UpdateTicketsAssigned with currentTechId " 
                        + issue.assignedTo + " and oldTechId " + oldIssue.assignedTo);
                    //update count of issues assigned to
                    db.Database.ExecuteSqlCommand("CALL UpdateTicketsAssigned(@currTechID, @numberToAdd, @oldTechId)", new MySqlParameter("currTechID", issue.assignedTo.Value),
                                                        new MySqlParameter("numberToAdd", 1), new MySqlParameter("oldTechId", oldIssue.assignedTo.GetValueOrDefault()));
                    log.Debug("In IssueService.UpdateIssue. Updated the number of tickets assigned to tech with id " + issue.assignedTo.Value);
                    // Reads the new assignee to get the address for the assignment mail.
                    var user = db.user.FirstOrDefault(u => u.userId == issue.assignedTo);
                    log.Debug("In IssueService.UpdateIssue. Checking and sending Assignment notification to tech at " + user.email);
                    notif.SendAssignmentEmail(issue, db, user.email, hostname);
                    log.Debug("In IssueService.UpdateIssue. Notification  sent off, if set");
                }

                //check if to update number of assigned_to issues for old tech in case of ticket closure
                if (closing && issue.assignedTo.HasValue)
                {
                    // On closure, the current assignee's count is adjusted with -1 and -1 is
                    // passed as the old technician. A ticket that is reassigned and closed in the
                    // same edit gets both procedure calls.
                    db.Database.ExecuteSqlCommand("CALL UpdateTicketsAssigned(@currTechID, @numberToAdd, @oldTechId)", new MySqlParameter("currTechID", issue.assignedTo.Value),
                                                        new MySqlParameter("numberToAdd", -1), new MySqlParameter("oldTechId", -1));
                }
               
                // The single save for all entity changes above; the procedure calls have already
                // run by this point.
                db.SaveChanges();
                log.Debug("In IssueService.UpdateIssue. All changes saved to DB");
            }
            catch (Exception e)
            {
                // Logs the message and inner exception, and the bare throw rethrows the exception
                // with its original stack trace.
                log.Debug("Error encountered in IssueService.UpdateIssue.  ");
                log.Debug(e.Message + "   " + e.InnerException);
                throw;
            }
        }

        //closes one or more issues from grid
        public void CloseIssue(string[] issueIds, string actualResDate, string resSummary, string addToKB, int resolutionCode, 
            string hostname, int currentUserId, string currentUserName)
        {
            // Closes the grid's selected tickets in one pass. It takes a snapshot of each ticket,
            // sets the closed status and resolution fields, writes history and optionally adds a
            // knowledge base article. Changes are saved once, and closed notifications go out only
            // for tickets whose status actually changed.
            log.Debug("In IssueService.CloseIssue. Starting....");
            MinoZoDB db = HelpdeskDBContext.Context;
            // The closed status is the first status whose description contains "Closed".
            IssueStatus CloseStatus = db.issueStatus.FirstOrDefault(s => s.codeDesc.Contains("Closed"));
            ICollection<Issue> issuesClosed = new List<Issue>();
            ResolutionCodes resCode = db.resolutionCodes.Find(resolutionCode);
            log.Debug("In IssueService.CloseIssue. Going to close issue with IDs " + issueIds);
            foreach (string issueId in issueIds)
            {
                int issueid = int.Parse(issueId);
                Issue issue = db.issues.Find(issueid);
                // The deep copy is taken before any field changes, so updateHistory can compare
                // the ticket's before and after values.
                Issue oldIssue = issue.DeepCopy();
                int oldStat = issue.statusId;
                issue.statusId = CloseStatus.ID;
                issue.status = CloseStatus;
                // The given date is combined with the current time of day. For example, a
                // date-only value at midnight closed at 14:30 becomes that date at 14:30; if the
                // text already contains a time, the current time is added on top of it.
                DateTime actDateTime = DateTime.Parse(actualResDate);
                TimeSpan time = DateTime.Now.TimeOfDay;
                actDateTime = actDateTime.Add(time);
                issue.actualResolutionDate = actDateTime;
                issue.resolutionSummary = resSummary;
                issue.resolutionCodeId = resolutionCode;
                issue.resolutionCode = resCode;
                issue.modifiedBy = currentUserId;
                issue.modifiedOn = DateTime.Now;
                //update history
                updateHistory(oldIssue, issue, currentUserName);
                log.Debug("In IssueService.CloseIssue. History updated for issue with ID " + issueid);
                // bool.Parse accepts "true" or "false" in any case and throws FormatException for
                // other text.
                if (bool.Parse(addToKB))
                {
                    addIssueToKB(db, issue);
                    log.Debug("In IssueService.CloseIssue. Issue added to KB");
                }
                //get issue IDs whose status changed
                if (issue.statusId != oldStat)
                {
                    issuesClosed.Add(issue);
                }
            }
            db.SaveChanges();
            //now send off notifications as required, only for issues whose status have changed
            IssueNotifications notif = new IssueNotifications();
            // One call covers all the tickets that changed status, after they are saved.
            notif.CheckAndSendClosedIssueNotif(issuesClosed.ToArray(), db, hostname);
            log.Debug("In IssueService.CloseIssue. Notifications sent off for " + issuesClosed.Count() + " issues");
        }

        //assign one or more issues from grid
        public void AssignIssues(string[] issueIds, string assignTo, string hostname, int currentUserId)
        {
            // Assigns each selected ticket to the technician with the given username. For every
            // ticket it sets the assignee and times, appends a system line to the history and
            // sends the assignment mail inside the loop. All entity changes are saved once at the
            // end.
            log.Debug("In IssueService.AssignIssue. Starting....");
            try
            {
                log.Debug("In IssueService.AssignIssue. Going to assign issues with IDs " + issueIds + " to " + assignTo);
                MinoZoDB db = HelpdeskDBContext.Context;
                var tech = db.user.FirstOrDefault(u => u.userName == assignTo);
                foreach (string issueId in issueIds)
                {
                    int issueid = int.Parse(issueId);
                    Issue issue = db.issues.Find(issueid);
                    issue.assignedTo = tech.userId;
                    issue.assignedDate = DateTime.Now;
                    issue.modifiedBy = currentUserId;
                    issue.modifiedOn = DateTime.Now;
                    // The history line names the new assignee and the acting user, looked up by
                    // currentUserId, with the time in the short "g" format.
                    string assnInfo = new StringBuilder("\n Comment added by System on : ")
                                        .Append(DateTime.Now.ToString("g", DateTimeFormatInfo.CurrentInfo))
                                        .Append(" \n Request has been assigned to ").Append(assignTo).Append(" by ").Append(db.user.Find(currentUserId).userName).ToString();
                    issue.historyInfo = issue.historyInfo + assnInfo;
                    //raise notification
                    new IssueNotifications().SendAssignmentEmail(issue, db, tech.email, hostname);
                    log.Debug("In IssueService.AssignIssue. Assignment notifications sent off");
                }
                db.SaveChanges();
                log.Debug("In IssueService.AssignIssue. All changes saved ");
            }
            catch
            {
                // Rethrows unchanged, so callers receive the original exception.
                throw;
            }
        }

        /// <summary>
        /// Whether the user may see the ticket, as the Edit pages filter tickets: a client only the tickets identified by them,
        /// a technician who is no manager only their own, unassigned ones or those assigned to them, unless all tickets are shown to technicians.
        /// </summary>
        public bool MaySee(Issue issue, IPrincipal user)
        {
            // A missing ticket is never visible.
            if (issue == null)
                return false;
            // The account is resolved from the identity name; First throws when no user has that
            // name.
            int userId = HelpdeskDBContext.Context.user.First(u => u.userName == user.Identity.Name).userId;
            // The client role is checked first, so a user who is both client and technician gets
            // the client rule, matching the order used in GetData.
            if (user.IsInRole("client"))
                return issue.identifiedBy == userId;
            if (user.IsInRole("technician") && !user.IsInRole("manager") && !CustomizationLoader.Customization.displayAllTicketsToTech)
                return issue.identifiedBy == userId || issue.assignedTo == null || issue.assignedTo == userId;
            return true;
        }

        /// <summary>
        /// The issue fields that the ticket form posts; only technicians and managers assign the ticket.
        /// </summary>
        public static string[] FormFields(IPrincipal user)
        {
            // A client receives 21 field names; a technician or manager also receives assignedTo,
            // for 22.
            string fields = "issueSummary,issueDesc,identifiedBy,identifiedDate,targetResolutionDate,clientId,relatedProject,statusId,priorityId,impactId,urgencyId,"
                + "serviceTypeId,categoryId,subCategoryId,ccEmailList,requestCost,approvedBy,approvedDate,resolutionCodeId,resolutionSummary,actualResolutionDate";
            // The comma list is split into single names, so an added field must not contain a
            // comma or surrounding spaces.
            return (user.IsInRole("technician") || user.IsInRole("manager") ? fields + ",assignedTo" : fields).Split(',');
        }
        #endregion

       #region Helper Methods
        /// <summary>
        /// Adds each non-empty uploaded file to the issue as an attachment entity, held in memory
        /// and added to the context; nothing is saved here. A new issue (ID 0) first gets an empty
        /// attachments list.
        /// </summary>
        private void addAttachments(Issue issue, MinoZoDB db, HttpRequestBase Request)
        {
            if (issue.ID == 0)
            {
                issue.attachments = new List<Domain.Entities.Issues.Attachment>();
            }

            //update attachments if any
            foreach (string file in Request.Files)
            {
                // Enumerating Request.Files yields the form input names, which are then used to
                // fetch each posted file.
                HttpPostedFileBase fileDetail = Request.Files[file];
                if (fileDetail.ContentLength > 0)
                {
                    Domain.Entities.Issues.Attachment theAttach = new Domain.Entities.Issues.Attachment();
                    // Keeps only the text after the last backslash, so "C:\docs\a.pdf" becomes
                    // "a.pdf"; a name without a backslash gives LastIndexOf -1, plus 1 is 0, and
                    // the whole name is kept.
                    theAttach.attachFilename = fileDetail.FileName.Substring(fileDetail.FileName.LastIndexOf("\\") + 1);
                    theAttach.attachMimetype = fileDetail.ContentType;
                    var inBytes = new MemoryStream();
                    // The whole upload is copied into memory and stored as the attachment's byte
                    // array.
                    fileDetail.InputStream.CopyTo(inBytes);
                    var bytes = inBytes.ToArray();
                    theAttach.attachment = bytes;
                    theAttach.issue = issue;
                    issue.attachments.Add(theAttach);
                    db.attachments.Add(theAttach);
                }
            }

        }

        /// <summary>
        /// Stores the posted custom field values for record id in table tName. Every form key
        /// containing "custom_field." names a column once that text is removed, for example
        /// "custom_field.Region" gives "Region". An existing data row is updated; otherwise one is
        /// created from the field definition. An empty value for a required field is replaced by
        /// the field's default. Saving is left to the calling method.
        /// </summary>
        private void UpdateCustomFieldData(FormCollection coll, int id, MinoZoDB db, string tName)
        {
            //get the column names and search for those starting with column_name 
            log.Debug("In IssueService.UpdateCustomFieldData. Starting...");
            //create dictionary of column name and column value
            Dictionary<string, string> customFDict = coll.AllKeys.Where(s => s.Contains("custom_field.")).ToDictionary(s => s, s=> coll[s]);
            foreach (var kv in customFDict)
            {
                string myfieldname = kv.Key.Replace("custom_field.", "");
                string myvalue = kv.Value;
     
                // An existing value is matched by record ID, table name and column name together.
                var customFieldCol = db.customFieldData.Include("custom_field").FirstOrDefault(d => d.referencedTableID == id && d.custom_field.tableName == tName && d.custom_field.columnName == myfieldname);

                if (customFieldCol == null)
                {
                    // The field definition supplies the required flag, default value, editor type
                    // and column ID for the new row.
                    var customField = db.customFields.FirstOrDefault(f => f.columnName == myfieldname && f.tableName == tName);
                    if (customField.required)
                    {
                        if (myvalue == null || myvalue == "")
                        {
                            myvalue = customField.defaultValue;
                        }
                    }
                    //end if
                    customFieldCol = new CustomFieldData
                    {
                        referencedTableID = id,
                        dataValue = (customField.columnEditorType.Contains("Checkbox") && myvalue.Contains("true,false")) ? "true" : myvalue,
                        tableName = tName,
                        customColumnID = customField.ID
                    };
                    // Added to the context only; the calling method saves it.
                    db.customFieldData.Add(customFieldCol);
                }
                else
                {
                    if (customFieldCol.custom_field.required)
                    {
                        if (myvalue == null || myvalue == "")
                        {
                            // continue skips the assignment below, so the default is not
                            // overwritten by the empty posted value.
                            customFieldCol.dataValue = customFieldCol.custom_field.defaultValue;
                            continue;
                        }
                    }
                    //end if
                    customFieldCol.dataValue = myvalue.Contains("true,false") ? "true" : myvalue;
                }
            }
            //end foreach
        }
        
        /// <summary>
        /// Builds an HTML knowledge base article from the issue description, the progress comments
        /// (oldest first) and the resolution summary. It adds the article to the context as
        /// approved and visible to both admin and end users, with the issue's category and
        /// sub-category and the last modifier as author. categoryId and modifiedBy must have
        /// values, because .Value on an empty nullable throws InvalidOperationException. Saving is
        /// left to the calling method.
        /// </summary>
        private void addIssueToKB(MinoZoDB db, Issue issue)
        {
            // a knowledge base article needs a sub-category
            if (!issue.subCategoryId.HasValue)
                return;
            StringBuilder kbDetails = new StringBuilder();
            kbDetails.Append("<p><b>Description : </b>").Append(issue.issueDesc).Append(Environment.NewLine).Append("</p><p><b>Progress Details:</b><br/>");
            // Ordering by commentedOn lists the comments in the order they were made, whatever
            // order the collection holds.
            foreach (var progress in issue.progress.OrderBy(p => p.commentedOn))
            {
                kbDetails.Append("Comment Added By : ").Append(progress.commentByUsername).Append(" on ").AppendLine(progress.commentedOn.ToString())
                        .Append("<br/>").Append(progress.progressComments).AppendLine("<br/>");
            }
            // The resolution section closes the progress paragraph that was opened after the
            // description.
            kbDetails.Append("</p><p><b>Resolution: </b>").Append(issue.resolutionSummary).Append("</p>");

            //save to knowledge base
            db.knowledgeBase.Add(new Helpdesk.Domain.Entities.KB.KnowledgeBase
            {
                ID = 0,
                adminKB = true,
                endUserKB = true,
                categoryId = issue.categoryId.Value,
                subCategoryId = issue.subCategoryId.Value,
                createdBy = issue.modifiedBy.Value,
                createdOn = DateTime.Now,
                numberOfViews = 0,
                approved = true,
                title = issue.issueSummary,
                details = kbDetails.ToString(),
                averageRating = 0m,
                totalRaters = 0,
                rating = 0
            });
        }
        #endregion
    }
}
