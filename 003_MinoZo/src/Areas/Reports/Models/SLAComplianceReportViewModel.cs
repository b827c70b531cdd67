/*
 * Holds one issue row for a compliance report, pairing its nullable target and actual resolution
 * dates with status, priority, ticket type and category.
 */
using System;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class SLAComplianceReportViewModel
  {
    public int ID { get; set; }
    public string issue_summary { get; set; }
    public string user_name { get; set; }
    public DateTime? target_resolution_date { get; set; }
    public DateTime? actual_resolution_date { get; set; }
    public string status { get; set; }
    public string priority { get; set; }
    public string ticket_type { get; set; }
    public string category { get; set; }
  }
}
