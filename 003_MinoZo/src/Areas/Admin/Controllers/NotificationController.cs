/*
 * Serves the admin grid and the create and edit forms for notifications. GetData filters, sorts
 * and pages the notification set into JSON rows. Create and Edit show a NotificationViewModel in
 * the "Create" partial. Their POST versions save through HelpdeskDBContext.Context and rewrite "A
 * href" links in the detail HTML so those links open in a new window.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Areas.Admin.Models;
using Helpdesk.WebUI.Models.SearchGrid;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
   public  class NotificationController : AdminController
   {
       public ActionResult Index()
       {
           return View();
       }

       [HttpPost]
       public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
       {
           MinoZoDB context = HelpdeskDBContext.Context;
           IQueryable<Notification> notifications = context.notification.AsQueryable<Notification>();
           // Filtering and sorting are applied before counting, so the record count and page count
           // reflect the filtered set.
           notifications = LinqExtensions.SetWhereAndOrder(notifications, filters, _search, sidx, sord);
           int pageIndex = page - 1;
           int totalRecord = notifications.Count();
           // The page count rounds up; for example 45 records at 10 rows gives ceil(4.5) = 5.
           var total = (int)Math.Ceiling((float)totalRecord / (float)rows);

           // page is 1-based, so page 3 with 10 rows skips 20 records and takes the next 10.
           notifications = notifications.Skip(pageIndex * rows).Take(rows);
          
           var jsonData = new
           {
               total, page, records = totalRecord,
               rows = (
                   from n in notifications.ToList()
                   select new
                   {
                       // Each row carries its id and a cell array in grid column order; a summary
                       // longer than 200 characters becomes its first 200 plus "...", and missing
                       // dates are sent as null.
                       id = n.ID,
                       cell = new[] { n.ID.ToString(),
                           n.name,
                           n.summary.Length > 200? n.summary.Substring(0,200) + "..." : n.summary,
                           n.notifType,
                           n.startDate == null? null : n.startDate.Value.ToString("yy-MM-dd"),
                           n.expiryDate == null? null : n.expiryDate.Value.ToString("yy-MM-dd"),
                           n.publishOnClientSite.ToString()
                       }
                   }).ToArray()
           };
           return Json(jsonData); 
    
       }

       [HttpGet]
       public ActionResult Create()
       {
           NotificationViewModel model = new NotificationViewModel("Create");
           return PartialView(model);
       }

       /// <summary>
       /// ValidateInput(false) lets the HTML in detail pass request validation.
       /// </summary>
       [HttpPost]
       [ValidateInput(false)]
       public ActionResult Create(Notification notif)
       {
           if (ModelState.IsValid)
           {
               var _dbcontext = HelpdeskDBContext.Context;
               try
               {
                   // Only the exact-case text "A href" is rewritten to add target='_blank'; "a
                   // href" is left unchanged.
                   if (notif.detail.Contains("A href"))
                   {
                       notif.detail = notif.detail.Replace("A href", "A target='_blank' href");
                   }
                   _dbcontext.notification.Add(notif);
                   _dbcontext.SaveChanges();
                   return RedirectToAction("Index");
               }
               catch
               {
                   throw;
               }

           }
           // Invalid input re-renders the partial with a new "Create" model rather than the posted
           // notif.
           NotificationViewModel model = new NotificationViewModel("Create");
           return PartialView(model);
       }

       [HttpGet]
       public ActionResult Edit(int id)
       {
           NotificationViewModel model = new NotificationViewModel(id, "Edit");
           return PartialView("Create", model);
       }

       [HttpPost]
       [ValidateInput(false)]
       public ActionResult Edit(int id, Notification notif)
       {
           var _dbcontext = HelpdeskDBContext.Context;
           // FirstOrDefault yields null when no notification has this id.
           Notification notification = _dbcontext.notification.Where(n => n.ID == id).FirstOrDefault();
           if (ModelState.IsValid)
           {
               try
               {                   
                   // UpdateModel copies the posted values with the "notif" prefix onto the tracked
                   // entity, so SaveChanges writes them.
                   UpdateModel(notification, "notif");
                   if (notification.detail.Contains("A href"))
                   {
                       notification.detail = notification.detail.Replace("A href", "A target='_blank' href");
                   }
                   _dbcontext.SaveChanges();
                  
                   return RedirectToAction("Index");
               }
               catch
               {
                   throw;
               }
           }
           // An invalid edit rebuilds the model from the posted notif, so the form shows what was
           // entered.
           NotificationViewModel model = new NotificationViewModel(notif, "Edit");            
           return PartialView("Create", model);
       }
   }
}
