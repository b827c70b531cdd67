/*
 * Builds the view models for the knowledge-base area: a category listing and a paged title search.
 * Both constructors read the shared static HelpdeskDBContext.Context. They fill the category
 * dropdown from rows with no parent and the subcategory dropdown from rows with one. When isClient
 * is true, they keep only articles flagged endUserKB. The list model filters by category and an
 * optional subcategory and counts articles per category. The search model adds optional filters to
 * a newest-first query and passes the result to PagedListHelper.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.KB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Helpdesk.WebUI.Areas.KB.Models
{
    public class KBListViewModel
    {
        public IEnumerable<KBCategoryGroup> kBCategoryGroups { get; set; }
        public IEnumerable<Helpdesk.Domain.Entities.KB.KnowledgeBase> kb { get; set; }
        public string pageTitle { get; set; }
        public IEnumerable<System.Web.Mvc.SelectListItem> categories { get; set; }
        public IEnumerable<System.Web.Mvc.SelectListItem> subCategories { get; set; }

        public KBListViewModel(int id, int subCatId, string title, bool isClient)
        {
            var context = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;
            categories = new System.Web.Mvc.SelectList(from c in context.categories where c.parentID == null select c, "ID", "codeDesc");
            subCategories = new System.Web.Mvc.SelectList(from c in context.categories where c.parentID != null select c, "ID", "codeDesc");

            // When isClient is false every article passes; when true, only articles with endUserKB
            // set remain.
            var articles = from k in context.knowledgeBase where (k.endUserKB == true && isClient) || (!isClient) select k;

            articles = articles.AsQueryable().Where(k => k.categoryId == id);

            // A subCatId of zero or below leaves the query filtered by category only.
            if (subCatId > 0)
                articles = articles.Where(k => k.subCategoryId == subCatId);

            // With no matching articles, the title comes from the category row itself: subCatId 0
            // looks up id, while subCatId 5 looks up category 5. Otherwise the title comes from
            // the first article's subcategory or category navigation.
            if (articles.Count() <= 0)
                pageTitle = context.categories.FirstOrDefault(c => c.ID == (subCatId == 0 ? id : subCatId))?.codeDesc;
            else if (subCatId > 0)
                pageTitle = articles.FirstOrDefault().subCategory.codeDesc;
            else
                pageTitle = articles.FirstOrDefault().category.codeDesc;

            kb = articles.OrderBy(k => k.subCategoryId).ToList();

            // Each category row becomes a group whose count covers articles matching it as either
            // category or subcategory, under the same client filter.
            kBCategoryGroups = (

                            from c in context.categories
                            join kc in context.knowledgeBase
                            on c.parentID equals kc.categoryId into g

                            select new KBCategoryGroup()
                            {
                                id = c.ID,
                                parentId = c.parentID,
                                categoryName = c.codeDesc,
                                count = context.knowledgeBase.Where(k => k.categoryId == c.ID || k.subCategoryId == c.ID).Where(k => (k.endUserKB == true && isClient) || (!isClient)).Count()
                            })
                            .OrderBy(c => c.parentId.HasValue ? c.parentId : c.id)
                            .ThenBy(c => c.id)
                            ;
        }

    }

    public class KBSearchViewModel
    {
        public string searchStr { get; set; }
        public int? category { get; set; }
        public int? subCategory { get; set; }
        public string catText { get; set; }
        public string subCatText { get; set; }

        public Helpdesk.WebUI.Helpers.PagedList<KnowledgeBase> searchResults { get; set; }

        private Helpdesk.WebUI.Helpers.PagedListHelper<KnowledgeBase> pageHelper;

        public IEnumerable<System.Web.Mvc.SelectListItem> categories { get; set; }
        public IEnumerable<System.Web.Mvc.SelectListItem> subCategories { get; set; }

        public KBSearchViewModel(string str, bool isClient, int categoryId, int subCategoryId, int? page)
        {
            pageHelper = new Helpdesk.WebUI.Helpers.PagedListHelper<KnowledgeBase>();
            var context = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            categories = new System.Web.Mvc.SelectList(from c in context.categories where c.parentID == null select c, "ID", "codeDesc");
            subCategories = new System.Web.Mvc.SelectList(from c in context.categories where c.parentID != null select c, "ID", "codeDesc");

            // Newest-first ordering is set before the filters, and the later Where calls keep that
            // order.
            IQueryable<KnowledgeBase> articles = context.knowledgeBase.Where(kb => (kb.endUserKB == true && isClient) || (!isClient))
                .OrderByDescending(kb => kb.createdOn);

            // A null or empty search string skips the title filter, so all visible articles are
            // searched.
            if (!String.IsNullOrEmpty(str))
                articles = articles.Where(kb => kb.title.Contains(str));

            if (categoryId > 0)
                articles = articles.Where(kb => kb.categoryId == categoryId);

            if (subCategoryId > 0)
                articles = articles.Where(kb => kb.subCategoryId == subCategoryId);

            searchResults = pageHelper.GetPagedEntityLists(articles, page);

            // Find returns null for an unknown id, so the ?. leaves the text null instead of
            // throwing.
            if (categoryId > 0)
                catText = context.categories.Find(categoryId)?.codeDesc;
            if (subCategoryId > 0)
                subCatText = context.categories.Find(subCategoryId)?.codeDesc;

            searchStr = str;
            // The ints are stored as-is, so an unset filter appears as 0 rather than null.
            category = categoryId;
            subCategory = subCategoryId;
        }

    }
}
