/*
 * Handles license registration. GET Register shows the form along with a message and an
 * allowOtherPages flag read from session. POST Register passes the serial number, client name and
 * organization to License.Register, whose true or false result decides whether the form is shown
 * again with an error or the success view is shown.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

using Helpdesk.WebUI.Models.License;

namespace Helpdesk.WebUI.Controllers
{
    public class LicenseController : CalvivelBaseController
    { 
        public ActionResult Index()
        {
            return RedirectToActionPermanent("Register");
        }

        [HttpGet]
        public ActionResult Register()
        {
            ViewBag.message = Session["message"];
            ViewBag.allowOtherPages = Session["allowOtherPages"];
            return View(new RegisterModel());
        }

        [HttpPost]
        public ActionResult Register(RegisterModel reg)
        {
            if (ModelState.IsValid)
            {
                if (!License.Register(reg.serialNum, reg.clientName, reg.organization))
                {
                    ModelState.AddModelError("Invalid Serial Number", "Invalid Serial Number.  Please try again");
                    ViewBag.message = "Invalid Serial Number. Please try again";
                    return View(reg);
                }
                else
                {
                    // Clears the two session entries that the form shows, so later visits to
                    // Register no longer show the old message or flag.
                    Session.Remove("message");
                    Session.Remove("allowOtherPages");
                    return View("RegisterSuccess");
                }
            }

            // An invalid model state shows the form again with the same session values the GET
            // action uses.
            ViewBag.message = Session["message"];
            ViewBag.allowOtherPages = Session["allowOtherPages"];
            return View(reg);
        }
    }
}
