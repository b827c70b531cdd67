/*
 * Carries a report name, a ticket type and a report source to a view; the constructor sets all
 * three in that order.
 */
using Helpdesk.WebUI.Models.SearchGrid;
using System.Web;
using System.Web.Mvc;

namespace Helpdesk.WebUI.ViewModels
{
    public class AdhocReportViewModel
    {
        public string reportName { get; set; }
        public string ticketType { get; set; }
        public string reportSource { get; set; }

        public AdhocReportViewModel(string rname, string tType, string source)
        {
            reportName = rname;
            ticketType = tType;
            reportSource = source;
        }
    }
}
