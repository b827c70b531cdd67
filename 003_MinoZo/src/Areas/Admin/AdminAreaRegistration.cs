/*
 * Routes every URL under the Admin prefix to this area's controllers, falling back to the Main
 * controller's Index action when the path stops short.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Admin {
    public class AdminAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        { 
            get 
            {
                return "Admin"; 
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The namespace list restricts matching to the Admin controllers namespace, so a
            // same-named controller elsewhere in the application is not picked for these URLs.
            context.MapRoute("Admin_default", "Admin/{controller}/{action}/{id}",
                new { controller = "Main", action = "Index", id = UrlParameter.Optional },
                     new[] { "Helpdesk.WebUI.Areas.Admin.Controllers" });
        }
    }
}
