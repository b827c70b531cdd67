using System;
using System.Collections.Generic;
using System.Linq;

namespace Helpdesk.WebUI.Helpers
{
    /// <summary>
    /// One page of a list, with what a view needs to link to the other pages. Pages count from 0.
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(IQueryable<T> source, int pageIndex, int pageSize)
        {
            PageIndex = pageIndex;
            TotalCount = source.Count();
            TotalPages = (int)Math.Ceiling(TotalCount / (double)pageSize);
            AddRange(source.Skip(pageIndex * pageSize).Take(pageSize));
        }

        public int PageIndex { get; private set; }
        public int TotalCount { get; private set; }
        public int TotalPages { get; private set; }

        public bool HasPreviousPage
        {
            get { return PageIndex > 0; }
        }

        public bool HasNextPage
        {
            get { return PageIndex + 1 < TotalPages; }
        }
    }

    public class PagedListHelper<T>
    {
        public const int PageSize = 10;

        /// <summary>
        /// Gives page "page" (0 when null) of an ordered query.
        /// </summary>
        public PagedList<T> GetPagedEntityLists(IQueryable<T> entities, int? page)
        {
            return new PagedList<T>(entities, page ?? 0, PageSize);
        }
    }
}
