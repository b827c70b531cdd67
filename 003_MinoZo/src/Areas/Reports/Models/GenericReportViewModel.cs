/*
 * Holds one flat report row of issue fields, with nullable dates so that missing dates read as
 * null.
 */
using System;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class GenericReportViewModel
  {
    public int ID { get; set; }
    public string issue_summary { get; set; }
    public string identified_by { get; set; }
    public DateTime? actual_resolution_date { get; set; }
    public DateTime? week_start { get; set; }
    public string client_name { get; set; }
    public string assigned_to { get; set; }
    public DateTime? identified_on { get; set; }
    public DateTime? assigned_date { get; set; }
    public DateTime? target_resolution_date { get; set; }
    public string status { get; set; }
    public string priority { get; set; }
    public string ticket_type { get; set; }
    /// <summary>
    /// average_rating is a non-nullable decimal, so a row without a rating reads as zero.
    /// </summary>
    public decimal  average_rating { get; set; }
    public DateTime? today { get; set; }
    public string category { get; set; }
    public DateTime? escalation_date { get; set; }
    /// <summary>
    /// escalation_level is nullable, so an absent level stays null rather than zero.
    /// </summary>
    public int? escalation_level { get; set; }
  }
}
