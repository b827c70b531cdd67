/*
 * Carries report groups for a view through a public field that is null until assigned.
 */
using System.Collections.Generic;
using Helpdesk.Domain.Entities.Reports;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class ReportsViewModel
  {
    public IEnumerable<ReportGroup> groups;
  }

}
