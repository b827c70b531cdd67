/*
 * Holds the data for a client-picker form: a dropdown of every client, each client's ID as the
 * value and clientName as the text, plus a report name and ticket type.
 */
using Helpdesk.Domain.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Helpdesk.WebUI.ViewModels
{
    public class ClientViewModel
    {
        public IEnumerable<SelectListItem> clients { get; private set; }

        public string reportName { get; set; }

        public string ticketType { get; set; }

        public ClientViewModel()
        {
            var db = HelpdeskDBContext.Context;

            this.clients = new SelectList(db.clients.Select(c => new { c.ID, c.clientName }), "ID", "clientName");
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the clients list is built before the
        /// report name and ticket type are stored.
        /// </summary>
        public ClientViewModel(string report, string ticketType) : this()
        {
            this.reportName = report;
            this.ticketType = ticketType;
        }
    }
}
