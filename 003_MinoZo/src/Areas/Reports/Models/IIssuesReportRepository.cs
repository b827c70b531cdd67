/*
 * Declares report queries that return issues in two families, open and overdue, each filtered by
 * one id: priority, category, client or assignee. What counts as open or overdue is left to each
 * implementation.
 */
using Helpdesk.Domain.Entities.Issues;
using System.Collections.Generic;

namespace Helpdesk.WebUI.Areas.Reports.Models
{
    public interface IIssuesReportRepository
    {
        IEnumerable<Issue> getOpenIssuesByPriority(int priorityId);

        IEnumerable<Issue> getOpenIssuesByCategory(int categoryId);

        IEnumerable<Issue> getOpenIssuesByClient(int clientId);

        IEnumerable<Issue> getOpenIssuesByAssignee(int assignedTo);

        IEnumerable<Issue> getOverdueIssuesByPriority(int priorityId);

        IEnumerable<Issue> getOverdueIssuesByCategory(int categoryId);

        IEnumerable<Issue> getOverdueIssuesByClient(int clientId);

        IEnumerable<Issue> getOverdueIssuesByAssignee(int assignedTo);
    }
}
