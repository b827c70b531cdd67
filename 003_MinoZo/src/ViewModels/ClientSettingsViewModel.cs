using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Linq;
using System.Web.Mvc;
using System.ComponentModel;
 
namespace Helpdesk.WebUI.ViewModels
{
    public class ClientSettingsViewModel
    {
        //get list of clients to bind to client dropdown
        [DisplayName("Select Client")]
        public virtual SelectList clients { get; set; }
        //hold the selected client id
        public virtual int clientId { get; set; }
        //hold the settings list
        public virtual List<SettingsModel> settings { get; set; }

        public ClientSettingsViewModel(int clientId)
        {
            var db = HelpdeskDBContext.Context;

            this.clients = new SelectList(db.clients.ToList(), "ID", "clientName", clientId);
            this.clientId = clientId;
            var cId = new MySqlParameter("clientId", clientId);
            //query settings based on selected client
            this.settings = db.Database.SqlQuery<SettingsModel>("CALL GetClientSettings(@clientId)", cId).ToList();

            //create select or multiselect list for settings that contain a lookup value
            foreach (var set in this.settings)
            {
                this.SetLookupValues(set, db);
            }
        }

        public ClientSettingsViewModel() : this(0)
        {
        }

        private void SetLookupValues(SettingsModel set, MinoZoDB db)
        {
            //check to see if the setting needs a lookup value
            if (set.settingType == "lookup")
            {
                //create select list with queried data 
                switch (set.lookupName)
                {
                    case "notification":
                        set.lookupList = new SelectList(db.notification.Where(n => !n.notifType.Equals("web")).ToList(), "ID", "name", set.settingValue);
                        break;
                    case "user":
                         set.lookupList = new SelectList(db.user.Where(u => u.roles.FirstOrDefault(r => r.roleName == "technician" || r.roleName == "admin" || r.roleName == "manager") != null).ToList(), "userId", "userName", set.settingValue);
                         break;
                    case "priority":
                        set.lookupList = new SelectList(db.priorities.ToList(), "ID", "codeDesc", set.settingValue);
                        break;
                    case "impact":
                        set.lookupList = new SelectList(db.impact.ToList(), "ID", "codeDesc", set.settingValue);
                        break;
                    case "urgency":
                        set.lookupList = new SelectList(db.urgency.ToList(), "ID", "codeDesc", set.settingValue);
                        break;
                    default:
                        set.lookupList = null;
                        break;
                }
            }
            else if (set.settingType == "multi")
            {
                //see if the list needs to auto-select any users
                List<string> values = set.settingValue != null ? set.settingValue.Split(',').ToList() : new List<string> { string.Empty };

                switch (set.lookupName)
                {
                    case "user":
                        set.multiList = new MultiSelectList(db.user.Where(u => u.roles.FirstOrDefault(r => r.roleName == "technician" || r.roleName == "admin" || r.roleName == "manager") != null).ToList(), "userId", "userName", values);
                        break;
                    default:
                        set.multiList = null;
                        break;
                }
            }
            else if (set.settingType == "bool")
            {
                //convert the value to a boolean
                set.boolValue = bool.Parse(set.settingValue);
            }
        }
    }

    /// <summary>
    /// Model for a client setting
    /// </summary>
    public class SettingsModel
    {
        /// <summary>
        /// Holds the ID of the client
        /// </summary>
        public virtual int clientId { get; set; }
        /// <summary>
        /// Holds the generated ID of the client setting record
        /// </summary>
        public virtual int clientSettingsId { get; set; }

        /// <summary>
        /// Holds the ID of the setting 
        /// </summary>
        public virtual int settingsId { get; set; }

        /// <summary>
        /// display label of the setting
        /// </summary>
        public virtual string codeDesc { get; set; }

        /// <summary>
        /// Type grouping of the setting
        /// </summary>
        public virtual string settingType { get; set; }

        /// <summary>
        /// Holds the value of the setting
        /// </summary>
        public virtual string settingValue { get; set; }

        /// <summary>
        /// Holds the boolean value of the settingValue property
        /// </summary>
        public virtual bool boolValue { get; set; }

        /// <summary>
        /// Holds the type of lookup if the setting requires one
        /// </summary>
        public virtual string lookupName { get; set; }

        /// <summary>
        /// Holds the SelectList if the setting requires a look up. 
        /// </summary>
        public virtual SelectList lookupList { get; set; }

        /// <summary>
        /// Holds the MultiSelectList if the setting requires a multi select lookup.
        /// </summary>
        public virtual MultiSelectList multiList { get; set; }

        public SettingsModel()
        {
            this.lookupList = new SelectList(new string[] {string.Empty});
            this.multiList = new MultiSelectList(new string[] { string.Empty });
        }
    }
}
