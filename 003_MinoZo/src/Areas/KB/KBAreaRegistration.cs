/*
 * Registers the KB area's URL routes: article pages go to Details, listings to List, media to
 * GetMedia, and everything else to the KnowledgeBase controller. MVC tries routes in the order
 * they are added and uses the first that fits. That is why the longer article patterns come before
 * the shorter ones and the catch-all default comes last. Moving a route changes which action and
 * parameters a URL gets.
 */
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.KB
{
    public class KBAreaRegistration : AreaRegistration 
    {
        /// <summary>
        /// MVC uses this area name to tie these routes to the area's controllers and views.
        /// </summary>
        public override string AreaName 
        {
            get 
            {
                return "KB";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Trailing segments are optional, so short article URLs can match here too. The
            // categories segment must be digits or empty. For example, Article/5/t/r/foo fails
            // this route and the next two, then falls through to the searchText route.
            context.MapRoute("KB_Detail", "KB/{controller}/Article/{id}/{title}/{returnUrl}/{categories}/{subCategories}/{searchText}", new { controller = "KnowledgeBase", action = "Details", id = UrlParameter.Optional, title = UrlParameter.Optional, returnUrl = UrlParameter.Optional, subCategories = UrlParameter.Optional, categories = UrlParameter.Optional, searchText = UrlParameter.Optional }, new { categories = @"\d*" });
            context.MapRoute("KB_Detail_with_subCat", "KB/{controller}/Article/{id}/{title}/{returnUrl}/{categories}/{subCategories}", new { controller = "KnowledgeBase", action = "Details", id = UrlParameter.Optional, title = UrlParameter.Optional, returnUrl = UrlParameter.Optional, subCategories = UrlParameter.Optional, categories = UrlParameter.Optional }, new { categories = @"\d*" });
            context.MapRoute("KB_Detail_with_categories", "KB/{controller}/Article/{id}/{title}/{returnUrl}/{categories}", new { controller = "KnowledgeBase", action = "Details", id = UrlParameter.Optional, title = UrlParameter.Optional, returnUrl = UrlParameter.Optional, categories = UrlParameter.Optional }, new { categories = @"\d*" });
            context.MapRoute("KB_Detail_with_searchtext", "KB/{controller}/Article/{id}/{title}/{returnUrl}/{searchText}", new { controller = "KnowledgeBase", action = "Details", id = UrlParameter.Optional, title = UrlParameter.Optional, returnUrl = UrlParameter.Optional, searchText = UrlParameter.Optional });
            context.MapRoute("KB_Detail_with_title", "KB/{controller}/Article/{id}/{title}/{returnUrl}", new { controller = "KnowledgeBase", action = "Details", id = UrlParameter.Optional, title = UrlParameter.Optional, returnUrl = UrlParameter.Optional });
            // Listing URLs map categories, subCategories and title by position.
            context.MapRoute("KB_List", "KB/{controller}/List/{categories}/{subCategories}/{title}", new { controller = "KnowledgeBase", action = "List", categories = UrlParameter.Optional, subCategories = UrlParameter.Optional, title = UrlParameter.Optional });
            context.MapRoute("KB_List_for_cat", "KB/{controller}/List/{categories}/0/{title}", new { controller = "KnowledgeBase", action = "List", categories = UrlParameter.Optional, subCategories = 0, title = UrlParameter.Optional });
            context.MapRoute("KB_new_controller_mapping", "KB/KnowledgeBase/{action}/{id}", new { controller = "KnowledgeBase", action = "Index", id = UrlParameter.Optional });
            // URLs under KB/KBHome are served by the KnowledgeBase controller.
            context.MapRoute("KB_old_controller_mapping", "KB/KBHome/{action}/{id}", new { controller = "KnowledgeBase", action = "Index", id = UrlParameter.Optional });
            context.MapRoute("KB_Get_Media", "KB/{controller}/GetMedia/{id}/{filename}", new { controller = "KnowledgeBase", action = "GetMedia", id = UrlParameter.Optional, filename = UrlParameter.Optional });
            // Catch-all for any other KB path, using Index when no action is given.
            context.MapRoute("KB_default", "KB/{controller}/{action}/{id}", new { controller = "KnowledgeBase", action = "Index", id = UrlParameter.Optional });
        }
    }
}
