/*
 * Backs the site customization admin screen: it is filled from the cached customization and the
 * database, then posted back with edits. UpdateCustomizations copies the edited settings onto the
 * stored row, saves each theme element value and rebuilds the theme CSS string. It then commits
 * once and reloads the cached customization so later requests see the new values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Helpdesk.Domain.Entities.Admin;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Customization;
using System.Text;
using Helpdesk.WebUI.Helpers;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;

namespace Helpdesk.WebUI.Areas.Admin.Models
{
    public class CustomizeViewModel
    {
        public Customizations customization { get; set; }
        
        public Theme theme { get; set; }

        public IEnumerable<SelectListItem> clients { get; set; }

        public CustomizeViewModel()
        {
            MinoZoDB db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;
            // Starts from the cached copy held by CustomizationLoader; its ID later locates the
            // row that UpdateCustomizations changes.
            customization = CustomizationLoader.Customization;
            clients = new SelectList(db.clients.ToList(), "ID", "clientName");
            theme = new Theme()
            {
                themeElements = db.themeElements.ToList()
            };            
        }

        public void UpdateCSS(MinoZoDB db)
        {
             
            // Only sets the CSS string on the in-memory customization; nothing is saved here.
            customization.theme = theme.createCSSString();

        }

        public void UpdateCustomizations()
        {
            MinoZoDB db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            // Only the fields assigned below are copied from the form onto the stored row.
            Customizations customToUpdate = db.customizations.Find(customization.ID);

            customToUpdate.addRegisterLink = customization.addRegisterLink;
            customToUpdate.analyticsCode = customization.analyticsCode;
            customToUpdate.supportUrl = customization.supportUrl;
            customToUpdate.copyrightInfo = customization.copyrightInfo;
            customToUpdate.defaultClientId = customization.defaultClientId;
            customToUpdate.forumName = customization.forumName;
            customToUpdate.passwordExpiryDays = customization.passwordExpiryDays;
            customToUpdate.supportEmail = customization.supportEmail;
            customToUpdate.supportTeamName = customization.supportTeamName;
            customToUpdate.displayCustomFieldsToClients = customization.displayCustomFieldsToClients;
            customToUpdate.defaultTicketRatingString = customization.defaultTicketRatingString;
            customToUpdate.displayAllTicketsToTech = customization.displayAllTicketsToTech;

            StringBuilder themeString = new StringBuilder();
            // Only attributeValue is written back to each stored element, while the CSS text is
            // built from the posted values in the same format as Theme.createCSSString; for
            // example body, color and #fff with no extra tags give body{color:#fff;}.
            foreach (ThemeElement ele in theme.themeElements)
            {
                var themeToUpdate = db.themeElements.Find(ele.ID);
                themeToUpdate.attributeValue = ele.attributeValue;
                themeString.Append(ele.elementName)
                    .Append("{")
                    .Append(ele.attributeName)
                    .Append(":")
                    .Append(ele.attributeValue)
                    .Append(ele.attributeAddlTags)
                    .Append(";}");

            }
            customToUpdate.theme = themeString.ToString();




            db.SaveChanges();

            // The reload must follow SaveChanges, otherwise the cache would keep the old settings.
            Helpers.CustomizationLoader.LoadCustomizationsFromDB();

        }
    }
}
