/*
 * Internal class holding a single settable integer id.
 */
using System.Web;

namespace Helpdesk.WebUI.ViewModels
{
    class RelatedIssuesList
    {
        public int id { get; set; }
    }
}
