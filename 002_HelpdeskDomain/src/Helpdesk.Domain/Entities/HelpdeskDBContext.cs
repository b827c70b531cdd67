using System;
using System.Linq;
using System.Web;

namespace Helpdesk.Domain.Entities
{
    public static class HelpdeskDBContext
    {
        public static MinoZoDB Context
        {
            get
            {
                string ContextKey = HttpContext.Current.GetHashCode().ToString("x");
                if (!HttpContext.Current.Items.Contains(ContextKey))
                {
                    HttpContext.Current.Items.Add(ContextKey, new MinoZoDB());
                }
            
                return HttpContext.Current.Items[ContextKey] as MinoZoDB;
            }
        }

    }
}
