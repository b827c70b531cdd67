/*
 * Report filter model that offers every priority as a dropdown item, with ID as the value and
 * codeDesc as the text.
 */
using System.Collections.Generic;
using System.Web;
using Helpdesk.Domain.Entities;
using System.Web.Mvc;

namespace Helpdesk.WebUI.ViewModels
{
    public class PriorityViewModel
    {
        public IEnumerable<SelectListItem> priorities { get; private set; }
        public string reportName { get; set; }
        public string ticketType { get; set; }

        public PriorityViewModel() 
        {
             MinoZoDB context = HelpdeskDBContext.Context;
             priorities = new SelectList(context.priorities, "ID", "codeDesc");
        }

        /// <summary>
        /// this() runs first, so the priority list is loaded before the report name and ticket type
        /// are stored.
        /// </summary>
        public PriorityViewModel(string report, string ticketType):this() 
        {
           
            reportName = report;
            this.ticketType = ticketType;
       
        }
    }


}
