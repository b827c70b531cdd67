/*
 * Holds one row of the technician and manager list for an auto-assignment rule, including flags
 * marking the two "All" entries.
 */
using System.Web;

namespace Helpdesk.WebUI.Areas.Admin.Models
{
    public class AssignedTech
    {
        public int userid { get; set; }

        public string username { get; set; }

        public bool isTech { get; set; }

        public bool isManager { get; set; }

        public bool selected { get; set; }

        public bool isAllManager { get; set; }

        public bool isAllTech { get; set; }
    }
}
