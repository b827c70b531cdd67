/*
 * Registers the Feedback area's only route. It sets no default controller, so URLs must name one,
 * such as UserFeedback, while the id may be omitted.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Feedback
{
    public class FeedbackAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Feedback";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Feedback_default",
                "Feedback/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
