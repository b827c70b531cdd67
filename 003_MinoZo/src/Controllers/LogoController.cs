/*
 * Manages the site logo, which is kept in the row with key 1. Admins upload a replacement through
 * UpdateLogo. GetLogoFile has no Authorize attribute of its own and returns the stored bytes with
 * a server-side cache of one hour. Version is reset after each saved upload, which the note below
 * ties to the logo cache key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;

using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models;

namespace Helpdesk.WebUI.Controllers
{
    public class LogoController : CalvivelBaseController
    {
        const int DISPLAY_LOGOID = 1;

        /// <summary>Changes with each upload; the cached logo varies by it (MvcApplication.GetVaryByCustomString).</summary>
        public static long Version = DateTime.UtcNow.Ticks;

        [Authorize(Roles = "admin")]
        [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
        public ActionResult Index()
        {
            return View();
        }

        [Authorize(Roles = "admin")]
        [HttpPost]
        public ActionResult UpdateLogo()
        {
            var db = HelpdeskDBContext.Context;
            Logo displayLogo = db.logo.Find(DISPLAY_LOGOID);

            foreach (string inputTagName in Request.Files)
            {
                HttpPostedFileBase file = Request.Files[inputTagName];

                // Empty file inputs are skipped. Every non-empty file overwrites the same row, so
                // when several files are posted the last one wins.
                if (file.ContentLength > 0)
                {
                    // Keeps only the text after the last backslash, so a full Windows path such as
                    // C:\img\logo.png is stored as logo.png. A name with no backslash gives index
                    // -1 and is kept whole.
                    displayLogo.fileName = file.FileName.Substring(file.FileName.LastIndexOf("\\") + 1);
                    displayLogo.mimetype = file.ContentType;

                    MemoryStream target = new MemoryStream();
                    file.InputStream.CopyTo(target);
                    byte[] data = target.ToArray();
                    displayLogo.logoFile = data;
                    db.SaveChanges();
                    // The new tick value is taken only after SaveChanges, so it changes only after
                    // the new bytes are stored.
                    Version = DateTime.UtcNow.Ticks;
                }
            }

            return RedirectToAction("Index", "Main", new { area = "Admin" });
        }

        [HttpGet]
        [OutputCache(Duration = 3600, VaryByParam = "*", VaryByCustom = "logo", Location = OutputCacheLocation.Server)]
        public FileContentResult GetLogoFile(int id = DISPLAY_LOGOID)
        {
            var db = HelpdeskDBContext.Context;
            Logo logo = db.logo.Find(id);
            return File(logo.logoFile, logo.mimetype, logo.fileName);
        }
    }
}
