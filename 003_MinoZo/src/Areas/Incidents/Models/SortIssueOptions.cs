/*
 * Holds one sort column, its direction and its position among several sort criteria.
 */
using System;
using System.Web;

namespace Helpdesk.WebUI.Areas.Incidents.Models
{
    public class SortIssueOptions
    {
        public string columnName { get; set; }
        public string sortDirection { get; set; }
        public int sortOrder { get; set; }

        /// <summary>
        /// Orders options by sortOrder; any other object compares as equal and returns 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is SortIssueOptions)
            {
                var other = (SortIssueOptions)obj;
                return this.sortOrder.CompareTo(other.sortOrder);
            }

            return 0;
        }
    }
}
