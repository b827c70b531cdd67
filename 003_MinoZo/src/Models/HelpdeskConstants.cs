/*
 * Holds fixed label strings: two ticket type names, service request and incident, and six
 * dimension names such as priority, category, client and assignee.
 */
namespace Helpdesk.WebUI.Models
{
    public static class HelpdeskConstants
    {
        public const string REQUEST = "Service Request";
        public const string INCIDENT = "Incident";
        public const string PRIORITY = "Priority";
        public const string CATEGORY = "Category";
        public const string PROJECT = "Project";
        public const string ASSIGNEE = "Assignee";
        public const string REQUESTOR = "Requestor";
        public const string CLIENT = "Client";
    }
}
