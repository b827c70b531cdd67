/*
 * Registers the UserMgt MVC area and its default route so requests under the UserMgt/ prefix reach
 * that area's controllers.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.UserMgt 
{
    public class UserMgtAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get {
                return "UserMgt";
            }
        }
        
        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The controller has no default, so the bare UserMgt/ path does not match; UserMgt/X
            // runs action Index of controller X with no id.
            context.MapRoute(
                "UserMgt_default",
                "UserMgt/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
