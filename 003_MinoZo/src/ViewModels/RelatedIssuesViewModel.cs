using System;
using System.Linq;
using System.Linq.Expressions;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.WebUI.Helpers;

namespace Helpdesk.WebUI.ViewModels
{
    /// <summary>
    /// The issues shown when linking issues to a parent issue: those already linked, or those a search finds.
    /// </summary>
    public class RelatedIssuesViewModel
    {
        public int parentId { get; private set; }

        /// <summary>Ids of the issues linked to the parent, whichever side of the link they are on.</summary>
        public int[] relatedIssues { get; private set; }

        public PagedList<Issue> issues { get; private set; }

        public RelatedIssuesViewModel(int parentId, int page)
            : this(parentId, null, page)
        {
        }

        /// <summary>
        /// search null: the issues linked to the parent; else the other issues whose summary contains it.
        /// </summary>
        public RelatedIssuesViewModel(int parentId, string search, int page)
        {
            Load(parentId, search == null ? null : (Expression<Func<Issue, bool>>)(i => i.issueSummary.Contains(search)), page);
        }

        public RelatedIssuesViewModel(int parentId, int categoryId, int subCategoryId, int page)
        {
            Load(parentId, i => i.categoryId == categoryId && (subCategoryId <= 0 || i.subCategoryId == subCategoryId), page);
        }

        private void Load(int parentId, Expression<Func<Issue, bool>> search, int page)
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            this.parentId = parentId;
            int[] related = db.relatedIssues.Where(r => r.parentIssueId == parentId || r.relatedIssueId == parentId)
                .Select(r => r.parentIssueId == parentId ? r.relatedIssueId : r.parentIssueId).ToArray();
            relatedIssues = related;

            IQueryable<Issue> found = search == null
                ? db.issues.Where(i => related.Contains(i.ID))
                : db.issues.Where(search).Where(i => i.ID != parentId);
            issues = new PagedListHelper<Issue>().GetPagedEntityLists(found.OrderByDescending(i => i.ID), page);
        }
    }
}
