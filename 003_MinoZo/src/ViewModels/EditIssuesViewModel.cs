/*
 * Builds everything an issue edit page needs. Each constructor first calls setData. setData stores
 * the issue and fills drop-down lists from the database, with the issue's current values
 * preselected. For a saved issue (nonzero ID) it also loads the requester's contact details,
 * attachments, related issues and progress. Two constructors then load custom fields through a
 * stored procedure. The form-posting constructor instead copies posted custom field values into
 * tracked database entities, without saving them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Issues;
using System.Web.Mvc;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.WebUI.Areas.Incidents.Models;
using MySql.Data.MySqlClient;

using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Customization;
using System.ComponentModel;

namespace Helpdesk.WebUI.ViewModels {
    public class EditIssuesViewModel {
		public Issue issue { get; private set; }

		/// <summary>
		/// Filled only by GetCustomFieldData, so it stays null when the model is built from a
		/// posted form or with the parameterless constructor.
		/// </summary>
		public List<CustomFieldsAndData> customFieldsAndData { get; set; }


		private bool selectedValue;

		public bool selected {
			get { return selectedValue; }
			set { selectedValue = value; }
		}

		[DisplayName("Priority")]
		public IEnumerable<SelectListItem> priorities { get; private set; }
		public IEnumerable<SelectListItem> urgencies { get; private set; }
		[DisplayName("Status")]
		public IEnumerable<SelectListItem> statuses { get; private set; }
		public IEnumerable<SelectListItem> categories { get; private set; }
		public IEnumerable<SelectListItem> subCategories { get; private set; }
		public IEnumerable<SelectListItem> serviceTypes { get; private set; }
		public IEnumerable<SelectListItem> impacts { get; private set; }
		public IEnumerable<SelectListItem> relatedProjects { get; private set; }
		public IEnumerable<SelectListItem> clients { get; private set; }
		public IEnumerable<SelectListItem> identifiedByUsers { get; private set; }
		public IEnumerable<SelectListItem> assignedToUsers { get; private set; }
		public IEnumerable<SelectListItem> approvers { get; private set; }
		public IEnumerable<SelectListItem> resolutionCodes { get; private set; }
		public TicketType ticketType { get; private set; }


		
		public IEnumerable<RelatedIssues> relatedIssues { get; private set; }
		public IEnumerable<IssueProgress> progress { get; private set; }

		/// <summary>
		/// Set only by the navigation constructor, together with currentIssue; otherwise null and
		/// zero.
		/// </summary>
		public int[] issueIds { get; private set; }
		public int currentIssue { get; private set; } 
		
		public List<Attachment> attachments { get; private set; }


		[DisplayName("Phone Number")]
		public string phoneNumber { get; set; }
		[DisplayName("Email")]
		public string email { get; set; }

		/// <summary>
		/// All the lists use ID as the value and a description or name as the text.
		/// </summary>
		private void setData(Issue editIssue, MinoZoDB db, string tktType) {
			issue = editIssue;
			priorities = new SelectList(db.priorities, "ID", "codeDesc", editIssue.priorityId);
			serviceTypes = new SelectList(db.serviceTypes, "ID", "codeDesc", editIssue.serviceTypeId);
			impacts = new SelectList(db.impact, "ID", "codeDesc", editIssue.impactId);
			urgencies = new SelectList(db.urgency, "ID", "codeDesc", editIssue.urgencyId);
			categories = new SelectList(db.categories.Where(c => c.parentID == null), "ID", "codeDesc", editIssue.categoryId);
			// Subcategories are limited to children of the issue's current category, so this list
			// only matches the category the issue had when the model was built.
			subCategories = new SelectList(db.categories.Where(c => c.parentID != null && c.parentID == editIssue.categoryId), "ID", "codeDesc", editIssue.subCategoryId);
			statuses = new SelectList(db.issueStatus, "ID", "codeDesc", editIssue.statusId);
			clients = new SelectList(db.clients, "ID", "clientName", editIssue.clientId);
			// Projects are limited to those of the issue's current client.
			relatedProjects = new SelectList(db.projects.Where(p => p.clientID == editIssue.clientId), "ID", "projectName", editIssue.relatedProject);
			resolutionCodes = new SelectList(db.resolutionCodes, "ID", "codeDesc", editIssue.resolutionCodeId);

			// One user source feeds three lists; only the approver list is filtered, to users
			// flagged as request approvers.
			IEnumerable<CalvivelUser> users = db.user;
			identifiedByUsers = new SelectList(users, "userId", "userName", editIssue.identifiedBy);
			assignedToUsers = new SelectList(users, "userId", "userName", editIssue.assignedTo);
			approvers = new SelectList(users.Where(u => u.isRequestApprover == true), "userId", "userName", editIssue.approvedBy);

			CalvivelUser requestor;
			// A new issue has ID 0, so for it the contact details, attachments, related issues and
			// progress all stay null.
			if (editIssue.ID != 0)
			{
				// Contact details come from the user who identified the issue; if no user matches,
				// phone and email stay null.
				requestor = users.FirstOrDefault(u => u.userId == editIssue.identifiedBy);
				phoneNumber = requestor?.phoneNumber;
				email = requestor?.email;

				attachments = db.attachments.Where(a => a.issueId == editIssue.ID).ToList();
				// Matches links in either direction, so a link shows up whether this issue is the
				// parent or the related side.
				relatedIssues = db.relatedIssues.Where(relIss => relIss.parentIssueId == editIssue.ID || relIss.relatedIssueId == editIssue.ID);
				progress = db.issueProgress.Where(p => p.issueId == editIssue.ID).ToList();
			}
		}

        public EditIssuesViewModel(Issue editIssue, MinoZoDB db, string tktType) {
			setData(editIssue, db, tktType);
            this.GetCustomFieldData(editIssue, db, tktType);
        }

		public EditIssuesViewModel(Issue editIssue, MinoZoDB db, string tktType, int[] issues, int currentInd) {
			setData(editIssue, db, tktType);
			this.GetCustomFieldData(editIssue, db, tktType);
			this.issueIds = issues;
			this.currentIssue = currentInd;
		}

		/// <summary>
		/// Redisplays a posted form: custom field values are staged on db from the form, and the
		/// caller must save changes for them to persist; customFieldsAndData is not filled here.
		/// </summary>
		public EditIssuesViewModel(Issue editIssue, MinoZoDB db, string tktType, FormCollection coll){
			setData(editIssue, db, tktType);
			this.TempUpdateCustomFieldValues(db, editIssue.ID, coll, tktType);
		}

		/// <summary>
		/// Leaves every property at its default.
		/// </summary>
		public EditIssuesViewModel() {

		}

        /// <summary>
        /// Passes the ticket type as the table name and the issue ID to the GetCustomFieldsAndData
        /// procedure, then builds option lists for drop-down fields.
        /// </summary>
        private void GetCustomFieldData(Issue editIssue, MinoZoDB db, string tktType) {
            var tableN = new MySqlParameter("tableName", tktType);
            var colId = new MySqlParameter("columnId", editIssue.ID);

            this.customFieldsAndData = db.Database.SqlQuery<CustomFieldsAndData>("CALL GetCustomFieldsAndData(@tableName, @columnId)", tableN, colId).ToList();
            CheckAndCreateListItems(this.customFieldsAndData);
        }

        private void CheckAndCreateListItems(IEnumerable<CustomFieldsAndData> fieldData) {
            foreach (var item in fieldData) {
                // Only fields whose editor contains DropDownList and that have a list get options.
                // For example, lists "Low,High" with data "High" gives two items, with High
                // selected. Items are not trimmed, so "Low, High" yields " High".
                if (item.editor.Contains("DropDownList") && item.lists != null) {
					List<SelectListItem> li = new List<SelectListItem>(); 
					foreach(var i in item.lists.Split(',')){ 
                        li.Add(new SelectListItem() { Text = i, Value = i, Selected = i == item.data });
                    }

					item.listOfValues = li.AsEnumerable();
                }
            }
        }

		/// <summary>
		/// Picks form keys containing custom_field. and strips that prefix to get the column name.
		/// It then updates the existing data row for this record, table and column, or adds a new
		/// one; nothing is saved here.
		/// </summary>
		private void TempUpdateCustomFieldValues(MinoZoDB db, int id, FormCollection coll, string tName) {
			Dictionary<string, string> keyAndField = coll.AllKeys.Where(s => s.Contains("custom_field."))
				.ToDictionary(s => s, s => coll[s]);

			foreach (var valPair in keyAndField) {
				string myfieldname = valPair.Key.Replace("custom_field.", "");
				string myfieldvalue = valPair.Value;

				CustomFieldData cfData = db.customFieldData.FirstOrDefault(d => d.referencedTableID == id && d.custom_field.tableName == tName && d.custom_field.columnName == myfieldname);

				if (cfData == null) {
					CustomFields cf = db.customFields.FirstOrDefault(f => f.columnName == myfieldname && f.tableName == tName);
					// An MVC checkbox posts "true,false" when ticked, from the box plus its hidden
					// field, so that is stored as "true"; the non-checkbox value is stored as
					// posted.
					cfData = new CustomFieldData() { referencedTableID = id, dataValue = cf.columnEditorType.Contains("Checkbox") && myfieldvalue.Contains("true,false")?"true":myfieldvalue, tableName = tName, customColumnID = cf.ID };
					db.customFieldData.Add(cfData);
				} else {
					// The "true,false" check applies here whatever the field's editor type.
					cfData.dataValue = myfieldvalue.Contains("true,false") ? "true" : myfieldvalue;
				}		
			}
		}
    }
}
