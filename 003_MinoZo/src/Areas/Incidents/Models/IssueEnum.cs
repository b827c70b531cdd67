/*
 * Enum members naming issue fields, numbered from 0 in declaration order, so ID is 0 and
 * targetResolutionDate is 16.
 */
namespace Helpdesk.WebUI.Areas.Incidents.Models
{
    public enum IssueEnum
    {
        ID,
        issueDesc,
        issueSummary,
        urgency,
        priority,
        impact,
        category,
        subCategory,
        serviceType,
        status,
        assignedTo,
        assignedDate,
        client,
        project,
        identifiedBy,
        identifiedDate,
        targetResolutionDate
    };
}
