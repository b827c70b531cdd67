using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;

namespace Helpdesk.WebUI.Helpers
{
    /// <summary>
    /// Output caching that also serves POSTed actions: the action's result is kept in the server cache
    /// for Duration seconds, per controller, action and the values of the VaryByParam parameters.
    /// </summary>
    public class CustomOutputCacheAttribute : OutputCacheAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var cached = HttpRuntime.Cache.Get(CacheKey(filterContext)) as ActionResult;
            if (cached != null)
            {
                filterContext.Result = cached;
                return;
            }
            base.OnActionExecuting(filterContext);
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (filterContext.Exception == null && filterContext.Result != null && Duration > 0)
            {
                HttpRuntime.Cache.Insert(CacheKey(filterContext), filterContext.Result, null,
                    DateTime.UtcNow.AddSeconds(Duration), Cache.NoSlidingExpiration);
            }
            base.OnActionExecuted(filterContext);
        }

        private string CacheKey(ControllerContext context)
        {
            var routeData = context.RouteData.Values;
            var key = new StringBuilder("CustomOutputCache/").Append(routeData["controller"]).Append('/').Append(routeData["action"]);
            var request = context.HttpContext.Request;
            string[] names = (VaryByParam ?? "none").Split(';').Select(n => n.Trim()).ToArray();
            if (names.Contains("*"))
            {
                names = request.QueryString.AllKeys.Concat(request.Form.AllKeys).Where(n => n != null).Distinct().OrderBy(n => n).ToArray();
            }
            foreach (string name in names.Where(n => n.Length > 0 && !n.Equals("none", StringComparison.OrdinalIgnoreCase)))
            {
                key.Append('|').Append(name).Append('=').Append(request[name]);
            }
            return key.ToString();
        }
    }
}
