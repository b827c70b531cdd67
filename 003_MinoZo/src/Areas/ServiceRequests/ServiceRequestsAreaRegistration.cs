/*
 * Registers the ServiceRequests MVC area, routing URLs under ServiceRequests/ to its controllers,
 * with the action defaulting to Index and the id optional.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.ServiceRequests
{
    public class ServiceRequestsAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ServiceRequests";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
             // The controller segment has no default, so a bare ServiceRequests/ URL does not
             // match this route.
             context.MapRoute("ServiceRequests_default","ServiceRequests/{controller}/{action}/{id}", new { action = "Index", id = UrlParameter.Optional });
        }
    }
}
