using System.Linq;
using Helpdesk.WebUI.Models.SearchGrid;

namespace Helpdesk.WebUI.Helpers
{
    public static class OrderByHelper
    {
        /// <summary>
        /// Sorts by an ordering such as "client.clientName desc": a property path, then "asc" (the default) or "desc".
        /// </summary>
        public static IQueryable<T> OrderBy<T>(IQueryable<T> query, string ordering)
        {
            string[] parts = ordering.Trim().Split(' ');
            string direction = parts.Length > 1 ? parts[parts.Length - 1] : "asc";
            return LinqExtensions.OrderBy(query, parts[0], direction);
        }
    }
}
