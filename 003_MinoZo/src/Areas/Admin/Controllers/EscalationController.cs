/*
 * Manages escalation rules for the admin grid. GetData pages and filters escalations and flattens
 * each into a string cell array that includes related client, project, priority, status,
 * notification and user names. Edit parses the posted grid form into an Escalation for add or
 * edit. GetEscalationDurationType returns HTML select markup listing every
 * EscalationDurationBaseType value. All actions use the shared HelpdeskDBContext.Context and
 * require the Admin role.
 */
using System.Linq;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Models.SearchGrid;
using System;
using Helpdesk.Domain.Entities.Admin;
using System.Text;


namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [Authorize(Roles = DefaultRole.Admin)]
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class EscalationController : AdminController
    {
        //
        // GET: /Admin/Escalation/


        public ActionResult Index()
        {
            return View();
        }


        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            var context = HelpdeskDBContext.Context;
            var escalation = from n in context.escalation
                             select n;
            // Filtering and sorting happen on the query before counting, so records and total
            // pages describe the filtered set.
            IQueryable<Escalation> request = escalation;
            request = request.SetWhereAndOrder(filters, _search, sidx, sord);

            int pageIndex = page - 1;
            int totalCount = request.Count();
            int totalPages = (int)Math.Ceiling((float)totalCount / (float)rows);
            request = request.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total = totalPages,
                page,
                records = totalCount,
                rows = (from e in request.ToList<Escalation>()
                        select new
                        {
                            // Cells pair each foreign key with its display text. Project and
                            // status use null-conditional access, so missing ones yield null, and
                            // escalateTo 0 counts as no user, giving null instead of reading
                            // escalateToUser.
                            ID = e.ID,
                            cell = new string[] {
                                    e.ID.ToString(), 
                                    e.name, 
                                    e.clientId.ToString(), 
                                    e.client.clientName, 
                                    e.projectId.ToString(),
                                    e.project?.projectName,
                                    e.priorityId.ToString(),
                                    e.priority.codeDesc,
                                    e.statusId.ToString(),
                                    e.status?.codeDesc,
                                    e.notificationId.ToString(),
                                    e.notification.summary,
                                    e.enabled.ToString(),
                                    e.escLevel.ToString(),
                                    e.escalateTo.ToString(),
                                    e.escalateTo==0?null:e.escalateToUser.userName, 
                                    e.escDurationDateBase.ToString(),
                                    e.escDurationDate.ToString(),
                                    e.isEscalateBefore.ToString(),
                                    e.escHours.ToString()
                    }
                        }).ToArray()
            };
            return Json(jsonData);
        }


        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var context = HelpdeskDBContext.Context;
            
            string operation = collection["oper"];

            //get the escalation duration type from the UI PickList 
            string strEscDurBaseType = collection["escDurationDate"];
            //get the escalateTo user id from the UI ID
            int nEscalateTo = int.Parse(collection["escalateTo"]);

            // Every numeric and boolean field goes through int.Parse or bool.Parse, so a missing
            // or malformed value throws before SaveChanges and nothing is saved.
            if (operation == "add")
            {

                // Enum.Parse accepts a member name or its numeric text and throws for anything
                // else.
                var escalation = new Escalation
                {
                    name = collection["name"],
                    clientId = int.Parse(collection["clientId"]),
                    projectId = int.Parse(collection["projectId"]),
                    priorityId = int.Parse(collection["priorityId"]),
                    notificationId = int.Parse(collection["notificationId"]),
                    statusId = int.Parse(collection["statusId"]),
                    escLevel = int.Parse(collection["escLevel"]),
                    escHours = int.Parse(collection["escHours"]),
                    isEscalateBefore = bool.Parse(collection["isEscalateBefore"]),
                    escalateTo = nEscalateTo,
                    escDurationDateBase = (EscalationDurationBaseType)Enum.Parse(typeof(EscalationDurationBaseType), strEscDurBaseType),
                    enabled = bool.Parse(collection["enabled"]),
                    ID = 0
                };

                context.escalation.Add(escalation);
            }
            else if (operation == "edit")
            {
                // Find returns null for an unknown id, which makes the first assignment throw.
                var escalation = context.escalation.Find(id);
                escalation.name = collection["name"];
                escalation.clientId = int.Parse(collection["clientId"]);
                escalation.projectId = int.Parse(collection["projectId"]);
                escalation.priorityId = int.Parse(collection["priorityId"]);
                escalation.notificationId = int.Parse(collection["notificationId"]);
                escalation.statusId = int.Parse(collection["statusId"]);
                escalation.escLevel = int.Parse(collection["escLevel"]);
                escalation.escHours = int.Parse(collection["escHours"]);
                escalation.isEscalateBefore = bool.Parse(collection["isEscalateBefore"]);
                escalation.escalateTo = nEscalateTo;

                escalation.escDurationDateBase = (EscalationDurationBaseType)Enum.Parse(typeof(EscalationDurationBaseType), strEscDurBaseType);
                escalation.enabled = bool.Parse(collection["enabled"]);
            }           

            context.SaveChanges();

            return RedirectToAction("Index");
        }

        /// <summary>
        /// Answers GET requests with a plain string, so the markup is sent as text rather than JSON
        /// or a view.
        /// </summary>
        [HttpGet]
        public string GetEscalationDurationType()
        {            
            var context = HelpdeskDBContext.Context;

            StringBuilder sb = new StringBuilder("<select>");
            // Enum.GetValues returns values in ascending numeric order, so the options appear in
            // that order.
            EscalationDurationBaseType[] types = (EscalationDurationBaseType[])Enum.GetValues(typeof(EscalationDurationBaseType));
            string[] typeNames = Enum.GetNames(typeof(EscalationDurationBaseType));
            // Emits one option per enum value, using the member name as both the value and the
            // label, all inside a single select element.
            for (int i = 0; i < types.Length; i++)
            {
                sb.Append("<option value=" + types[i] + "> " + Enum.GetName(typeof(EscalationDurationBaseType), types[i]) + " </option> ");
            }
            sb.Append("</select>");
            return sb.ToString();

        }
    }
}
