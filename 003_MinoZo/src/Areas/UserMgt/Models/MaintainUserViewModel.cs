/*
 * Carries one user entity to and from the user-maintenance view.
 */
using System.Web;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using System.ComponentModel.DataAnnotations;
using Helpdesk.Domain.Entities.Security;

namespace Helpdesk.WebUI.Areas.UserMgt.Models
{
	public class MaintainUserViewModel
    {
        public CalvivelUser user { get; set; }

		/// <summary>
		/// Starting with an empty user lets a view read its fields without a null check.
		/// </summary>
		public MaintainUserViewModel() 
        {
            this.user = new CalvivelUser();
        }
    }
}
