/*
 * Serves the admin screens for custom field definitions: an index page, a paged JSON feed for a
 * grid, create and edit forms rendered as partial views, and a duplicate-name check. Every action
 * reads and writes through the shared HelpdeskDBContext.Context. Create and Edit both store a
 * columnName built from the posted display name, with each whitespace run turned into one
 * underscore. CheckDuplicateColumnName applies the same rule, so its answer matches what a save
 * would store.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Helpers;
using System.Data.Entity;
using Helpdesk.WebUI.Models;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Areas.Admin.Models;
using Helpdesk.Domain.Entities.Customization;
using System.Text.RegularExpressions;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{    
    /// <summary>
    /// Only the Admin role reaches these actions, and output caching is set to 10 seconds per
    /// parameter set and Cookie header.
    /// </summary>
    [Authorize(Roles = DefaultRole.Admin)]
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class CustomFieldController : Controller
    {

        public ActionResult Index()
        {
            return View();
        }


        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search,string filters)
        {

            var context = HelpdeskDBContext.Context;
            var projects = from c in context.customFields
                           select c;

            IQueryable<CustomFields> request = projects.AsQueryable<CustomFields>();
            // filtering search and filter while grid load
            request = request.SetWhereAndOrder(filters, _search, sidx, sord);            
                 
            int pageIndex = page - 1;
            int totalCount = request.Count();
            // The count is taken after filtering, so totals reflect the search. For example, 23
            // matches with rows 10 give Ceiling(2.3) = 3 pages, and page 3 skips 20 and takes the
            // last 3.
            int totalPages = (int)Math.Ceiling((float)totalCount / (float)rows);
            request = request.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total = totalPages,
                page,
                records = totalCount,
                rows = (from m in request.ToList<CustomFields>()
                        select new
                        {
                            // Each row carries its ID plus a cell array whose positions must match
                            // the grid's column order; precision, required and active are sent as
                            // their ToString text.
                            ID = m.ID,
                            cell = new string[] {
                                        m.ID.ToString(),                                       
                                        m.tableName,
                                        m.columnDisplayName, 
                                        m.dataType, 
                                        m.columnEditorType, 
                                        m.defaultValue, 
                                        m.scaleLength, 
                                        m.precision.ToString(),
                                        m.listValues,                                         
                                        m.required.ToString(), 
                                        m.active.ToString()
                                    }
                        }).ToArray()
            };

            return Json(jsonData);
        }

        public ActionResult Create()
        {
            var model = new CustomFieldsViewModel("Create");
            return PartialView(model);
        }

        //
        // POST: /Admin/CustomField/Create

        [ValidateInput(false)]
        [HttpPost]
        public ActionResult Create(FormCollection coll)
        {
            
            if (this.ModelState.IsValid)
            {
                var context = HelpdeskDBContext.Context;
                try
                {                    
                    var newModel = new CustomFields();
                    // Binds only form keys prefixed with customFields. onto the new entity.
                    UpdateModel(newModel, "customFields");
                    // Whitespace runs become single underscores, so "Due  Date X" gives
                    // "Due_Date_X"; if the display-name key is absent, Regex.Replace throws.
                    newModel.columnName = Regex.Replace(coll["customFields.columnDisplayName"], @"\s+", "_");
                        
                    context.customFields.Add(newModel);
                    context.SaveChanges();

                    return RedirectToAction("Index");

                }
                catch
                {
                    throw;
                }
            }
            var model = new CustomFieldsViewModel("Create");
            return PartialView(model);
        }
        //
        // GET: /Admin/CustomField/Edit/5
        [HttpGet]
        public ActionResult Edit(int id)
        {
            
            // Edit reuses the Create partial view, with the view model built from the record id in
            // Edit mode.
            var editModel = new CustomFieldsViewModel(id, "Edit");
            
            return PartialView("Create",editModel);
        }

        //
        // POST: /Admin/CustomField/Edit/5
        [HttpPost]
        public ActionResult Edit(int id, FormCollection coll)
        {

            if (this.ModelState.IsValid)
            {
                var context = HelpdeskDBContext.Context;
                // Find returns null for an unknown id, and UpdateModel then throws on the null
                // model.
                var existingProject = context.customFields.Find(id);
                try
                {                   
                    UpdateModel(existingProject, "customFields");
                    existingProject.columnName = Regex.Replace(coll["customFields.columnDisplayName"], @"\s+", "_");
                    context.SaveChanges();                    
                    return RedirectToAction("Index");
          
                }
                catch
                {
                    throw;
                }
            }
            var editModel = new CustomFieldsViewModel(id, "Edit");

            return PartialView("Create",editModel);
        }  
        

        [HttpPost]                       
        public JsonResult CheckDuplicateColumnName(string tableName, string columnName,int ID)
        {
            bool ret = false;
            var context = HelpdeskDBContext.Context;
            string colName = Regex.Replace(columnName, @"\s+", "_");
            // ID 0 means a new field, so any row with the same table and normalised name counts.
            // Otherwise the field's own row is excluded, so re-saving record 5 unchanged reports
            // no duplicate.
            var result = context.customFields.Where(c => c.tableName == tableName && c.columnName == colName && (ID == 0 || c.ID != ID)).FirstOrDefault();
            if (result != null)
            { 
                ret = true;
            }
            return Json(new { success = ret });

        }
    }    
}
