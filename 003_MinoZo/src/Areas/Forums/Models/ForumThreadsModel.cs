/*
 * Builds the view model for one page of forum threads in three ways: threads of a category,
 * threads whose title contains search text (optionally within a category), or threads written by a
 * given user. Each constructor queries the shared database context, sorts newest first so page one
 * holds the latest threads, and passes the query and page number to the paging helper.
 */
using System;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Forums;
using Helpdesk.WebUI.Helpers;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Forums.Models
{
    public class ForumThreadsModel
    {
        public ForumCategory forum { get; set; }
        public PagedList<ForumThread> forumThreads { get; set; }

        private PagedListHelper<ForumThread> pageHelper = null;

        public ForumThreadsModel(int categoryId, int? page)
        {
            pageHelper = new PagedListHelper<ForumThread>();
            MinoZoDB DB = HelpdeskDBContext.Context;

            IOrderedQueryable<ForumThread> threads = DB.forumThread.Where(f => f.categoryId == categoryId).OrderByDescending(f => f.createdDate);
            this.forumThreads = pageHelper.GetPagedEntityLists(threads, page);
            // Find returns null when no category has this id, leaving forum null.
            this.forum = DB.forumCategory.Find(categoryId);
        }

        public ForumThreadsModel(String searchStr, int? categoryId, int? page)
        {
            pageHelper = new PagedListHelper<ForumThread>();
            MinoZoDB DB = HelpdeskDBContext.Context;

            IQueryable<ForumThread> threads = DB.forumThread.Where(f => f.title.Contains(searchStr));
            // A category id of 0 is treated like no id, so the search spans every category and
            // forum stays null.
            if (categoryId.HasValue && categoryId != 0)
            {
                threads = threads.Where(f => f.categoryId == categoryId);
                // The category is read from the first matching thread, so if the search finds
                // nothing in that category, forum stays null even when the category exists.
                ForumThread firstThread = threads.FirstOrDefault();
                forum = firstThread != null ? firstThread.category : null;
            }

            threads = threads.OrderByDescending(t => t.createdDate);

            this.forumThreads = pageHelper.GetPagedEntityLists(threads, page);
        }

        public ForumThreadsModel(string currentUsername, int? page)
        {
            pageHelper = new PagedListHelper<ForumThread>();
            MinoZoDB DB = HelpdeskDBContext.Context;

            // Matches threads by the author's user name; forum is never set by this constructor.
            IOrderedQueryable<ForumThread> threads = DB.forumThread.Where(t => t.authorUser.userName == currentUsername).OrderByDescending(f => f.createdDate);
            this.forumThreads = pageHelper.GetPagedEntityLists(threads, page);
        }
    }
}
