/*
 * Carries one issue record's fields as a flat set of read-write properties for report views in the
 * Reports area. Every property is virtual, so a derived type can override any of them.
 */
using System;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class AdhocIssueViewModel
  {
    public virtual int ID { get; set; }
    public virtual string issue_summary { get; set; }
    public virtual string identified_by { get; set; }
    /// <summary>
    /// Dates are nullable, so an unset date reads as null rather than a default date.
    /// </summary>
    public virtual DateTime? identified_on { get; set; }
    public virtual string client { get; set; }
    public virtual string project { get; set; }
    public virtual string assigned_to { get; set; }
    public virtual DateTime? assigned_date { get; set; }
    public virtual DateTime? target_resolution_date { get; set; }
    /// <summary>
    /// ticketTypeId and rating are plain ints, so when unset they read as zero rather than null.
    /// </summary>
    public virtual int ticketTypeId { get; set; }
    public virtual DateTime? actual_resolution_date { get; set; }
    public virtual string resolutionSummary { get; set;}
    public virtual string status { get; set; }
    public virtual string priority { get; set; }
    public virtual string urgency { get; set; }
    public virtual string impact { get; set; }
    public virtual string service_type { get; set; }
    public virtual string ccEmailList { get; set; }
    public virtual string category { get; set; }
    public virtual string sub_category { get; set; }
    public virtual decimal? requestCost { get; set; }
    /// <summary>
    /// approved is a nullable int, not a bool, so it can hold null as well as numeric values.
    /// </summary>
    public virtual int? approved { get; set; }
    public virtual int? approvedBy { get; set; }
    public virtual DateTime? approvedDate { get; set; }
    public virtual int? escalationLevel { get; set; }
    public virtual DateTime? escalationDate { get; set; }
    public virtual string resolution { get; set; }
    public virtual string historyInfo { get; set; }
    public virtual DateTime? first_response_date { get; set; }
    public virtual int rating { get; set; }
  }
}
