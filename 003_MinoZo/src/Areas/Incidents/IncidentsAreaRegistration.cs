/*
 * Registers the Incidents area with two routes, and their order matters. The RelatedIssues route
 * comes first, so a URL like Incidents/RelatedIssues/Index/42/Tickets/Incidents binds 42 to
 * parentId, Tickets to controllerName and Incidents to areaName. Any other Incidents URL falls
 * through to the default controller/action/id route.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Incidents
{
    public class IncidentsAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Incidents";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Related_Incidents",
                "Incidents/RelatedIssues/{action}/{parentId}/{controllerName}/{areaName}",
                new { controller = "RelatedIssues", action = "Index", parentId = UrlParameter.Optional, controllerName = UrlParameter.Optional, areaName = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Areas.Incidents.Controllers" }
            );

            context.MapRoute(
                "Incidents_default",
                "Incidents/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Areas.Incidents.Controllers" }
            );
        }
    }
}
