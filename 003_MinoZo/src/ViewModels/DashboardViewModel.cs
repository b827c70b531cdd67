/*
 * Holds the data for the Dashboard page: three issue grids (overdue, open and unassigned), four
 * chart models, a summary report list and the user's dashboard layout entries. Each grid row is a
 * DashboardGridViewModel that carries an issue's ID, summary, assignee, status text and ID, ticket
 * type, and its identified and target resolution dates. Neither class queries the database;
 * callers fill the lists.
 */
using System.Collections.Generic;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Areas.Reports.Models;
using Helpdesk.WebUI.Areas.Dashboard.Models;
using System;

namespace Helpdesk.WebUI.ViewModels
{
    /// <summary>
    /// View model to store all the data for the Dashboard grids.
    /// </summary>
    public class DashboardGridViewModel
    {
        public int ID { get; set; }

        public string issueSummary { get; set; }

        public string assignedTo { get; set; }

        /// <summary>
        /// DateTime is a value type, so a row whose date is never set reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime identifiedDate { get; set; }
        
        public string status { get; set; }

        public int statusId { get; set; }
         
        public DateTime targetResolutionDate { get; set; }

        public string ticketType { get; set; }

        public DashboardGridViewModel()
        {}
    }

    /// <summary>
    /// View model to store all the data for the Dashboard view.
    /// </summary>
    public class DashboardViewModel
    {
        public List<DashboardGridViewModel> overdueIssues { get; set; }

        public List<DashboardGridViewModel> openIssues { get; set; }

        public List<DashboardGridViewModel> unassignedIssues { get; set; }

        public ChartViewModel priorityCount { get; set; }

        public ChartViewModel statusCount { get; set; }

        public ChartViewModel openIssuesByCat { get; set; }

        public ChartViewModel openIssuesByUrg { get; set; }

        public List<IssueSummaryRptViewModel> summaryReport { get; set; }

        public List<CustomizeDashboard> userReport { get; set; }

        /// <summary>
        /// Only the four chart models are created, so views can use them at once; the three grid
        /// lists, summaryReport and userReport remain null until a caller sets them.
        /// </summary>
        public DashboardViewModel()
        {
            this.priorityCount = new ChartViewModel();
            this.statusCount = new ChartViewModel();
            this.openIssuesByUrg = new ChartViewModel();
            this.openIssuesByCat = new ChartViewModel();
        }
    }
}
