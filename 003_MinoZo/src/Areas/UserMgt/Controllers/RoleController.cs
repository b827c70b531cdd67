/*
 * Serves role administration to users in the manager or admin roles. Index returns the page view,
 * GetData answers posted grid requests with one page of roles, and Edit adds or renames a role
 * from posted form fields. GetData applies SetWhereAndOrder before counting, so the paging figures
 * describe the filtered set. Both actions use the shared HelpdeskDBContext.Context.
 */
using Helpdesk.WebUI.Areas.Admin.Controllers;
using System.Web.Mvc;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.WebUI.Models.SearchGrid;
using System.Linq;
using System;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.UserMgt.Controllers
{
    [Authorize(Roles="manager, admin")]
    public class RoleController : AdminController
    {
        public ViewResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {

            MinoZoDB DB = HelpdeskDBContext.Context;

            IQueryable<CalvivelRole> result = DB.role.AsQueryable();

            result = result.SetWhereAndOrder(filters, _search, sidx, sord);

            int pageIndex = page - 1;
            int totalRecords = result.Count();
            // The client sends one-based page numbers; for example, 25 matching roles at 10 rows
            // give 3 pages, and page 2 skips 10 and takes 10.
            int total = (int)Math.Ceiling((float)totalRecords / (float)rows);
            result = result.Skip(pageIndex * rows).Take(rows);



            var jsonData = new
            {
                total,
                page,
                records = totalRecords,
                rows = (from r in result.ToList()
                        select new
                        {
                            // Each row sends the key as id and a cell array holding the id text
                            // and the name, in column order.
                            id = r.roleId,
                            cell = new string[] {   r.roleId.ToString(), 
                                                    r.roleName
                            }
                        }).ToArray()
            };

            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {

            MinoZoDB DB = HelpdeskDBContext.Context;

            string oper = collection["oper"];

            // Any oper value other than add or edit changes nothing before SaveChanges runs.
            if (oper == "add")
            {
                //insert

                CalvivelRole role = new CalvivelRole
                {
                    roleId = 0,
                    roleName = collection["roleName"]
                };

                DB.role.Add(role);
            }
            else
                if (oper == "edit")
                {
                    //update
                    var role = DB.role.Find(id);
                    // An unknown id returns not found before any save.
                    if (role == null)
                        return HttpNotFound();
                    role.roleName = collection["roleName"];
                }

            DB.SaveChanges();

            return RedirectToAction("Index");
        }
    }
}
