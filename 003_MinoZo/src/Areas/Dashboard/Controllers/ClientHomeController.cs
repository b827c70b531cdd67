/*
 * Serves the client dashboard and its partial views: a ticket summary from a stored procedure,
 * current web notifications, the five newest end-user knowledge base articles, and detail views
 * for a single notification or article. The detail actions repeat the list filters, so an ID
 * outside what the lists show yields a null model.
 */
using Helpdesk.WebUI.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities.KB;
using Helpdesk.Domain;
using Helpdesk.Domain.Entities.Security;
using System.Data.Entity;
using Helpdesk.WebUI.Areas.Reports.Models;
using MySql.Data.MySqlClient;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Dashboard.Controllers
{
    /// <summary>
    /// Responses are cached for ten seconds per parameter set and per Cookie header, so users with
    /// different cookies do not share a cached copy.
    /// </summary>
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]    
    public class ClientHomeController : Helpdesk.WebUI.Controllers.CalvivelBaseController
    {
         [Authorize(Roles = "client")]
        public ActionResult Index()
        {
            return View();
        }

        [Authorize(Roles = "client")]
        public PartialViewResult SummaryReport(String ticketType)
        {

            var db = Domain.Entities.HelpdeskDBContext.Context;           
            // Assumes the signed-in name matches a user row; that userId scopes the summary to
            // this user.
            int userid = db.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;            
            MySqlParameter userparam = new MySqlParameter("userId", userid);
            MySqlParameter tickettypeparam = new MySqlParameter("ticketType", ticketType);
                        
            ViewBag.ticketType = ticketType;
            // Only the first row of the procedure's result is used, and the model is null if it
            // returns none.
            var model = db.Database.SqlQuery<IssueSummaryRptViewModel>("CALL GetIssueSummaryForUser(@userId, @ticketType)", userparam, tickettypeparam)
                .FirstOrDefault();
                        
            return PartialView("SummaryReport", model);

        }

        public PartialViewResult ShowNotifications()
        {
            var db = Domain.Entities.HelpdeskDBContext.Context;
            // A null expiryDate means the notice never expires; the query runs only when the view
            // enumerates it.
            IEnumerable<Notification> nl =
                db.notification.Where(n => n.notifType == "web" &&
                n.publishOnClientSite == true &&
                n.startDate <= DateTime.Now &&
                (n.expiryDate == null || n.expiryDate >= DateTime.Now));

            return PartialView("ShowNotifications", nl);
        }

        public PartialViewResult LatestKB()
        {
            var db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;
            // Newest first, limited to five articles.
            IEnumerable<KnowledgeBase> kbs = db.knowledgeBase.Where(kbase => kbase.endUserKB == true).OrderByDescending(
                k=> k.createdOn).Take(5);
            return PartialView(kbs);

        } 

        [HttpPost]
        public ActionResult NotifDetails(int id)
        {
            var db = Domain.Entities.HelpdeskDBContext.Context;
            Notification notif = db.notification.FirstOrDefault(n => n.ID == id &&
                n.notifType == "web" &&
                n.publishOnClientSite == true &&
                n.startDate <= DateTime.Now &&
                (n.expiryDate == null || n.expiryDate >= DateTime.Now));
            return PartialView("NotifDetails", notif);
        }

        [Authorize(Roles = "client")]
        [HttpPost]
        public ActionResult KBDetails(int id)
        {
            var db = Domain.Entities.HelpdeskDBContext.Context;
            KnowledgeBase kb = db.knowledgeBase.FirstOrDefault(k => k.ID == id && k.endUserKB == true);
            return PartialView("KBDetails", kb);
        }


    }

}
