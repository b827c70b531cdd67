/*
 * Gathers what the custom field editor page needs: the field being edited plus three fixed
 * dropdown lists. The one-argument constructor starts a new field, while the two-argument one
 * loads an existing field by ID; both record the action name and then build the same lists.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Customization;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Admin.Models
{
    public class CustomFieldsViewModel
    {
        public String action { get; set; }
        public CustomFields customFields { get; set; }
        public IEnumerable<SelectListItem> tableNames { get; set; }
        public IEnumerable<SelectListItem> dataTypes { get; set; }
        public IEnumerable<SelectListItem> columnEditorTypes { get; set; }

        public CustomFieldsViewModel(string actionType)
        {
            this.action = actionType;
            customFields = new CustomFields { active = true, required = false};
            createLists();
        }

        public CustomFieldsViewModel(int id, string actionType)
        {
            this.action = actionType;
            var context = HelpdeskDBContext.Context;
            // Find returns null when no field has this ID, leaving customFields null for the view.
            this.customFields = context.customFields.Find(id);
            createLists();
        }

        private void createLists()
        {
            // Text is what the user sees and Value is what gets posted; the first item in each
            // list is marked selected as the default.
            tableNames = new[]
            { 
			    new SelectListItem() { Text = "Incident", Value = "Incident", Selected = true},
			    new SelectListItem() { Text = "Service Request", Value = "Service Request"}
            };

            // Values are SQL Server column type names, e.g. choosing Boolean posts bit.
            dataTypes = new[]
            { 
			    new SelectListItem() { Text = "Character", Value = "nvarchar", Selected = true},
			    new SelectListItem() { Text = "Integer", Value = "int"},
                new SelectListItem() { Text = "Decimal", Value = "decimal"},
                new SelectListItem() { Text = "DateTime", Value = "datetime"},
                new SelectListItem() { Text = "Boolean", Value = "bit"},
            };

            columnEditorTypes = new[]
            { 
			    new SelectListItem() { Text = "Text Box", Value = "TextBox", Selected = true},
			    new SelectListItem() { Text = "Text Area", Value = "TextArea"},
                new SelectListItem() { Text = "Drop Down List", Value = "DropDownList"},
                new SelectListItem() { Text = "CheckBox", Value = "Checkbox"},
            };
        }
    }
}
