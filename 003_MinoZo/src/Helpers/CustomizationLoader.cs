using System.Data.Entity;
using System.Linq;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Customization;

namespace Helpdesk.WebUI.Helpers
{
    /// <summary>
    /// Keeps the site's customizations (the one t_customizations row) in memory; reloaded after an admin saves them.
    /// </summary>
    public static class CustomizationLoader
    {
        private static Customizations customization;

        public static Customizations Customization
        {
            get
            {
                if (customization == null)
                {
                    LoadCustomizationsFromDB();
                }
                return customization;
            }
        }

        public static void LoadCustomizationsFromDB()
        {
            using (var db = new MinoZoDB())
            {
                customization = db.customizations.AsNoTracking().FirstOrDefault();
            }
        }
    }
}
