/*
 * Serves the admin screens for SLA rules, each of which ties a client, priority and optional
 * project, category, sub-category and urgency to a period and period type. GetData filters, orders
 * and pages the rules for a grid that sends sidx, sord, page and rows and reads back total, page,
 * records and rows. Edit takes the grid's form post and adds or updates a rule according to its
 * "oper" field. GetSlaPeriodTypes supplies option markup for the period type column, and GetSLA
 * asks a stored procedure for the target date of a ticket raised now. Every action uses the shared
 * context from HelpdeskDBContext.Context, and only Edit writes through SaveChanges.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Transactions;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Controllers;
using MySql.Data.MySqlClient;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    /// <summary>
    /// Responses are cached for 60 seconds and kept apart by every parameter value and by the
    /// Cookie header, so different sessions do not share cached entries; GetSLA overrides this.
    /// </summary>
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class SLAController : AdminController
    {
        [Authorize(Roles = "admin")]
        public ViewResult Index ()
        {
            return View ();
        }

        [HttpPost]
        [Authorize(Roles = "admin")]
        public JsonResult GetData (string sidx, string sord, int page, int rows, bool _search, string filters)
        { 
            MinoZoDB context = HelpdeskDBContext.Context;

            var query = context.sla.AsQueryable ();
              
            // Filtering and ordering come before counting and paging, so records and total
            // describe the filtered set and each page is cut from the ordered result.
            query = query.SetWhereAndOrder (filters, _search, sidx, sord);
               
            // The grid numbers pages from 1, so page 1 becomes offset index 0.
            int pageIndex = page - 1;
            int count = query.Count ();
            // Example: 45 matching rules at 20 rows a page gives 45/20 = 2.25, rounded up to 3
            // pages.
            int total = (int)Math.Ceiling ((float)count / (float)rows);

            // Continuing the example, page 3 skips 2 * 20 = 40 rows and takes the last 5.
            query = query.Skip (pageIndex * rows).Take (rows);          

            var data = new {
                total = total,
                page = page,
                records = count,
                rows = (from s in query.ToList ()
                        select new {
                            // The order of the cell strings is the grid's column order, with each
                            // id followed by its display text. Project, category, sub-category and
                            // urgency fall back to an empty string when absent, while client and
                            // priority are read directly. Enum.GetName turns the stored period
                            // type number into its member name.
                            id = s.ID,
                            cell = new string[] {
                                s.ID.ToString (),
                                s.name,
                                s.clientId.ToString(),
                                s.client.clientName,
                                s.projectId.ToString(),
                                s.project == null ? string.Empty : s.project.projectName,
                                s.categoryId.ToString(),
                                s.category == null ? string.Empty : s.category.codeDesc,
                                s.subCategoryID.ToString(),
                                s.subCategory == null ? string.Empty : s.subCategory.codeDesc,
                                s.priorityId.ToString(),
                                s.priority.codeDesc,
                                s.urgencyId.ToString(),
                                s.urgency == null ? string.Empty : s.urgency.codeDesc,
                                s.slaPeriodType.ToString(),
                                Enum.GetName(typeof(SlaPeriodType), s.slaPeriodType),
                                s.period.ToString()  
                            }
                        }).ToArray ()
            };

            return Json (data);
        }

        [Authorize(Roles = "admin")]
        [HttpPost]
        public ActionResult Edit (int? id, FormCollection collection)
        {
            MinoZoDB context = HelpdeskDBContext.Context;

            // Only "add" and "edit" change anything; any other value just reaches SaveChanges with
            // nothing new from this request and redirects.
            string operation = collection ["oper"];

            if (operation == "add") {
                int _projectId;
                int? projectId = null;
                // A blank, missing or non-numeric projectId all leave the new rule with no
                // project, because TryParse fails on null or non-numeric text.
                if (collection ["projectId"] != "") {
                    if (int.TryParse (collection ["projectId"], out _projectId)) {
                        projectId = _projectId;
                    }
                }
                
                int? categoryId = null;
                // Unlike projectId, a non-blank categoryId goes through int.Parse, so non-numeric
                // text throws a FormatException.
                if (collection ["categoryId"] != "") {
                    categoryId = int.Parse (collection ["categoryId"]);
                }
                
                int _subCategoryId;
                int? subCategoryId = null;
                // A missing key and an empty value both give no sub-category.
                if(collection ["subCategoryId"] != null) {
                    if(collection ["subCategoryId"] == "") {
                        subCategoryId = null;
                    } else if (int.TryParse (collection ["subCategoryId"], out _subCategoryId)) {
                        subCategoryId = _subCategoryId;
                    }
                }

                int? urgencyId = null;
                if (collection ["urgencyId"] != "") {
                    urgencyId = int.Parse (collection ["urgencyId"]);
                }
                
                // clientId, priorityId, period and slaPeriodType are parsed with int.Parse, so a
                // blank or non-numeric value in any of them throws before the rule is added.
                SLA sla = new SLA ()
                {
                    name = collection ["name"],
                    clientId = int.Parse (collection ["clientId"]),
                    projectId = projectId,
                    categoryId = categoryId,
                    subCategoryID = subCategoryId,
                    priorityId = int.Parse (collection ["priorityId"]),
                    urgencyId = urgencyId,
                    period = int.Parse (collection ["period"]),
                    slaPeriodType = int.Parse(collection["slaPeriodType"]),
                    ID = 0
                };

                context.sla.Add (sla);

            } else if (operation == "edit") {
                // If no rule has this id, Find returns null and the next assignment throws a
                // NullReferenceException.
                SLA sla = context.sla.Find(id);
                
                sla.name = collection ["name"];
                sla.clientId = int.Parse (collection ["clientId"]);
                
                if (collection ["projectId"] == "") {
                    sla.projectId = null;
                } else {
                    int _projectId;
                    // Here a non-numeric projectId leaves the stored project unchanged, whereas on
                    // add it gives no project.
                    if (int.TryParse (collection ["projectId"], out _projectId)) {
                        sla.projectId = _projectId;
                    }
                }
                
                if (collection ["categoryId"] == "") {
                    sla.categoryId = null;
                } else {
                    sla.categoryId = int.Parse (collection ["categoryId"]);
                }
                
                // A missing subCategoryId key is not equal to "", so TryParse fails and the stored
                // sub-category stays as it was.
                if (collection ["subCategoryId"] == "") {
                    sla.subCategoryID = null;
                } else {
                    int _subCategoryId;
                    if (int.TryParse (collection ["subCategoryId"], out _subCategoryId)) {
                        sla.subCategoryID = _subCategoryId;
                    }
                }
                
                sla.priorityId = int.Parse (collection ["priorityId"]);
              
                if (collection ["urgencyId"] == "") {
                    sla.urgencyId = null;
                } else {
                    sla.urgencyId = int.Parse (collection ["urgencyId"]);
                }
                
                sla.period = int.Parse (collection ["period"]);
                sla.slaPeriodType = int.Parse (collection ["slaPeriodType"]);
            }

            // One SaveChanges writes the insert or the update.
            context.SaveChanges ();

            return RedirectToAction ("Index");
        }
        
        [Authorize(Roles = "admin")]
        [HttpGet]
        public string GetSlaPeriodTypes ()
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            
            // Builds raw select markup as a string, with one option per period type whose value is
            // the numeric value and whose text is the member name padded with spaces.
            StringBuilder sb = new StringBuilder ("<select>");

            // Enum.GetValues returns the members ordered by their underlying values, which sets
            // the option order.
            SlaPeriodType[] list = (SlaPeriodType[])Enum.GetValues (typeof(SlaPeriodType));
            
            for (int i = 0; i < list.Length; i++) {
                sb.Append ("<option value=" + (int)list [i] + "> " + Enum.GetName(typeof(SlaPeriodType), list[i]) + " </option> ");    
            }
            
            sb.Append ("</select>");
            return sb.ToString ();
        }
        
        internal class SLAPeriod
        {
            public int slaPeriodType { get; set; }
            public int period { get; set; }
        }        
        
        [HttpPost]
        [OutputCache(Location = System.Web.UI.OutputCacheLocation.None, NoStore = true)] // the target date counts from now
        public JsonResult GetSLA (int clientId, int priorityId, int? projectId, int? urgencyId, int? categoryId, int? subCategoryId)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            
            MySqlParameter paramClientId = new MySqlParameter ("clientId", clientId);
            // A missing project, sub-category, urgency or category is sent to the procedure as 0.
            // For example, a null urgencyId is passed as @urgencyId = 0.
            MySqlParameter paramProjectId = new MySqlParameter ("projectId", projectId.HasValue ? projectId : 0);
            MySqlParameter paramSubCatgeoryId = new MySqlParameter ("subCategoryId", subCategoryId.HasValue ? subCategoryId : 0);
            MySqlParameter paramPriorityId = new MySqlParameter ("priorityId", priorityId);
            MySqlParameter paramUrgencyId = new MySqlParameter ("urgencyId", urgencyId.HasValue ? urgencyId : 0);
            MySqlParameter paramCategoryId = new MySqlParameter ("categoryId", categoryId.HasValue ? categoryId : 0);
            // The identified date is the server's local current time, so the result depends on
            // when the call is made.
            MySqlParameter paramIdentifiedDate = new MySqlParameter ("identifiedDate", DateTime.Now);
            
            // The @ names in the CALL text bind to the parameters of the same name. FirstOrDefault
            // gives null when the procedure returns no row.
            DateTime? targetDate = context.Database.SqlQuery<DateTime?> ("CALL GetSLATargetDate(@clientId, @priorityId, @projectId, @urgencyId, @categoryId, @subCategoryId, @identifiedDate)",
                paramClientId, 
                paramPriorityId, 
                paramProjectId, 
                paramUrgencyId, 
                paramCategoryId, 
                paramSubCatgeoryId,
                paramIdentifiedDate).FirstOrDefault ();

            // A found date is formatted day first with a 24-hour clock; otherwise targetDate is
            // sent as null.
            var results = new {
                targetDate = targetDate.HasValue ? targetDate.Value.ToString("dd/MM/yyyy HH:mm:ss") : null
            };

            return Json (results);
            
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);
        }

    }
}
