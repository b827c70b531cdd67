/*
 * Serves the helpdesk knowledge base over ASP.NET MVC. It lists, searches, shows, prints, rates
 * and counts views of articles, and lets technicians and managers create and edit them with
 * attached files and uploaded media. Each action gets its own context from
 * HelpdeskDBContext.Context and works through it. MaySee decides whether anonymous visitors and
 * clients may open a single article, and the list and search view models get a flag for the same
 * purpose. Actions whose route carries a title redirect permanently to the slug built by ToSeoUrl,
 * and both Create and Edit posts call addAttachments before their one SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities.KB;
using Helpdesk.Domain.Entities.Issues;
using System.IO;
using Helpdesk.WebUI.ViewModels;
using Helpdesk.WebUI.Helpers;
using Helpdesk.WebUI.Areas.Incidents.ControllerHelper;
using Helpdesk.WebUI.Areas.KB.Models;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Security;
using System.Data.Entity;
using Helpdesk.WebUI.Controllers;
using System.Web.Security;
using Helpdesk.WebUI.Areas.Admin.Models;
using MySql.Data.MySqlClient;

namespace Helpdesk.WebUI.Areas.KB.Controllers
{
    /// <summary>
    /// Cached for ten seconds, with a separate copy for each set of parameter values and each
    /// distinct Cookie header, so users with different cookies are not served one another's cached
    /// pages.
    /// </summary>
    [OutputCache(Duration=10, VaryByParam="*", VaryByHeader="Cookie")]
    public class KnowledgeBaseController : CalvivelBaseController
    {
        /// <summary>
        /// This will show the default knowledge base window for all users
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // The flag is true for anonymous users and for the client role, and false for any
            // other signed-in user.
            return View(new KBIndexViewModel(!User.Identity.IsAuthenticated || User.IsInRole("client")));
        }

        /// <summary>
        /// This will list all KBs identified per categories, title and subCategories
        /// </summary>
        /// <param name="categories"></param>
        /// <param name="title"></param>
        /// <param name="subCategories"></param>
        /// <returns></returns>
        public ActionResult List(int categories, string title, int subCategories = 0)
        {
            var model = new KBListViewModel(categories, subCategories, title, !User.Identity.IsAuthenticated || User.IsInRole("client"));
            ViewBag.pageTitle = model.pageTitle;
            // A missing title counts as an empty string, so the request redirects whenever the
            // slug of the page title is not empty and differs from the lowercased incoming title.
            if (model.pageTitle.ToSeoUrl() != (title ?? "").ToLower())
            {
                // The area must be named because this controller lives in the KB area, and the
                // category values travel along unchanged.
                return RedirectToActionPermanent("List", "KnowledgeBase", new { categories = categories, subCategories = subCategories, title = model.pageTitle.ToSeoUrl(), area = "KB" });
            }
            return View(model);
        }

        /// <summary>
        /// This will detail the KB for the KB id number
        /// </summary>
        /// <param name="id"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public ActionResult Details(int id, string title, string returnUrl, string searchText, int? categories, int? subCategories)
        {
            var db = HelpdeskDBContext.Context;
            KnowledgeBase kb = db.knowledgeBase.Find(id);
            // MaySee returns false for a missing id as well as a hidden article, so both cases
            // give 404 and kb is not null below.
            if (!MaySee(kb))
                return HttpNotFound();

            // These defaults give the view a way back to the list or search it came from when the
            // link carried no such values.
            ViewBag.returnUrl = returnUrl ?? "Index";
            ViewBag.searchText = searchText;
            ViewBag.category = categories ?? 0;
            ViewBag.subCategory = subCategories ?? 0;

            // A title of 100 characters is cut to its first 70 before slugging, and the Edit post
            // builds its redirect title the same way, so the two must stay in step or every save
            // would be followed by a second redirect.
            var shortTitle = kb.title.Length > 70 ? kb.title.Substring(0, 70) : kb.title;
            
            var titleString = shortTitle.ToSeoUrl();
            ViewBag.pageTitle = titleString;
            
            //Unfortunately SEO Attributes and extensions work only with values known at compile time. It wouldn't work here so rather using it this way
            var titleCheck = (title ?? "").ToLower();
            // Any other text in the title, such as an outdated or mistyped one, gets a 301 to the
            // canonical URL, and all the other query values are carried along.
            if (titleString != titleCheck)
            {
                return RedirectToActionPermanent("Details", "KnowledgeBase", new { id = id, title = titleString, area = "KB", returnUrl = returnUrl, searchText = searchText, categories = categories, subCategories = subCategories });
            }

            return View(new EditKnowledgeBaseViewModel(kb, db));
        }

        /// <summary>
        /// This will edit the KB for the KB id number
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Authorize(Roles = "technician, manager")]
        public ActionResult Edit(int id)
        {
            var db = HelpdeskDBContext.Context;
            KnowledgeBase kb = db.knowledgeBase.Find(id);

            // The Create view is shared, and ViewBag.action tells it which post action the form
            // should submit to.
            ViewBag.action = "Edit";

            return View("Create", new EditKnowledgeBaseViewModel(kb, db));
        }

        /// <summary>
        /// This will accept the data edited in the KB edit form and save it to the DB
        /// </summary>
        /// <param name="id"></param>
        /// <param name="collection"></param>
        /// <returns></returns>
        [Authorize(Roles = "technician, manager")]
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Edit(int id, FormCollection collection)
        {
            var db = HelpdeskDBContext.Context;
            KnowledgeBase updatedKB = db.knowledgeBase.Find(id);

            // Binds only the form fields prefixed with "kb" onto the tracked entity; when that
            // fails, the form is shown again with the values that were bound.
            if (TryUpdateModel(updatedKB, "kb"))
            {
                try
                {
                    // Must run before SaveChanges so the new attachments are written in the same
                    // save as the article.
                    addAttachments(updatedKB, db);

                    // The match is case-sensitive, so only the literal text "A href" is changed,
                    // and every occurrence gets target='_blank' so that links open in a new
                    // window.
                    if (updatedKB.details.Contains("A href"))
                    {
                        updatedKB.details = updatedKB.details.Replace("A href", "A target='_blank' href");
                    }

                    updatedKB.modifiedOn = DateTime.Now;
                    // The editor is found by matching userName against the signed-in name.
                    updatedKB.modifiedBy = db.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                    db.SaveChanges();
                    // The redirect title is cut and slugged exactly as in Details, so the link
                    // lands without a further redirect.
                    return RedirectToAction("Details", new { id = id, returnUrl = "Index", title = updatedKB.title.Length > 70 ? updatedKB.title.Substring(0, 70).ToSeoUrl() : updatedKB.title.ToSeoUrl(), categories = updatedKB.categoryId, subCategories = updatedKB.subCategoryId });
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                return View("Create", new EditKnowledgeBaseViewModel(updatedKB, db));
            }
        }

        /// <summary>
        /// This will create a new KB article
        /// </summary>
        /// <returns></returns>
        [Authorize(Roles = "technician, manager")]
        [HttpGet]
        public ActionResult Create()
        {
            var db = HelpdeskDBContext.Context;
            KnowledgeBase kb = new KnowledgeBase();
            // New articles start out visible to both end users and admins, and the form shows
            // these as its defaults.
            kb.endUserKB = true;
            kb.adminKB = true;
            
            ViewBag.action = "Create";
            
            return View("Create", new EditKnowledgeBaseViewModel(kb, db));
        }

        /// <summary>
        /// This will accept a form post and save a new KB article to the database
        /// </summary>
        /// <param name="kb"></param>
        /// <returns></returns>
        [HttpPost]
        [Authorize(Roles = "technician, manager")]
        [ValidateInput(false)]
        public ActionResult Create(KnowledgeBase kb)
        {
            var db = HelpdeskDBContext.Context;
            
            if (ModelState.IsValid)
            {
                try
                {
                    addAttachments(kb, db);

                    if (kb.details.Contains("A href"))
                    {
                        kb.details = kb.details.Replace("A href", "A target='_blank' href");
                    }

                    // New articles are approved at once and start with zeroed rating counters,
                    // which Rate then adds to.
                    kb.approved = true;
                    kb.createdOn = DateTime.Now;
                    kb.createdBy = db.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                    kb.rating = 0;
                    kb.totalRaters = 0;
                    kb.averageRating = 0.0M;
                    db.knowledgeBase.Add(kb);
                    db.SaveChanges();
                    
                    // After a create the user goes to the index, not to the new article.
                    return RedirectToAction("Index");
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                return View("Create",new EditKnowledgeBaseViewModel(kb, db));
            }
            
        }

        /// <summary>
        /// Goes through every file input in the request, skips empty ones, reads each file fully
        /// into memory and links the attachment to the article both ways. It adds to the context
        /// but does not save; the caller's SaveChanges writes everything.
        /// </summary>
        private void addAttachments(KnowledgeBase kb, MinoZoDB db)
        {
            foreach (string file in Request.Files)
            {
                HttpPostedFileBase RequestFile = Request.Files[file];

                if (RequestFile.ContentLength > 0)
                {
                    Attachment attachment = new Attachment();

                    // Keeps only the text after the last backslash, so "C:\docs\manual.pdf"
                    // becomes "manual.pdf"; a name with no backslash stays whole, since
                    // LastIndexOf gives -1 and Substring(0) returns it all.
                    attachment.attachFilename = RequestFile.FileName.Substring(RequestFile.FileName.LastIndexOf("\\") + 1);
                    attachment.attachMimetype = RequestFile.ContentType;
                    MemoryStream target = new MemoryStream();
                    RequestFile.InputStream.CopyTo(target);
                    byte[] data = target.ToArray();
                    attachment.attachment = data;

                    attachment.knowledgeBase = kb;

                    // A new article (ID 0) with no list gets an empty one before the first
                    // attachment is added.
                    if (kb.ID == 0 && kb.attachments == null)
                    {
                        kb.attachments = new List<Attachment>();
                    }
                    kb.attachments.Add(attachment);

                    // Adding to the set as well as to the collection marks the attachment as
                    // Added, so SaveChanges inserts it.
                    db.attachments.Add(attachment);
                }
            }
        }

        [HttpPost]
        [Authorize(Roles = "technician, manager")]
        public ActionResult DeleteAttachment(int id)
        {
            var db = HelpdeskDBContext.Context;
            var attachment = db.attachments.Find(id);
            if (attachment == null)
                return HttpNotFound();
            db.attachments.Remove(attachment);
            db.SaveChanges();
            // The JSON returns the deleted id so the page can remove the matching entry.
            return Json(new { id = id, message = string.Format("Attachment deleted") });
        }

        public ActionResult GetAttachment(int id)
        {
            var db = HelpdeskDBContext.Context;
            var attachment = db.attachments.Find(id);
            // An attachment is served only if its article passes MaySee, so a missing attachment
            // and a hidden article both give 404.
            if (attachment == null || !MaySee(attachment.knowledgeBase))
                return HttpNotFound();

            return File(attachment.attachment, attachment.attachMimetype, attachment.attachFilename);
        }

        public ActionResult PrintKB(int id)
        {
            var db = HelpdeskDBContext.Context;
            var kb = db.knowledgeBase.Find(id);
            if (!MaySee(kb))
                return HttpNotFound();

            MemoryStream memoryStream;
            // The template and logo paths are resolved from the application root, and PrintHelper
            // renders the PDF into memory from them.
            string htmlFile = Server.MapPath("~/HTMLTemplate/PrintKB.htm");
            string logoFile = Server.MapPath("~/Content/Logos/MinoZoLogo.jpg");
            PrintHelper ph = new PrintHelper();
            memoryStream = ph.printKB(kb, htmlFile, logoFile);

            Response.ContentType = "application/pdf";
            string fileName = "KBDetail.pdf";
            // Every printout downloads under the same fixed file name, whatever the article.
            return File(memoryStream.ToArray(), Response.ContentType, fileName);
        }

        [HttpPost]
        public ActionResult UpdateNumberViews(int id)
        {
            var db = HelpdeskDBContext.Context;
            // one statement, so that no view counted at the same time is lost
            db.Database.ExecuteSqlCommand("UPDATE t_knowledgebase SET number_of_views = number_of_views + 1 WHERE ID = @id", new MySqlParameter("id", id));
            // The caller needs only the side effect, so the response is empty.
            return new EmptyResult();
        }

        public ActionResult SearchKB(string searchText, int categories = 0, int subCategories = 0, int page = 0)
        {
            // The search text, the visibility flag, the filters and the page number are all handed
            // to the view model, which does the search.
            KBSearchViewModel model = new KBSearchViewModel(searchText, !User.Identity.IsAuthenticated || User.IsInRole("client"), categories, subCategories, page);
            return View(model);
        }

        public ActionResult GetFileBrowser()
        {
            var db = HelpdeskDBContext.Context;
            // Loads every media row, file bytes included, for the browser view.
            List<Media> media = db.media.ToList();
            return View(media);
        }

        [HttpPost]
        [Authorize(Roles = "technician, manager")]
        public JsonResult SaveMedia(FormCollection coll, HttpPostedFileWrapper FileBrowser)
        {
            log.Debug("In KnowledgeBase.SaveMedia");
            var db = HelpdeskDBContext.Context; 
            // One Media object serves the whole loop, and the JSON at the end reports the ID and
            // name it holds after the loop.
            Media media = new Media();

            log.Debug("In KnowledgeBase.SaveMedia. Empty media created. Now going through files.");
            foreach (string file in Request.Files)
            {
                HttpPostedFileBase RequestFile = Request.Files[file];
                
                log.Debug("In KnowledgeBase.SaveMedia. File found with length " + RequestFile.ContentLength);
                if (RequestFile.ContentLength > 0)
                {
                    media.fileName = RequestFile.FileName.Substring(RequestFile.FileName.LastIndexOf("\\") + 1);
                    media.mimetype = RequestFile.ContentType;
                    log.Debug("In KnowledgeBase.SaveMedia. fileName is " + media.fileName + " and mimetype is " + media.mimetype);
                    MemoryStream target = new MemoryStream();
                    RequestFile.InputStream.CopyTo(target);
                    byte[] data = target.ToArray();
                    media.mediaFile = data;
                    log.Debug("In KnowledgeBase.SaveMedia. File data written.");

                    db.media.Add(media);
                    // Saving inside the loop fills in the media ID that the JSON reply returns.
                    db.SaveChanges();
                    log.Debug("In KnowledgeBase.SaveMedia. Media saved to db. ");
                }
            }

            return Json(new { id = media.ID, name = media.fileName });
        }

        [HttpGet]
        public FileContentResult GetMedia(int id, string filename)
        {
            var db = HelpdeskDBContext.Context;
            var media = db.media.Find(id);

            return File(media.mediaFile, media.mimetype, media.fileName);
        }

        [HttpPost]
        public JsonResult Rate(int id, int score)
        {
            // Allows one rating per browser per article through a cookie named "KBrating" plus the
            // id, for example "KBrating42"; if the cookie is present, nothing changes and isAdded
            // is false.
            if (Request.Cookies["KBrating" + id] != null)
            {
                return Json(new { isAdded = false });
            }
            
            // The cookie holds the rating time and lasts one year, and it is set before the
            // database update.
            Response.Cookies["KBrating" + id].Value = DateTime.Now.ToString();
            Response.Cookies["KBrating" + id].Expires = DateTime.Now.AddYears(1);

            var db = HelpdeskDBContext.Context;
            // one statement, so that no rating given at the same time is lost (MariaDB assigns from left to right)
            db.Database.ExecuteSqlCommand("UPDATE t_knowledgebase SET rating = rating + @score, total_raters = total_raters + 1, average_rating = rating / total_raters WHERE ID = @id",
                new MySqlParameter("score", score), new MySqlParameter("id", id));
            // The article is read back so the reply can report the average and rater count after
            // this rating.
            KnowledgeBase kb = db.knowledgeBase.Find(id);

            return Json(new { ratingAvg = kb.averageRating, totalRaters = kb.totalRaters, isAdded = true });
        }

        /// <summary>
        /// Whether the article exists and the user may read it: clients and visitors read only the end-user articles, as the lists show them.
        /// </summary>
        private bool MaySee(KnowledgeBase kb)
        {
            // Articles marked endUserKB are visible to everyone; all others are visible only to
            // signed-in users outside the client role.
            return kb != null && (kb.endUserKB || (User.Identity.IsAuthenticated && !User.IsInRole("client")));
        }
    }
}
