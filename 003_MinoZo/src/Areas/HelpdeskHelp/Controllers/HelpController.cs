/*
 * Looks up a help text by its code in the shared database context and returns it as JSON to POST
 * requests.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.HelpFiles;
using Helpdesk.WebUI.Helpers;
using Helpdesk.WebUI.Controllers;

namespace Helpdesk.WebUI.Areas.HelpdeskHelp.Controllers
{
    [CustomOutputCache(Duration = 86400, VaryByParam = "helpcode")]
    
    public class HelpController : CalvivelBaseController
    {
        [HttpPost]
        public JsonResult GetHelp(string helpcode)
        {
            MinoZoDB hdb = HelpdeskDBContext.Context;
            // If no row has this code, result is null; if several rows share it, the text comes
            // from whichever row the unordered query returns first.
            string result = hdb.help.Where(h => h.helpCode == helpcode).Select(h => h.helpText).FirstOrDefault();

            return Json(result);
        }
    }
}
