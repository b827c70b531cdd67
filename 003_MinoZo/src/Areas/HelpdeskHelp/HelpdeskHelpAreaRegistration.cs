/*
 * Registers an MVC area and maps its single default route, sending HelpdeskHelp-prefixed URLs to
 * the area's controllers.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.HelpdeskHelp
{
    public class HelpdeskHelpAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "HelpdeskHelp";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "HelpdeskHelp_default",
                "HelpdeskHelp/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
