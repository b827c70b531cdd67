/*
 * Backs the admin grid for resolution codes. GetData returns a filtered, sorted page as JSON rows
 * of id and codeDesc, and Edit adds or renames a code according to the posted "oper" field. Both
 * go through HelpdeskDBContext.Context. Like PersonnelGroupController, it derives from Controller
 * rather than AdminController.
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
    public class ResolutionCodeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            IQueryable<ResolutionCodes> resolutionCodes = context.resolutionCodes.AsQueryable<ResolutionCodes>();
            // Filters and sort order are applied before counting and paging.
            resolutionCodes = LinqExtensions.SetWhereAndOrder(resolutionCodes, filters, _search, sidx, sord);
            int pageIndex = page - 1;
            int totalRecord = resolutionCodes.Count();
            // The page count rounds up; for example 11 codes at 10 rows gives 2 pages, and the
            // last page holds one row.
            var total = (int)Math.Ceiling((float)totalRecord / (float)rows);

            // Skip uses the 0-based pageIndex, so page 2 with 10 rows starts at the 11th code.
            resolutionCodes = resolutionCodes.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total, page, records = totalRecord,
                rows = (
                    from r in resolutionCodes.ToList()
                    select new
                    {
                        id = r.ID,
                        cell = new[] { r.ID.ToString(),
                            r.codeDesc}
                    }).ToArray()
            };
            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var _dbContext = HelpdeskDBContext.Context;
            string operation = collection["oper"];
            
            if (operation == "add")
            {
                // The new row starts with ID 0, and only codeDesc is taken from the form.
                ResolutionCodes res = new ResolutionCodes
                {
                    codeDesc = collection["codeDesc"],
                    
                    ID = 0
                };
                _dbContext.resolutionCodes.Add(res);
            }
            else if (operation == "edit")
            {
                // Find with a null or unknown id returns null, and the assignment below then
                // throws.
                ResolutionCodes res = _dbContext.resolutionCodes.Find(id);
                res.codeDesc = collection["codeDesc"];
            }

            // Commits the single add or edit; other oper values leave nothing to save.
            _dbContext.SaveChanges();
            return RedirectToAction("Index");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
