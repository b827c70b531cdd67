/*
 * Lets an admin view and save per-client notification settings. Index renders an empty
 * ClientSettingsViewModel, and GetClientSettings returns the "ClientSettings" partial for one
 * client. Edit writes the posted values back to clientSettings rows through
 * HelpdeskDBContext.Context and then redirects to Index. Form keys are grouped by the text before
 * their first dot, and each group describes one setting.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.ViewModels;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    /// <summary>
    /// Responses are cached for 10 seconds for each set of parameters and each Cookie header value.
    /// </summary>
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class NotifPreferencesController : AdminController
    {
        public ActionResult Index()
        {
            ClientSettingsViewModel model = new ClientSettingsViewModel();
            return View(model);
        }

        [HttpPost]
        public ActionResult GetClientSettings(int clientId)
        {
            ClientSettingsViewModel model = new ClientSettingsViewModel(clientId);
            return PartialView("ClientSettings", model);
        }

        [HttpPost]
        public ActionResult Edit(FormCollection collection)
        {
            var _dbContext = HelpdeskDBContext.Context;
            // The "clients" key has no dot, so the loop below skips it; int.Parse throws if the
            // key is missing or not numeric.
            int clientId = int.Parse(collection["clients"]);
            string setting = "";

            foreach (string item in collection.AllKeys)
            {
                int index = item.IndexOf(".");
                // Only keys with at least one character before a dot are setting fields; for
                // example "Email.settingType" gives the prefix "Email".
                if (index > 0)
                {
                    string settingType = item.Substring(0, index < 0 ? item.Length : index);
                    // The id is parsed for every dotted key, even ones later skipped, so each
                    // group must post a numeric clientSettingsId.
                    int clientSettId = int.Parse(collection[settingType + ".clientSettingsId"]);
                    // setting holds the last prefix handled, so adjacent keys of the same group
                    // write once; a group whose keys are not adjacent is simply written again with
                    // the same values.
                    if (settingType != setting)
                    {
                        ClientSettings clientSetting = _dbContext.clientSettings.Find(clientSettId);
                        string sett_type = collection[settingType + ".settingType"];
                        // Each type reads its value from a different field; a type other than
                        // these three leaves the stored value unchanged.
                        if (sett_type == "lookup")
                        {
                            string sett_val = collection[settingType + ".lookupList"];
                            clientSetting.settingValue = sett_val;
                        }
                        else if (sett_type == "bool")
                        {
                            string sett_val = collection[settingType + ".boolValue"];
                            // Keeps only the text before the first comma, so "true,false" is
                            // stored as "true" and "false" stays "false".
                            clientSetting.settingValue = sett_val.Substring(0, sett_val.IndexOf(",") < 0 ? sett_val.Length : sett_val.IndexOf(","));
                        }
                        else if (sett_type == "multi")
                        {
                            clientSetting.settingValue = collection[settingType + ".multiList"];
                        }
                        setting = settingType;
                    }
                }
            }
            // One SaveChanges after the loop commits every modified setting together.
            _dbContext.SaveChanges();
            return RedirectToAction("Index");

        }
       #region Cancel action

        public ActionResult CancelAction()
        {
            return RedirectToAction("Index", "Main",
                       new { Area = "Admin" });
        }
        #endregion
    }
}
