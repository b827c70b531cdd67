/*
 * Holds one filter condition: the field, the comparison op and the data value.
 */
using System.Web;

namespace Helpdesk.WebUI.Models.SearchGrid
{
    public class Rule
    {
        public string field { get; set; }
        public string op { get; set; }
        public string data { get; set; }
    }
}
