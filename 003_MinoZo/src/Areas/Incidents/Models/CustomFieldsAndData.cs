/*
 * Data holder for one custom field: its stored value, field name, display label, type, size and
 * precision, editor, required flag and default value.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Incidents.Models
{
    public class CustomFieldsAndData
    {
        public string data { get; set; }
        public string field { get; set; }
        public string displayName { get; set; }
        public string dataType { get; set; }
        public string scaleLength { get; set; }
        public int precision { get; set; }
        public string editor { get; set; }
        public bool required { get; set; }
        public string defaultValue { get; set; }
        public string lists { get; set; }
        /// <summary>
        /// Choices as SelectListItem entries, in the form MVC dropdown helpers take.
        /// </summary>
        public IEnumerable<SelectListItem> listOfValues {get;  set;}
    }
}
