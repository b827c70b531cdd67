/*
 * Form model for a date-range SLA report, carrying the report name and ticket type. Both dates are
 * required and default to today.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
namespace Helpdesk.WebUI.ViewModels
{
    public class SLAComplianceViewModel
    {

        [Required]
        public DateTime start_date { get; set; }
        [Required]
        public DateTime end_date { get; set; }
        public string reportName { get; set; }
        public string ticketType { get; set; }

        public SLAComplianceViewModel()
        {
            this.start_date = DateTime.Today.Date;
            this.end_date = DateTime.Today.Date;
        }

        /// <summary>
        /// Chaining to the parameterless constructor sets the default dates before the names are
        /// assigned.
        /// </summary>
        public SLAComplianceViewModel(string report, string ticketType)
            : this()
        {
            this.reportName = report;
            this.ticketType = ticketType;
        }


    }


}
