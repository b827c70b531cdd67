/*
 * Holds a user's dashboard layout entries together with the report types they can pick from.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Areas.Dashboard.Models;
using System.Collections.Generic;
namespace Helpdesk.WebUI.ViewModels
{
    public class CustomizeDashboardViewModel
    {
        public List<CustomizeDashboard> dashboard { get; set; }

        public IEnumerable<ReportType> reportTypes { get; set; }

        public CustomizeDashboardViewModel()
        {
            var db = HelpdeskDBContext.Context;
            // Only reportTypes is filled here; dashboard stays null until a caller assigns it.
            this.reportTypes = db.reportTypes;

        }
    }
}
