/*
 * Report filter model that offers every project as a dropdown item, keyed by ID and shown by
 * projectName.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Entities;
using System.Web.Mvc;

namespace Helpdesk.WebUI.ViewModels
{
    public class ProjectViewModel
    {
        public IEnumerable<SelectListItem> projects { get; private set; }
        public string reportName { get; set; }
        public string ticketType { get; set; }

        public ProjectViewModel()
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            // Only ID and projectName are projected, the two fields the SelectList reads as value
            // and text.
            projects = new SelectList( context.projects.Select(p=>new {ID = p.ID,projectName = p.projectName}), "ID", "projectName");
             
        }

        /// <summary>
        /// this() runs first, so projects is filled before the report name is set.
        /// </summary>
        public ProjectViewModel(string report, string ticketType)
            : this()
        {

            reportName = report;
            this.ticketType = ticketType;

        }
    }


}
