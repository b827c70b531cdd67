/*
 * Stores and replays ticket templates: AddToTemplate saves a named set of ticket field values as a
 * new template row, and CreateFromTemplate reads one template back by its ID and returns its
 * default field values as JSON for filling in a new ticket. Both actions take the database context
 * from HelpdeskDBContext.Context and touch only the templates and ticket type tables.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Models;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Template;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
        /// <summary>
        /// Authorize with no roles lets any signed-in user call these actions, unlike the
        /// admin-only controllers beside it.
        /// </summary>
        [Authorize()]
        public class TemplateController : AdminController
        {

            /// <summary>
            /// Returns the JSON for the default field values of the template
            /// </summary>
            /// <returns></returns>
            public JsonResult CreateFromTemplate(int id)
            {
                var context = HelpdeskDBContext.Context;
                Templates template = context.templates.Find(id);
                // The template's name and ticket type are left out, so the caller gets only the
                // field defaults to copy onto a ticket.
                return Json(new
                {
                    templateSummary = template.templateSummary,
                    templateDesc = template.templateDesc,
                    statusId = template.statusId,
                    priorityId = template.priorityId,
                    urgencyId = template.urgencyId,
                    impactId = template.impactId,
                    categoryId = template.categoryId,
                    subCategoryId = template.subCategoryId,
                    serviceTypeId = template.serviceTypeId,
                    assignedTo = template.assignedTo
                });

            }


            /// <summary>
            /// Add values to a template record
            /// </summary>
            /// <returns></returns>
            [HttpPost]
            public JsonResult AddToTemplate(string name, string summary, string description,
                int status, int priority, int urgency, int impact, int category, int subCategory,
                int serviceType, int? assignedTo, string ticketType)
            {
                var context = HelpdeskDBContext.Context;
                // The ticket type arrives as its text code and is turned into the matching row's
                // ID, which the template stores as a foreign key.
                var ticketDBType = context.ticketTypes.FirstOrDefault(t => t.codeDesc == ticketType).ID;
                Templates template = new Templates()
                    {
                        templateName = name,
                        templateSummary = summary,
                        templateDesc = description,
                        statusId = status,
                        priorityId = priority,
                        urgencyId = urgency,
                        impactId = impact,
                        categoryId = category,
                        subCategoryId = subCategory,
                        serviceTypeId = serviceType,
                        assignedTo = assignedTo,
                        ticketTypeId = ticketDBType
                    };
                context.templates.Add(template);
                context.SaveChanges();
                // Only the saved name is echoed back; the new template's generated ID is not
                // returned.
                return Json(new { templateName = name });
            }



        }

}
