/*
 * Backs the admin grid for projects, each tied to a client by clientID. GetData returns a
 * filtered, sorted page that includes the client name and dates formatted as dd/MM/yyyy. Edit
 * parses the posted fields, reading dates in the en-GB culture, to add or update a project through
 * HelpdeskDBContext.Context. The grid's date format and the parse culture must stay in step for
 * dates to round-trip.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;
using System.Globalization;


namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class ProjectController : AdminController
    {
        public ViewResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            IQueryable<Project> projects = context.projects.AsQueryable<Project>();
            // Filtering and ordering are applied before Count, so paging reflects the filtered
            // set.
            projects = LinqExtensions.SetWhereAndOrder(projects, filters, _search, sidx, sord);
            int pageIndex = page - 1;
            int totalRecord = projects.Count();
            // For example, 25 projects at 10 rows gives ceil(2.5) = 3 pages.
            var total = (int)Math.Ceiling((float)totalRecord / (float)rows);

            projects = projects.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total, page, records = totalRecord,
                rows = (
                    from p in projects.ToList()
                    select new
                    {
                        // Each row reads the related client's name, and the order of the cell
                        // array must match the grid columns.
                        id = p.ID,
                        cell = new[] { p.ID.ToString(),
                            p.projectCode,
                            p.projectName,
                            p.projectDesc,
                            p.clientID.ToString(),
                            p.client.clientName,
                            p.startDate == null? null : p.startDate.Value.ToString("dd/MM/yyyy"),
                            p.endDate == null? null : p.endDate.Value.ToString("dd/MM/yyyy")
                        }
                    }).ToArray()
            };
            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var _dbContext = HelpdeskDBContext.Context;
            string operation = collection["oper"];
            // en-GB reads day before month, matching the dd/MM/yyyy text that GetData sends, so
            // day and month are not swapped.
            CultureInfo UK = new CultureInfo("en-GB");

            // An empty field clears the date; a missing field is null rather than "", so it
            // reaches DateTime.Parse, which throws.
            DateTime? endDate = collection["endDate"] != "" ?
                (DateTime?)DateTime.Parse(collection["endDate"], UK.DateTimeFormat) : null;
            DateTime? startDate = collection["startDate"] != "" ?
                (DateTime?)DateTime.Parse(collection["startDate"], UK.DateTimeFormat) : null;
            
            if (operation == "add")
            {
                // clientID must parse as an int; int.Parse throws on an empty or missing value.
                Project project = new Project
                        {
                            projectCode = collection["projectCode"],
                            projectName = collection["projectName"],
                            projectDesc = collection["projectDesc"],
                            clientID = int.Parse(collection["clientID"]),
                            endDate = endDate,
                            startDate = startDate,
                            ID = 0
                        };
                _dbContext.projects.Add(project);
            }
            else if (operation == "edit")
            {
                // Find returns null for an unknown id, and the assignments below then throw.
                Project project = _dbContext.projects.Find(id);
                project.projectCode = collection["projectCode"];
                project.projectName = collection["projectName"];
                project.projectDesc = collection["projectDesc"];
                project.clientID = int.Parse(collection["clientID"]);
                project.endDate = endDate;
                project.startDate = startDate;
            }

            // Both dates are parsed before the operation check, so a bad date stops an add and an
            // edit alike.
            _dbContext.SaveChanges();
            return RedirectToAction("Index");            
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
