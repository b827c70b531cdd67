/*
 * Registers the Errors area with a single route. Its defaults give no controller, so an Errors URL
 * must name one, while the action falls back to Index and the id may be omitted.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Errors
{
    public class ErrorsAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Errors";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Errors_default",
                "Errors/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
