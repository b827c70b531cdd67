/*
 * Admin pages for site customisation: Index shows the current settings, Update saves a posted
 * CustomizeViewModel, and CustomTheme serves the stored theme text as a stylesheet.
 */
using Helpdesk.WebUI.Helpers;
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    using Domain.Entities;
    using Models;
    using Helpdesk.Domain.Entities.Customization;
    using System;

    public class CustomizeController : AdminController
    {        
        [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
        [Authorize(Roles = DefaultRole.Admin)]        
        public ActionResult Index()
        {
            
            var customizeVM = new CustomizeViewModel();            
            return View(customizeVM);

        }

        
        [Authorize(Roles = DefaultRole.Admin)]
        [HttpPost]
        public ActionResult Update(
           
            CustomizeViewModel cvm)
        {

            // Invalid input is not saved, but the user is still redirected to the admin main page.
            if (this.ModelState.IsValid)
            {
                cvm.UpdateCustomizations();
            }
            return RedirectToAction("Index", "Main", new { area = "Admin" });

        }

      
        /// <summary>
        /// Varies by parameters only, not by cookie, so every user shares the same cached
        /// stylesheet for 10 seconds.
        /// </summary>
        [OutputCache(Duration = 10, VaryByParam = "*")]
        public ContentResult CustomTheme()
        {
            string css = CustomizationLoader.Customization.theme;

            return Content(css,"text/css");
        }

    }
}
