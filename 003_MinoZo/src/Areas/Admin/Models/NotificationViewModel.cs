/*
 * Wraps a notification with an action string and the fixed delivery type choices for the
 * notification form. Each constructor sets the notification a different way (new, loaded by ID, or
 * taken from a posted object) and then builds the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities;
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Admin.Models
{
    public class NotificationViewModel
    {
        public virtual Notification notif { get; set; }

        public virtual String action { get; set; }

        public virtual IEnumerable<SelectListItem> notifType { get; set; }

        private void createList()
        {
            // Email is preselected; "web" is the value the client dashboard filters on.
            notifType =
                new[] {
                   new SelectListItem { Text="Email", Value="email", Selected = true},
                   new SelectListItem { Text="SMS", Value="sms" },
                    new SelectListItem { Text="Both", Value="both" },
                    new SelectListItem { Text = "Web Only", Value = "web" },
                };


        }
        
        public NotificationViewModel(String act)
        {
            notif = new Notification();
            action = act;
            createList();            
        }

        public NotificationViewModel(int id, String act)
        {

            MinoZoDB db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;
            // FirstOrDefault leaves notif null when no notification has this ID.
            notif = db.notification.FirstOrDefault(n => n.ID == id);
            action = act;
            createList();

        }

        public NotificationViewModel(Notification notif, String act)
        {
            this.notif = notif;
            action = act;
            createList();

            


        }

    }
}
