using System.Web.Mvc;

namespace Helpdesk.WebUI.Controllers
{
    /// <summary>
    /// The site's start: sends a signed-in user to the dashboard of their role.
    /// </summary>
    public class HomeController : CalvivelBaseController
    {
        [Authorize]
        public ActionResult Index()
        {
            if (User.IsInRole("technician") || User.IsInRole("manager") || User.IsInRole("admin"))
            {
                return RedirectToAction("Index", "TechHome", new { area = "Dashboard" });
            }
            return RedirectToAction("Index", "ClientHome", new { area = "Dashboard" });
        }
    }
}
