/*
 * Supplies a technician dropdown for a report view. The default constructor loads technicians
 * through a stored procedure, turns each row into an id and name pair, and wraps them in a
 * SelectList. The two-argument constructor runs the default one first, then records the report
 * name and ticket type.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Models.SearchGrid;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Helpdesk.WebUI.ViewModels
{
    public class AssigneeViewModel
    {
        public IEnumerable<SelectListItem> assignees { get; private set; }
        public string reportName { get; set; }
        public string ticketType { get; set; }

        public AssigneeViewModel()
        {
            var db = HelpdeskDBContext.Context;
            List<IdNamePair<int, string>> techNames = db.Database.SqlQuery<UserViewModel>("CALL GetAllTechnicians()").Select(u => new IdNamePair<int, string>(u.userId, u.userName)).ToList();
            // SelectList is told to read userId as each option's value and userName as its text.
            assignees = new SelectList(techNames, "userId", "userName");
        }

        public AssigneeViewModel(string report, string ticketType) : this()
        {
            this.reportName = report;
            this.ticketType = ticketType;
        }
    }
}
