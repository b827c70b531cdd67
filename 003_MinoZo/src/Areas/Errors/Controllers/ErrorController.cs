/*
 * Controller for the Errors area that renders the generic error page, the not-found page and a
 * no-license page. Every response from it is output-cached.
 */
using System;
using System.Web.Mvc;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.Errors.Controllers
{
    /// <summary>
    /// Cached copies vary by every parameter and by the Cookie header, so requests with different
    /// cookies get separate cached pages; Duration is in seconds.
    /// </summary>
    [OutputCache(VaryByParam = "*", Duration = 18640, VaryByHeader = "Cookie")]
    public class ErrorController : Controller
    {
        public ActionResult Index()
        {
            return View("Error");
        }

        public ActionResult Error404()
        {
            return View("Error404");
        }

        public ActionResult NoLicense()
        {
            return View("");
        }

    }
}
