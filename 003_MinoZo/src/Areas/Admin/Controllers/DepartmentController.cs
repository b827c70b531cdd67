/*
 * Backs the department grid. GetData returns filtered, sorted pages of departments as grid JSON,
 * and Edit applies add or edit operations posted from the grid, told apart by the oper form field.
 * Both use the shared HelpdeskDBContext.Context, the Admin role is required, and output caching is
 * set to 60 seconds per parameter set and cookie.
 */
using System;
using System.Web;
using System.Linq;
using System.Web.Mvc;


using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [Authorize(Roles = DefaultRole.Admin)]
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class DepartmentController : Controller
    {
        public ViewResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            var context = HelpdeskDBContext.Context;
            var depts = from o in context.departments
                        select o;

            IQueryable<Department> request = depts.AsQueryable<Department>();
            // filtering search and filter while grid load
            request = request.SetWhereAndOrder(filters, _search, sidx, sord);  


            int pageIndex = page - 1;
            int totalCount = request.Count();
            // Page is 1-based, so page 2 with rows 20 skips 20 records and totalPages rounds any
            // partial last page up.
            int totalPages = (int)Math.Ceiling((float)totalCount / (float)rows);
            request = request.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total = totalPages,
                page,
                records = totalCount,
                rows = (from m in request.ToList<Department>()
                        select new
                        {
                            ID = m.ID,
                            cell = new string[] {
                            m.ID.ToString(),
                            m.deptName,
                            m.location, }
                        }).ToArray()
            };

            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {            
            var context = HelpdeskDBContext.Context; 
           

            // Any oper value other than add or edit changes nothing, though SaveChanges still
            // runs.
            string operation = collection["oper"];
            if (operation == "add")
            {
                
                // Builds the new department from the posted deptName and location fields, with ID
                // set to 0 for the insert.
                var department = new Department
                {
                    location = collection["location"],
                    deptName = collection["deptName"],
                    ID = 0
                };

                context.departments.Add(department);
            }
            else if (operation == "edit")
            {
                // An id with no matching department makes Find return null, and the next line then
                // throws NullReferenceException.
                var department = context.departments.Find(id);
                department.deptName = collection["deptName"];
                department.location = collection["location"];
            }

            context.SaveChanges();

            return RedirectToAction("Index");
        }

        /// <summary>
        /// Only defers to the base controller; the shared context is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {   
            base.Dispose(disposing);
        }
    }
}
