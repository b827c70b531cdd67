using System.Collections.Generic;

namespace Helpdesk.WebUI.Helpers
{
    public static class WebUtils
    {
        // grid columns that show a related entity, and the property holding the text the grid shows for it
        private static readonly Dictionary<string, string> searchFields = new Dictionary<string, string>
        {
            { "category", "category.codeDesc" },
            { "subCategory", "subCategory.codeDesc" },
            { "priority", "priority.codeDesc" },
            { "impact", "impact.codeDesc" },
            { "ticketType", "ticketType.codeDesc" },
            { "urgency", "urgency.codeDesc" },
            { "status", "status.codeDesc" },
            { "serviceType", "serviceType.codeDesc" },
            { "client", "client.clientName" },
            { "project", "project.projectName" },
            { "assignedToUser", "assignedToUser.userName" },
            { "identifiedByUser", "identifiedByUser.userName" },
            { "parentCategory", "parentCategory.codeDesc" },
            { "notification", "notification.summary" },
            { "optionType", "optionType.codeDesc" }
        };

        /// <summary>
        /// Maps a jqGrid search field to the property path to filter on.
        /// </summary>
        public static string GetSearchField(string gridField)
        {
            string field;
            return gridField != null && searchFields.TryGetValue(gridField, out field) ? field : gridField;
        }
    }
}
