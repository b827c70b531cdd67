/*
 * Holds issue counts by status for one named group; the counts are nullable, so a missing count
 * stays null rather than zero.
 */
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class IssueSummaryRptViewModel
  {
    public int? total_issues { get; set; }
    public int? total_open { get; set; }
    public int? total_overdue { get; set; }
    public int? total_unassigned { get; set; }
    public int? total_held { get; set; }
    public int? total_closed { get; set; }
    public string grp_name { get; set; }
  }
}
