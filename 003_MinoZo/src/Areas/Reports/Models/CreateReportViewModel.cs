/*
 * Builds the drop-down choices for a report-creation form. The table and column lists are loaded
 * from the database, the comparison-operator and AND/OR joiner lists are fixed, and an empty
 * report is supplied to bind to.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using Helpdesk.Domain.Entities.Reports;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
  public class CreateReportViewModel
  {
    /// <summary>
    /// The setters are private, so these lists are filled only by the constructor.
    /// </summary>
    public IEnumerable<SelectListItem> reportTables { get; private set; }
    public IEnumerable<SelectListItem> reportTabColumns { get; private set; }
    public IEnumerable<SelectListItem> filterColumns { get; private set; }
    public IEnumerable<SelectListItem> filterOptions { get; private set; }
    public IEnumerable<SelectListItem> setOptions { get; private set; }

    public ReportList report { get; set; }

    public CreateReportViewModel()
    {
      // Each construction runs two queries, and ToList loads their rows at once.
      MinoZoDB db = HelpdeskDBContext.Context;
      this.reportTables = new SelectList(db.reportTables.ToList(), "actualTableName", "tableName");
      // Only columns whose tableId is 1 are offered, whatever table is selected; each item's value
      // is actualColumnName and its shown text is columnName.
      this.reportTabColumns = new SelectList(db.reportTableColumn.Where(c => c.tableId == 1).ToList(), "actualColumnName", "columnName");
      // The filter list reuses the same column sequence instead of running a separate query.
      this.filterColumns = reportTabColumns;
      this.report = new ReportList() ;
      this.filterOptions = new[] { new SelectListItem() { Text="<",Value="<" },
                                   new SelectListItem() { Text="<=",Value="<=" },
                                   new SelectListItem() { Text=">",Value=">" },
                                   new SelectListItem() { Text=">=",Value=">=" },
                                   new SelectListItem() { Text="IS NULL",Value="IS NULL" },
                                   new SelectListItem() { Text="IS NOT NULL",Value="IS NOT NULL" },
                                   new SelectListItem() { Text="=",Value="=" }
                                 };

      // AND is preselected, so an untouched choice joins filters with AND.
      this.setOptions = new[] {  new SelectListItem() { Text="AND",Value="AND", Selected=true },
                                 new SelectListItem() { Text="OR",Value="OR" }
                              };
    }
  }
}
