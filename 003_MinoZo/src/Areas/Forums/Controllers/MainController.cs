/*
 * Serves the forum pages: the category list, recent threads, one forum's threads, single threads,
 * posting new threads and replies, marking an answer, search, and the signed-in user's questions.
 * Each action reads from the shared HelpdeskDBContext.Context, and paged lists are built by
 * ForumThreadsModel. Pages with a title in the URL rebuild a slug from the stored name and issue a
 * permanent redirect when the requested title differs, so each page settles on one canonical
 * address. Writes find the current user by matching User.Identity.Name against DB.user, then save
 * and redirect to Edit, which is also the thread view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Helpers;
using Helpdesk.WebUI.ViewModels;
using Helpdesk.WebUI.Areas.Forums.Models;
using Helpdesk.Domain.Entities.Forums;
using Helpdesk.WebUI.Controllers;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.WebUI.EmailIntegration;
using System.Text;

namespace Helpdesk.WebUI.Areas.Forums.Controllers
{
    public class MainController : CalvivelBaseController
    {
        public ActionResult Index()
        {
            MinoZoDB DB = HelpdeskDBContext.Context;
            List<ForumCategory> cats = DB.forumCategory.ToList();

            return View(cats);
        }

        public ActionResult LatestForumThreads()
        {
            MinoZoDB DB = HelpdeskDBContext.Context;
            // The five threads with the latest createdDate, newest first.
            var top5 = DB.forumThread.OrderByDescending(f => f.createdDate).Take(5);
            return View(top5);
        }

        public ActionResult GetThreadsForForum(int id, string title, int? page)
        {
            ForumThreadsModel model = new ForumThreadsModel(id, page);

            string seoTitle = model.forum.forumName.ToSeoUrl();
            // A missing title is treated as empty, so a bare id URL is redirected to the slug form
            // whenever the slug is non-empty.
            string cleanTitle = (title ?? "").ToLower();
            if (seoTitle != cleanTitle)
            {
                // The page number is carried into the redirect so the requested position is kept.
                return RedirectToActionPermanent("GetThreadsForForum", "Main", new { id = id, title = seoTitle, page = page, area = "Forums" });
            }

            return View(model);
        }

        public ActionResult Details(int id, string title)
        {
            MinoZoDB DB = HelpdeskDBContext.Context;

            ForumThread thread = DB.forumThread.Find(id);
            if (thread == null)
                return HttpNotFound();
            string seoTitle = thread.title.ToSeoUrl();
            string cleanTitle = (title ?? "").ToLower();
            // The slug is cut before the comparison, so the canonical URL uses the cut form. For
            // example, an 85-character slug becomes a 70-character segment, and a request carrying
            // all 85 characters is redirected to it.
            if (seoTitle.Length > 70)
            {
                seoTitle = seoTitle.Substring(0, 70);
            }
            ViewBag.pageTitle = seoTitle;

            if (seoTitle != cleanTitle)
            {
                return RedirectToActionPermanent("Details", "Main", new { id = id, title = seoTitle, area = "Forums" });
            }

            // Renders the same Edit view and model as Edit, but the canonical redirect above
            // points back to Details.
            return View("Edit", new ForumViewModel(thread, DB));
        }

        [Authorize]
        public ActionResult Create(int id)
        {
            // Only pre-fills the category from the route id; nothing is saved until the POST.
            ForumThread thread = new ForumThread()
            {
                categoryId = id
            };

            return View(thread);
        }

        [Authorize]
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Create(ForumThread thread)
        {
            MinoZoDB DB = HelpdeskDBContext.Context;

            if (ModelState.IsValid)
            {
                try
                {
                    // Author, flags, view count and date are set on the server, replacing any
                    // values bound from the form.
                    thread.authorId = DB.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                    thread.isAnswered = false;
                    thread.isDuplicate = false;
                    thread.numberView = 0;
                    thread.createdDate = DateTime.Now;

                    DB.forumThread.Add(thread);
                    DB.SaveChanges();
                    // thread.ID is read after SaveChanges, so the redirect uses the key assigned
                    // on save.
                    return RedirectToAction("Edit", new { id = thread.ID });
                }
                catch
                {
                    throw;
                }
            }

               // An invalid model re-renders the form with the posted values and validation
               // messages.
               return View(thread);
        }

        public ActionResult Edit(int id, string title)
        {
            MinoZoDB DB = HelpdeskDBContext.Context;

            ForumThread thread = DB.forumThread.Find(id);
            if (thread == null)
                return HttpNotFound();
            string seoTitle = thread.title.ToSeoUrl();
            string cleanTitle = (title ?? "").ToLower();
            if (seoTitle.Length > 70)
            {
                seoTitle = seoTitle.Substring(0, 70);
            }
            ViewBag.pageTitle = seoTitle;

            if (seoTitle != cleanTitle)
            {
                return RedirectToActionPermanent("Edit", "Main", new { id = id, title = seoTitle, area = "Forums" });
            }

            return View(new ForumViewModel(thread, DB));
        }

        [Authorize]
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Edit(int id, FormCollection coll)
        {
            MinoZoDB DB = HelpdeskDBContext.Context;

            ForumThread thread = null;
            try
            {
                thread = DB.forumThread.Find(id);
                ForumMessage message = new ForumMessage();
                message.threadId = id;
                // The body is read by the form field name, so the view's input must keep the name
                // "message.msgBody".
                message.msgBody = coll["message.msgBody"];
                message.authorId = DB.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                message.createdDate = DateTime.Now;
                message.thread = thread;

                DB.forumMessage.Add(message);
                // The reply is stored before any email is built. If sending then fails, the reply
                // stays saved and the exception still propagates.
                DB.SaveChanges();

                // The notice goes only to the thread's author, not to other people who replied.
                if (thread.isEmailReponses)
                {
                    CalvivelUser user = DB.user.Find(thread.authorId);
                    StringBuilder sb = new StringBuilder();

                    sb.Append("<p>Dear ").Append(user.firstName).
                        AppendLine(",</p>").
                        Append("<p>You have received a reply to the thread - ").
                        Append(thread.title).
                        Append(" - ").
                        Append("that you are subscribed to on the ").
                        Append(Helpdesk.WebUI.Helpers.CustomizationLoader.Customization.forumName).
                        AppendLine(".</p>").
                        AppendLine("<p>To view this thread, please click on the link below </p>").
                        Append(string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"))).
                        Append("Forums/Main/Edit/").AppendLine(id.ToString());

                    ProcessEmail email = new ProcessEmail();
                    email.SendEmail(user.email, "Reply To Thread - " + thread.title, sb.ToString(), null);
                }
            }
            catch(Exception ex)
            {
                // Logged and rethrown, so the caller still sees the error.
                log.Debug("Exception raised in Forums.Edit", ex);
                throw;
            }

            return RedirectToAction("Edit", new { id = thread.ID });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [Authorize]
        public ActionResult SetAsAnswer(int threadId, int messageId)
        {
            MinoZoDB DB = HelpdeskDBContext.Context;

            // Matching on both ids means a messageId from another thread finds nothing and gives a
            // 404.
            ForumMessage message = DB.forumMessage.FirstOrDefault(m => m.ID == messageId && m.threadId == threadId);
            ForumThread thread = DB.forumThread.FirstOrDefault(t => t.ID == threadId);
            // only the thread's author marks one of its replies as the answer
            if (message == null || thread.authorUser.userName != User.Identity.Name)
                return HttpNotFound();
            try
            {
                // Other messages already flagged as the answer are not cleared here, so more than
                // one message can carry the flag.
                message.isAnswer = true;
                thread.isAnswered = true;
                DB.SaveChanges();
            }
            catch
            {
                throw;
            }

            return RedirectToAction("Edit", new { id = threadId });
        }

        public ActionResult Search(String searchStr, int? id, int page = 0)
        {
            // A null search becomes an empty string. This three-argument overload is the search
            // form of ForumThreadsModel, separate from the two-argument forms used for a forum
            // listing and for a user's questions.
            ForumThreadsModel model = new ForumThreadsModel(searchStr ?? "", id, page);

            ViewBag.searchStr = searchStr;
            return View(model);
        }

        [Authorize]
        public ActionResult MyQuestions(int page = 0)
        {

            // The user name, not an id, selects whose threads are listed. The page defaults to 0
            // here, while GetThreadsForForum passes a nullable page.
            ForumThreadsModel model = new ForumThreadsModel(User.Identity.Name, page);

            return View(model);
        }

    }
}
