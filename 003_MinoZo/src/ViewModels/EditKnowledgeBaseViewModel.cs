/*
 * Prepares a knowledge base edit page. It turns top-level categories and subcategories into select
 * lists, preselecting the article's values when an article is given, and loads that article's
 * attachments. With a null article the lists have no selection and attachments stay null.
 */
using System.Collections.Generic;
using System.Linq;
using Helpdesk.Domain.Entities.KB;
using Helpdesk.Domain.Entities.Admin;
using System.Web.Mvc;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.Domain.Entities;


namespace Helpdesk.WebUI.ViewModels {
    public class EditKnowledgeBaseViewModel {
        public KnowledgeBase kb { get; set; }
        public List<Attachment> attachments { get; set; }
        public IEnumerable<SelectListItem> categories { get; set; }
        public IEnumerable<SelectListItem> subCategories { get; set; }

        public EditKnowledgeBaseViewModel(KnowledgeBase kbase, MinoZoDB db) {
            this.kb = kbase;
            if (kb != null) {
                categories = new SelectList(db.categories.Where(c => c.parentID == null), "ID", "codeDesc", kb.categoryId);
                // Every subcategory is offered, not only those under the article's category.
                subCategories = new SelectList(db.categories.Where(c => c.parentID != null), "ID", "codeDesc", kb.subCategoryId);
				attachments = db.attachments.Where(a => a.knowledgeBaseId == kb.ID).ToList();
            }
            else {
                categories = new SelectList(db.categories.Where(c => c.parentID == null), "ID", "codeDesc");
                subCategories = new SelectList(db.categories.Where(c => c.parentID != null), "ID", "codeDesc");
            }
        }
    }
}
