/*
 * Holds one issue row for an issue listing report.
 */
using System;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class IssueReportViewModel
  {
    public int ID { get;set; }
    public string issue_summary { get; set; }
    public string client_name { get; set;}
    public string assignedTo { get; set; }
    public DateTime? assigned_date { get; set; }
    /// <summary>
    /// Unlike assigned_date, this date is not nullable, so when unset it reads as
    /// DateTime.MinValue.
    /// </summary>
    public DateTime target_resolution_date { get; set; }
    public string status { get; set; }
    public string priority { get; set; }
    public string project { get; set; }
  }
}
