/*
 * Prepares a user edit page with role, client, project, department and personnel group select
 * lists, each preselecting the user's current value. Role names come from the role table. For an
 * existing user (nonzero userId), the roles they hold are looked up by user name through the
 * ASP.NET role provider and preselected; a new user gets none selected.
 */
using System.Collections.Generic;
using System.Linq;
using Helpdesk.Domain.Entities.Security;
using System.Web.Mvc;
using System.ComponentModel;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities;
using System.Web.Security;

namespace Helpdesk.WebUI.ViewModels {
    public class EditUserViewModel {
        public CalvivelUser user { get; set; }
        /// <summary>
        /// Not filled by the constructor.
        /// </summary>
        public string password { get; set; }
        [DisplayName("Roles")]
        public MultiSelectList roles { get; set; }
        public IEnumerable<SelectListItem> clients { get; set; }
        public IEnumerable<SelectListItem> projects { get; set; }
        public IEnumerable<SelectListItem> depts { get; set; }
        public IEnumerable<SelectListItem> groupNames { get; set; }

        public EditUserViewModel(CalvivelUser user, MinoZoDB db) {
            this.user = user;
            if (user.userId == 0) {
                this.roles = new MultiSelectList(
                    db.role.Select(r => r.roleName).ToList());
            } else {
                this.roles = new MultiSelectList(db.role.Select(r => r.roleName).ToList(), Roles.GetRolesForUser(user.userName).ToList());
            }
            
            clients = new SelectList(db.clients, "ID", "clientName", user.clientId);
            projects = new SelectList(db.projects, "ID", "projectName", user.projectId);
            depts = new SelectList(db.departments, "ID", "deptName", user.deptno);
            groupNames = new SelectList(db.personnelGroup, "ID", "groupName", user.personnelGroup);
        }
    }
}
