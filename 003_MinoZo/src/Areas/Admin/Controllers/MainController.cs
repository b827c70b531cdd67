/*
 * Admin landing page. Index lists every lookup group from the shared context, and GetLookupIcon
 * streams a lookup list entry's stored icon bytes with its saved MIME type and file name. Output
 * is cached for 30 seconds per parameter set and cookie.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 30, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class MainController : AdminController
    {
        // GET: Admin/Main
        public ActionResult Index()
        {
            var db = HelpdeskDBContext.Context;
            return View(db.lookupGrps.ToList());
        }


        public FileContentResult GetLookupIcon(int id)
        {
            var db = HelpdeskDBContext.Context;
            LookupList item = db.lookupLists.Find(id);
            return File(item.iconFile, item.mimetype, item.iconName);
        }
    }
}
