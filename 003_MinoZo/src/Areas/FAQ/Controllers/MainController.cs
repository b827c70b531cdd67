/*
 * Lists FAQ questions and lets technicians and managers add or edit them through one shared
 * partial view, "Create". Each action reads its database context from HelpdeskDBContext.Context.
 * Each form render fills ViewBag.categories with a category drop-down whose values are IDs and
 * whose text is categoryDesc. ViewBag.action tells the shared view whether it is creating or
 * editing, and successful saves redirect to Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.FAQ;

namespace Helpdesk.WebUI.Areas.FAQ.Controllers
{
    public class MainController : Helpdesk.WebUI.Controllers.CalvivelBaseController
    {
        public ActionResult Index()
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            // Questions are grouped by sorting on their category code before they are handed to
            // the view.
            List<FAQCategoryQuestion> q = db.faqQuestion.OrderBy(f => f.categoryCode).ToList();
            return View(q);
        }

        [HttpGet]
        [Authorize(Roles = "technician, manager")]
        public ActionResult Create()
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            FAQCategoryQuestion q = new FAQCategoryQuestion();
            ViewBag.action = "Create";
            ViewBag.categories = new SelectList(db.faqCategory.ToList(), "ID", "categoryDesc");
            return PartialView("Create", q);
        }

        [Authorize(Roles = "technician, manager")]
        [HttpPost]
        public ActionResult Create(FAQCategoryQuestion faq)
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            if (ModelState.IsValid)
            {
                try
                {
                    db.faqQuestion.Add(faq);
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                catch
                {
                    throw;
                }
            }
            // ViewBag does not survive between requests, so the category list is rebuilt before
            // the invalid form is shown again with the posted values and validation errors.
            ViewBag.categories = new SelectList(db.faqCategory.ToList(), "ID", "categoryDesc");
            return PartialView("Create", faq);
        }

        [HttpGet]
        [Authorize(Roles = "technician, manager")]
        public ActionResult Edit(int id)
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            FAQCategoryQuestion q = db.faqQuestion.Find(id);
            ViewBag.action = "Edit";
            ViewBag.categories = new SelectList(db.faqCategory.ToList(), "ID", "categoryDesc");
            return PartialView("Create", q);
        }

        [HttpPost]
        [Authorize(Roles = "technician, manager")]
        public ActionResult Edit(int id, FormCollection collection)
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            FAQCategoryQuestion q = db.faqQuestion.Find(id);
            if (q == null)
                return HttpNotFound();
            // TryUpdateModel copies matching form values onto the entity loaded from the context,
            // so SaveChanges writes the changes without an Add call; if binding or validation
            // fails, the form is shown again.
            if (TryUpdateModel(q))
            {
                try
                {
                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                catch
                {

                    throw;
                }
            }
            ViewBag.categories = new SelectList(db.faqCategory.ToList(), "ID", "categoryDesc");
            return PartialView("Create", q);
        }
    }
}
