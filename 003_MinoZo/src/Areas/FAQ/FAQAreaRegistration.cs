/*
 * Registers the FAQ area route, which defaults to the Main controller's Index action. The
 * namespace argument limits controller lookup for these URLs to the FAQ controllers namespace, so
 * a same-named controller elsewhere is not picked.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.FAQ
{
    public class FAQAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "FAQ";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "FAQ_default",
                "FAQ/{controller}/{action}/{id}",
                new { controller = "Main", action = "Index", id = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Areas.FAQ.Controllers" }
            );
        }
    }
}
