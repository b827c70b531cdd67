/*
 * Data holder for one report entry on a user's customizable dashboard. It pairs a user and a
 * report with the report's type, name, description, tabular flag, display flag, ticket type and
 * method name.
 */
namespace Helpdesk.WebUI.Areas.Dashboard.Models
{
    public class CustomizeDashboard
    {
        public CustomizeDashboard() { }
        public int ID { get; set; }
        public int userId { get; set; }
        public int reportId { get; set; }
        public int reportTypeId { get; set; }
        public string reportTypeName { get; set; }
        public bool tabularReport { get; set; }
        public string reportName { get; set; }
        public string reportDesc { get; set; }
        public bool displayed { get; set; }
        public string ticketType { get; set; }
        public string methodName { get; set; }
    }
}
