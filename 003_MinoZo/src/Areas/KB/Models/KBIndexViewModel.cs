/*
 * Gathers the data for the KB home page: category dropdowns, the five most-viewed and five newest
 * articles, and per-category article counts. The queries are deferred LINQ and run only when
 * enumerated, for example when the view renders.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.KB;

namespace Helpdesk.WebUI.Areas.KB.Models
{
    public class KBIndexViewModel
    {
        public IEnumerable<SelectListItem> categories { get; set; }
        public IEnumerable<SelectListItem> subCategories { get; set; }

        public IEnumerable<KBListArticle> topKBArticles { get; set; }
        public IEnumerable<KBListArticle> latestKBArticles { get; set; }
        
        public IEnumerable<KBCategoryGroup> kBCategoryGroups { get; set; }
        
        public KBIndexViewModel(bool isClient)
        {

            var context = HelpdeskDBContext.Context;

            // Categories with no parent fill the first list and those with a parent fill the
            // second; each item's value is ID and its text is codeDesc.
            categories = new SelectList(context.categories.Where(c => c.parentID == null), "ID", "codeDesc");
            subCategories = new SelectList(context.categories.Where(c => c.parentID != null), "ID", "codeDesc");

            // && binds tighter than ||. With isClient true, only endUserKB articles pass; with
            // false, every article passes.
            topKBArticles = context.knowledgeBase
                .Where(kb => kb.endUserKB == true && isClient || !isClient)
                .OrderByDescending(kb => kb.numberOfViews)
                .Select(kb => new KBListArticle
                {
                    id = kb.ID,
                    title = kb.title,
                    categoryId = kb.categoryId,
                    subCategoryId = kb.subCategoryId
                })
                .Take(5);



            latestKBArticles = context.knowledgeBase
                .Where(kb => kb.endUserKB == true && isClient || !isClient)
                .OrderByDescending(kb => kb.createdOn)
                .Select(kb => new KBListArticle
                {
                    id = kb.ID,
                    title = kb.title,
                    categoryId = kb.categoryId,
                    subCategoryId = kb.subCategoryId
                })
                .Take(5);

            // Each group's count is a separate subquery of articles whose category or subcategory
            // is this category's ID, under the same client filter. Groups sort by parent ID (or
            // their own ID if top-level), then by ID. For example, top-level 3 sorts as (3,3) and
            // its child 7 as (3,7), so 3 comes just before 7.
            kBCategoryGroups = context.categories
                .GroupJoin(context.knowledgeBase, 
                    c => c.parentID,
                    k => (int?)k.categoryId,
                    (c, kc) => new KBCategoryGroup 
                    { 
                        id = c.ID,
                        parentId = c.parentID,
                        categoryName = c.codeDesc,
                        count = context.knowledgeBase.Where(kb => kb.categoryId == c.ID || kb.subCategoryId == c.ID).Where(kb => kb.endUserKB == true && isClient || !isClient).Count()
                    }
                )
                .OrderBy(c => c.parentId.HasValue ? c.parentId : c.id)
                .ThenBy(c => c.id);
        }

    }

    public class KBListArticle
    {
        public int id { get; set; }
        public string title { get; set; }
        public int categoryId { get; set; }
        public int subCategoryId { get; set; }
    }

    public class KBCategoryGroup
    {
        public int id { get; set; }
        public int? parentId { get; set; }
        public string categoryName { get; set; }
        public int count { get; set; }
    }

}
