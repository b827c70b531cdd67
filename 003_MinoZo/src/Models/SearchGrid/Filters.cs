using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Helpdesk.WebUI.Models.SearchGrid
{
    /// <summary>
    /// The search a jqGrid posts in "filters": {"groupOp":"AND"|"OR","rules":[{"field":..,"op":..,"data":..}]}.
    /// </summary>
    public class Filters
    {
        public string groupOp { get; set; }
        public List<Rule> rules { get; set; }

        public static Filters Create(string json)
        {
            return new JavaScriptSerializer().Deserialize<Filters>(json);
        }
    }
}
