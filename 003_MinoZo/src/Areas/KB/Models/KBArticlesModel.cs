/*
 * Holds one article's id and title, with its category and subcategory as text.
 */
using Helpdesk.Domain.Entities.KB;

namespace Helpdesk.WebUI.Areas.KB.Models
{
    public class KBArticlesModel
    {
        public int id { get; set; }
        public string category { get; set; }
        public string subCategory { get; set; }
        public string title { get; set; }

    }
}
