/*
 * Lets admins list, add and edit client records (name, location, contact person, email, phone)
 * through a grid. GetData filters and sorts clients with the grid's parameters, counts the
 * matches, takes the requested 1-based page and returns JSON rows. Edit reads the grid's form post
 * and, by its "oper" field, either adds a client or overwrites an existing one's fields, saving
 * both cases with one SaveChanges call. Results are cached for 10 seconds, varied by every
 * parameter and by the Cookie header.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using Helpdesk.Domain;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class ClientController : AdminController
    {
        //
        // GET: /Admin/Client/

        public ViewResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(
              string sidx
            , string sord
            , int page
            , int rows
            , bool _search
            , string filters)
        {
            //Get data from context
            MinoZoDB context = HelpdeskDBContext.Context;
            var cQuery = context.clients.AsQueryable();

            //Set filter and order
            cQuery = cQuery.SetWhereAndOrder(filters, _search, sidx, sord);

            //If filters does not match any record, do no destroy the query
            int pageIndex = page - 1;
            var count = cQuery.Count();
            // The count is taken before paging, so 45 matching clients at 20 rows report 45
            // records over 3 pages.
            var totalPages = (int)Math.Ceiling(((float)count / (float)rows));
            cQuery = cQuery.Skip(pageIndex * rows).Take(rows);

            //Get page
            var gridData = new
            {
                total = totalPages,
                page = page,
                records = count,
                rows = (from cl in cQuery.ToList()
                        select new
                        {
                            // The cell array order (ID, name, location, contact person, email,
                            // phone) has to match the grid's column order.
                            id = cl.ID,
                            cell = new string[] { 
                            cl.ID.ToString(), cl.clientName, cl.clientLocation, cl.clientContactPers, cl.clientEmail, cl.clientPhoneNum
                        }
                        })
                        .ToArray()
            };

            return Json(gridData);
        }
        
        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            string op = collection["oper"];

            // A new client takes all five fields straight from the form, with ID set to 0 for the
            // new row.
            if (op == "add")
            {
                Client client = new Client()
                {
                    clientName = collection["clientName"],
                    clientPhoneNum = collection["clientPhoneNum"],
                    clientLocation = collection["clientLocation"],
                    clientEmail = collection["clientEmail"],
                    clientContactPers = collection["clientContactPers"],
                    ID = 0
                };
                context.clients.Add(client);
            }
            else if (op == "edit")
            {
                // Every field is overwritten from the form, so a field missing from the post
                // becomes null.
                Client client = context.clients.Find(id);
                client.clientName = collection["clientName"];
                client.clientPhoneNum = collection["clientPhoneNum"];
                client.clientLocation = collection["clientLocation"];
                client.clientEmail = collection["clientEmail"];
                client.clientContactPers = collection["clientContactPers"];
            }
            // Only add or edit stages a change, so any other oper value saves nothing and still
            // redirects to Index.
            context.SaveChanges();
            return RedirectToAction("Index");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
