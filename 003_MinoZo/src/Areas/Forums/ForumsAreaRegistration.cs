/*
 * Maps the Forums area's URLs onto controllers in the Forums controllers namespace. Routes are
 * tried in the order they are added, so the specific Details, Edit and thread-listing patterns
 * come before the generic controller/action/id pattern that would otherwise catch them.
 */
using System.Web.Mvc;
using Helpdesk.WebUI.Helpers;

namespace Helpdesk.WebUI.Areas.Forums
{
    public class ForumsAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Forums";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Each route limits controller lookup to the Forums controllers namespace, so a
            // same-named controller elsewhere is not chosen. For example,
            // "Forums/Main/Details/5/some-title" matches here with id 5 and title "some-title".
            context.MapRoute(
                "Forum_Detail",
                "Forums/{controller}/Details/{id}/{title}",
                new { controller = "Main", action = "Details", id = UrlParameter.Optional, title = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Areas.Forums.Controllers" }
            );

            context.MapRoute(
                "Forum_Edit",
                "Forums/{controller}/Edit/{id}/{title}",
                new { controller = "Main", action = "Edit", id = UrlParameter.Optional, title = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Areas.Forums.Controllers" }
            );

            // Lists a forum's threads. The page segment is optional and comes after id and title.
            context.MapRoute(
                "Forum_Threads",
                "Forums/{controller}/Get-Forum-Threads/{id}/{title}/{page}",
                new { controller = "Main", action = "GetThreadsForForum", id = UrlParameter.Optional, title = UrlParameter.Optional, page = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Areas.Forums.Controllers" }
            );

            // The same listing without a page segment; the action then receives no page value.
            context.MapRoute(
                "Forum_Threads_no_pagenum",
                "Forums/{controller}/Get-Forum-Threads/{id}/{title}",
                new { controller = "Main", action = "GetThreadsForForum", id = UrlParameter.Optional, title = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Areas.Forums.Controllers" }
            );

            // Fallback for any other Forums URL; a bare "Forums/" goes to Main.Index with no id.
            context.MapRoute(
                "Forums_default",
                "Forums/{controller}/{action}/{id}",
                new { controller = "Main", action = "Index", id = UrlParameter.Optional },
                new[]{"Helpdesk.WebUI.Areas.Forums.Controllers"}
            );
        }
    }
}
