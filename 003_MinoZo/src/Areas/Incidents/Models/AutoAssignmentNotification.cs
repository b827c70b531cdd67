/*
 * Carries the technician email address, subject and body of one auto-assignment notification.
 */
using System.Web;

namespace Helpdesk.WebUI.Areas.Incidents.Models
{
    public class AutoAssignmentNotification
    {
        public string techEmail { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
    }
}
