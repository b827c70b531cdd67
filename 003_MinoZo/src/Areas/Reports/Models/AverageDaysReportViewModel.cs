/*
 * Holds one average-days figure as a whole number with two labelling strings.
 */
namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class AverageDaysReportViewModel
  {
    public int average_days { get; set; }
    public string average_type { get; set; }
    public string breakdown_type { get; set; }
  }
}
