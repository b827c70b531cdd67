/*
 * Holds the editable theme elements and turns them into one CSS string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Entities.Customization;
using System.Text;

namespace Helpdesk.WebUI.Areas.Admin.Models
{
    public class Theme
    {


        public List<ThemeElement> themeElements { get; set; }


        public string createCSSString()
        {
            StringBuilder themeString = new StringBuilder();
            foreach (ThemeElement ele in themeElements)
            {
                // Each element becomes one rule, with no separator between rules; for example h1,
                // color, red and extra tags " !important" give h1{color:red !important;}.
                themeString.Append(ele.elementName)
                    .Append("{")
                    .Append(ele.attributeName)
                    .Append(":")
                    .Append(ele.attributeValue)
                    .Append(ele.attributeAddlTags)
                    .Append(";}");
            }
            return themeString.ToString();

        }
    }
}
