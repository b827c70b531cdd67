/*
 * Lets admins view and change archive preferences: Index renders a fresh ArchivePrefViewModel, and
 * Edit writes the posted form back. Edit reads form keys shaped "<type>.<field>", updates each
 * ArchivePref row's isArchive and archiveDays, then saves once and redirects to Index.
 */
namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    using System.Web.Mvc;
    using Helpdesk.WebUI.ViewModels;
    using Helpdesk.Domain.Entities;
    using Helpdesk.Domain.Entities.Admin;
	using Helpdesk.Domain;
    using System.Web;

    /// <summary>
    /// Class ArchivePreferencesController.
    /// </summary>
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class ArchivePreferencesController : Controller
    {
        //
        //GET /ArchivePreferences/

        /// <summary>
        /// Indexes this instance.
        /// </summary>
        /// <returns>ActionResult.</returns>
        public ActionResult Index()
        {
            return View(new ArchivePrefViewModel());
        }

        //
        // POST: /Admin/ArchivePreferences/Edit 

        /// <summary>
        /// Edits the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns>ActionResult.</returns>
        [HttpPost]
        public ActionResult Edit(FormCollection collection)
        {
            var _db = HelpdeskDBContext.Context;

            var prevType = "";
            foreach (string s in collection.AllKeys)
            {
                int index = s.IndexOf(".");
                if (index > 0)
                {
                    // Keys without a dot, or starting with one, are skipped; "Tickets.archiveDays"
                    // gives the type "Tickets".
                    var type = s.Substring(0, index < 0 ? s.Length : index);
                    // Every type must also post "<type>.ID"; if it is missing or not numeric,
                    // int.Parse throws.
                    var id = int.Parse(collection[type + ".ID"]);

                    // Consecutive keys share a type, so each row is updated once per run of keys
                    // rather than once per field.
                    if (type != prevType)
                    {
                        ArchivePref aref = _db.archivePref.Find(id);
                        var checkTmp = collection[type + ".isArchive"];
                        // A checked MVC checkbox posts "true,false" and an unchecked one posts
                        // "false", so the text before the first comma is the real value.
                        aref.isArchive = bool.Parse(checkTmp.Substring(0, checkTmp.IndexOf(",") < 0 ? checkTmp.Length : checkTmp.IndexOf(",")));
                        var archiveDays = 0;
                        // A blank or non-numeric day count becomes 0.
                        int.TryParse(collection[type + ".archiveDays"], out archiveDays);
                        aref.archiveDays = archiveDays;

                        prevType = type;
                    }
                }
            }

            _db.SaveChanges();
            
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Cancels the action.
        /// </summary>
        /// <returns>ActionResult.</returns>
        public ActionResult CancelAction()
        {
            // Returns to the Admin area's Main index without saving anything.
            return RedirectToAction("Index", "Main", new { area = "Admin" });
        }
    }
}
