using Helpdesk.WebUI.ViewModels;
namespace Helpdesk.WebUI.ViewModels
{
    /// <summary>
    /// This one is used to know the right parameters required for each report
    /// </summary>
    public class ReportTypeViewModel
    {
        public string reportName { get; set; }
        public string ticketType { get; set; }
        /// <summary>
        /// No parameterless constructor; both the report name and ticket type must be given.
        /// </summary>
        public ReportTypeViewModel(string report, string ticketType)
        {
            this.reportName = report;
            this.ticketType = ticketType;
        }
    }
}
