/*
 * Builds the edit form for an auto-assignment rule, either a new enabled rule with ID 0 or one
 * loaded by ID. It then fills the category and assignment type lists and the list of technicians
 * and managers. The people come from a stored procedure keyed on the rule ID, and two synthetic
 * "All" entries are appended at the end.
 */
using Helpdesk.Domain.Entities.Admin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using MySql.Data.MySqlClient;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.Areas.Admin.Models
{
    public class EditAssignmentViewModel
    {
        public AutoAssign autoAssign { get; set; }

        public List<AssignedTech> assignTech { get; set; }

        public IEnumerable<SelectListItem> categories { get; set; }

        public IEnumerable<SelectListItem> assignmentType { get; set; }

        public EditAssignmentViewModel()
        {
            MinoZoDB db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;
            autoAssign = new AutoAssign { ID = 0, isEnabled = true };
            GetData(db);
        }

        public EditAssignmentViewModel(int id)
        {
            MinoZoDB db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;
            // Find returns null for an unknown ID, and GetData reads autoAssign at once, so the ID
            // must exist.
            autoAssign = db.autoAssign.Find(id);
            GetData(db);
        }

        private void GetData(MinoZoDB db)
        {
            //Get Categories
            categories = new SelectList(db.categories.Where(c => c.parentID == null), "ID", "codeDesc", autoAssign.categoryId);

            //Get Assignment Type
            assignmentType = new SelectList(db.assignmentType, "ID", "codeDesc", autoAssign.assignmentTypeId);

            //Get Assigned Technicians / Managers            
            MySqlParameter assignId = new MySqlParameter("assign_id", autoAssign.ID);
            // For a new rule the procedure gets ID 0; result columns are mapped by name onto
            // AssignedTech properties.
            assignTech = db.Database.SqlQuery<AssignedTech>("CALL GetTechniciansManagersAndRoles(@assign_id)", assignId)
                    .ToList();

            //Add the "All" entries
            assignTech.Add(new AssignedTech
            {
                userid = 0,
                username = "All Technicians",
                selected = false,
                isAllTech = true,
                isAllManager = false,
                isManager = false,
                isTech = false
            });
            // Both "All" entries share userid 0, so only the isAllTech and isAllManager flags tell
            // them apart from each other and from real users.
            assignTech.Add(new AssignedTech
            {
                userid = 0,
                username = "All Managers",
                selected = false,
                isAllTech = false,
                isAllManager = true,
                isManager = false,
                isTech = false
            });


        }

    }
}
