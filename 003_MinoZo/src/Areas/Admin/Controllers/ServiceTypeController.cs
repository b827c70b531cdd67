/*
 * Backs the admin grid for service types, whose only editable field is codeDesc. GetData filters,
 * sorts and pages service types into JSON rows of id and codeDesc. Edit adds or updates one
 * service type, chosen by the "oper" form field, saves through HelpdeskDBContext.Context and
 * redirects to Index.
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
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class ServiceTypeController : AdminController
    {
        public ViewResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            IQueryable<ServiceType> serviceTypes = context.serviceTypes.AsQueryable<ServiceType>();
            // Search filters and sort column are applied before the count, so totals match what
            // the grid can page through.
            serviceTypes = LinqExtensions.SetWhereAndOrder(serviceTypes, filters, _search, sidx, sord);
            int pageIndex = page - 1;
            int totalRecord = serviceTypes.Count();
            // The page count rounds up; for example 12 types at 5 rows gives ceil(2.4) = 3 pages.
            var total = (int)Math.Ceiling((float)totalRecord / (float)rows);

            // page is 1-based, so page 3 with 5 rows skips 10 types and returns the last 2.
            serviceTypes = serviceTypes.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total, page, records = totalRecord,
                rows = (
                    from s in serviceTypes.ToList()
                    select new
                    {
                        id = s.ID,
                        cell = new[] { s.ID.ToString(),
                            s.codeDesc}
                    }).ToArray()
            };
            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var _dbContext = HelpdeskDBContext.Context;
            string operation = collection["oper"];

            // "add" inserts a new row with ID 0, "edit" changes an existing one, and any other
            // value adds nothing.
            if (operation == "add")
            {                
                ServiceType serviceType = new ServiceType
                {
                    codeDesc = collection["codeDesc"],
                    ID = 0
                };
                _dbContext.serviceTypes.Add(serviceType);
            }
            else if (operation == "edit")
            {
                // Find returns null for a null or unknown id, and the assignment below then
                // throws.
                ServiceType serviceType = _dbContext.serviceTypes.Find(id);
                serviceType.codeDesc = collection["codeDesc"];
            }
            // One SaveChanges commits whichever change was made; the redirect follows either way.
            _dbContext.SaveChanges();
            return RedirectToAction("Index");            
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
