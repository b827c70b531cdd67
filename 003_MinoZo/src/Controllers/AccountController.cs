using System.Web.Mvc;
using WebMatrix.WebData;

namespace Helpdesk.WebUI.Controllers
{
    /// <summary>
    /// Signs users in and out through WebSecurity (forms authentication).
    /// </summary>
    public class AccountController : CalvivelBaseController
    {
        [AllowAnonymous]
        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [AllowAnonymous]
        [HttpPost]
        public ActionResult Login(string userName, string password, bool rememberMe = false, string returnUrl = null)
        {
            if (WebSecurity.Login(userName, password, rememberMe))
            {
                if (Url.IsLocalUrl(returnUrl))
                {
                    return Redirect(returnUrl);
                }
                return RedirectToAction("Index", "Home");
            }
            ModelState.AddModelError("", "The user name or password provided is incorrect.");
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [HttpPost]
        public ActionResult LogOff()
        {
            WebSecurity.Logout();
            return RedirectToAction("Login");
        }
    }
}
