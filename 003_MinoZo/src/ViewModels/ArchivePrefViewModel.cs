/*
 * Loads every archive preference row from the shared database context into a list when
 * constructed, so each new instance queries again.
 */
using Helpdesk.Domain.Entities.Admin;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.ViewModels
{
    public class ArchivePrefViewModel
    {
        public List<ArchivePref> archPref { get; set; }

        public ArchivePrefViewModel()
        {
            var db = HelpdeskDBContext.Context;
            archPref = db.archivePref.ToList();
        }
    }
}
