/*
 * Runs the FAQ category grid. GetData returns filtered, sorted, paged categories as grid JSON with
 * ID and description cells, and Edit adds or updates a category from the posted oper, id and
 * categoryDesc fields. Both use the shared HelpdeskDBContext.Context, the Admin role is required,
 * and output caching is set to 600 seconds per parameter set and cookie.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Models;
using Helpdesk.WebUI.Models.SearchGrid;
using System.Data.Entity;
using System.Linq;
using Helpdesk.Domain.Entities.FAQ;


namespace Helpdesk.WebUI.Areas.Admin.Controllers
{

    [OutputCache(Duration = 600, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = DefaultRole.Admin)]
    public class FAQCategoryController : Controller
    {

        public ActionResult Index()
        {
            return View();
        }


        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {

            var context = HelpdeskDBContext.Context;
            var faqCategory = from c in context.faqCategory
                              select c;

            IQueryable<FAQCategory> request = faqCategory;
            request = request.SetWhereAndOrder(filters, _search, sidx, sord);
     
            int pageIndex = page - 1;
            int totalCount = request.Count();
            // With 0 matches, totalPages is 0 and Skip/Take yields an empty rows array.
            int totalPages = (int)Math.Ceiling((float)totalCount / (float)rows);
            request = request.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total = totalPages,
                page,
                records = totalCount,
                rows = (from m in request.ToList<FAQCategory>()
                        select new
                        {
                            ID = m.ID,
                            cell = new string[] {
                                    m.ID.ToString(),                                                                              
                                    m.categoryDesc
                                    }
                        }).ToArray()
            };

            return Json(jsonData);



        }


        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var context = HelpdeskDBContext.Context;

            // Only add and edit are handled; any other oper leaves the context unchanged before
            // SaveChanges.
            string operation = collection["oper"];
            if (operation == "add")
            {

                // ID 0 marks a new entity, and the posted categoryDesc is stored as given,
                // including null if the field is missing.
                var category = new FAQCategory
                {
                    categoryDesc = collection["categoryDesc"],                   
                    ID = 0
                };

                context.faqCategory.Add(category);
            }
            else if (operation == "edit")
            {
                // A nonexistent id makes Find return null, and the assignment below then throws.
                var category = context.faqCategory.Find(id);
                category.categoryDesc = collection["categoryDesc"];                
            }
           
            context.SaveChanges();
            // Redirects to Index after saving, whatever the operation.
            return RedirectToAction("Index");


        }

        
    }






}
