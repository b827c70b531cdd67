/*
 * Backs the survey option admin grid. GetData filters, orders and pages options and returns each
 * one with its option type id and description. Edit handles the grid's add and edit posts, chosen
 * by the "oper" field, and writes them with one SaveChanges. Both actions use the shared context
 * and require the admin role, and responses are cached for 60 seconds per parameter set and Cookie
 * header.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Controllers;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class SurveyOptionsController : AdminController
    {         
        
        public ActionResult Index()
        {
            return View();
        }
        
        [HttpPost]
        public JsonResult GetData (string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            
            var query = context.surveyOptions.AsQueryable ();
              
            // Filters and ordering come before the count so that total and records match the
            // filtered set.
            query = query.SetWhereAndOrder (filters, _search, sidx, sord);
               
            int pageIndex = page - 1;
            int count = query.Count ();
            // Example: 41 options at 20 rows a page gives 2.05, rounded up to 3 pages.
            int total = (int)Math.Ceiling ((float)count / (float)rows);

            query = query.Skip (pageIndex * rows).Take (rows); 

            var data = new {
                total = total,
                page = page,
                records = count,
                rows = (from s in query.ToList ()
                        select new {
                            id = s.ID,
                            cell = new string[] {
                                s.ID.ToString (),
                                s.optionText,
                                s.optionTypeId.ToString(),
                                s.optionType.codeDesc
                            }
                        }).ToArray ()
            };
            
            return Json (data);
        }
        
        [HttpPost]
        public ActionResult Edit (int? id, FormCollection collection)
        {
            MinoZoDB context = HelpdeskDBContext.Context;   
            // Values other than "add" and "edit" change nothing and just redirect.
            string operation = collection["oper"];
            
            if (operation == "add") {
                // optionTypeId goes through int.Parse, so a blank or non-numeric value throws
                // before anything is added.
                SurveyOptions surveyOption = new SurveyOptions()
                {
                    optionText = collection["optionText"],
                    optionTypeId = int.Parse(collection["optionTypeId"]),
                    ID = 0
                };
            
                context.surveyOptions.Add(surveyOption);
                
            } else if (operation == "edit") {
                // An unknown id makes Find return null, so the next line throws.
                SurveyOptions surveyOption = context.surveyOptions.Find(id);
                surveyOption.optionText = collection["optionText"];
                surveyOption.optionTypeId = int.Parse(collection["optionTypeId"]);
            }
            
            // One SaveChanges writes either the insert or the update.
            context.SaveChanges();
            
            return RedirectToAction("Index");
        }
        
    }
}
