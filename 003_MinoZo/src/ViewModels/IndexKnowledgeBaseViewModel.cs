/*
 * Data carried to the knowledge base index page: articles awaiting approval, listed articles,
 * category dropdown items and subcategory entities.
 */
using System.Collections.Generic;
using System.Web;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using System.Web.Mvc;
using Helpdesk.Domain.Entities.KB;

namespace Helpdesk.WebUI.ViewModels
{
    public class IndexKnowledgeBaseViewModel
    {
        public IEnumerable<KnowledgeBase> kbForApproval { get; set; }
        public IEnumerable<SelectListItem> categories { get; set; }
        public IEnumerable<Category> subCategories { get; set; }
        public IEnumerable<KnowledgeBase> kbArticles { get; set; }
    }

    /// <summary>
    /// Recursive tree node: each children element is itself a JsTreeModel, and attr holds an id and
    /// a selected flag.
    /// </summary>
    public class JsTreeModel
    {
        public string data;
        public JsTreeAttribute attr;
        public JsTreeModel[] children; 
    }

    public class JsTreeAttribute
    {
        public string id;
        public bool selected; 
    }

}
