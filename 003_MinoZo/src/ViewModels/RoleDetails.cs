/*
 * Holds a role's GUID identifier and its name.
 */
using System;

namespace Helpdesk.WebUI.ViewModels {
    public class RoleDetails {

        public Guid roleId { get; set; }
        public string roleName { get; set; }
    }
}
