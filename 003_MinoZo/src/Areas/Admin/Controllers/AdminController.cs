/*
 * Serves as the base for the admin controllers and supplies GET actions that return raw HTML
 * option markup for dropdowns, filled from the helpdesk database or the role provider. Every list
 * starts with the "Select" placeholder whose value is empty, and display text is HTML-encoded.
 * Most lists are wrapped in a select element, but GetProjects and GetSubCategoriesForCategory
 * return bare options. The class-level output cache keeps each response for an hour per query
 * string and cookie, so rows added in that time may not show up until it expires.
 */
using Helpdesk.Domain.Entities.Security;
using Helpdesk.WebUI.Controllers;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Security;
    using Helpdesk.Domain;
	using Helpdesk.Domain.Entities.Admin;
    using Helpdesk.Domain.Entities;
    using System.Text;
    using System.Web.UI;
    using System.Linq;
    using System;
    /// <summary>
    /// Class AdminController
    /// </summary>
    [OutputCache(Duration = 3600, VaryByParam = "*", VaryByHeader = "Cookie")]
    public abstract class AdminController : CalvivelBaseController
    {
		//
		// GET: /Admin/GetClients
		[HttpGet]
        public string GetClients()
        {
	        // Each action takes the context from HelpdeskDBContext.Context and reads the whole
	        // table with ToList before building markup.
	        var _db = HelpdeskDBContext.Context;

			// The opening tag goes in first and the placeholder right after it, so the empty
			// choice is always shown first.
			StringBuilder clientsList = new StringBuilder("<select>");
			clientsList.Append(defaultVal);

            //options are id
			foreach (Client client in _db.clients.ToList())
			{
				// The numeric id goes out unquoted while the name is encoded; client 7 named "A&B"
				// gives <option value=7 > A&amp;B </option>.
				clientsList.Append("<option value=" + client.ID + " > " + HttpUtility.HtmlEncode(client.clientName) + " </option> ");
			}
            clientsList.Append("</select>");
			return clientsList.ToString();
		}

		//
		// GET: /Admin/GetProjects?clientId=blah
		[HttpGet]
		public string GetProjects(int? clientId)
		{
            var _db = HelpdeskDBContext.Context;

			// Returns option elements only, without a select wrapper.
			StringBuilder projectList = new StringBuilder();
			projectList.Append(defaultVal);

            //options are id
			foreach (var p in _db.projects.Where(p => p.clientID == clientId || clientId == null).ToList())
			{
				// A null clientId matches every project, and any other value keeps only that
				// client's projects.
				projectList.Append("<option value=" + p.ID + " > " + HttpUtility.HtmlEncode(p.projectName) + " </option> ");
			}
			return projectList.ToString();
		}
		
		//
		// GET: /Admin/GetPriorities
		[HttpGet]
		public string GetPriorities()
		{
            var _db = HelpdeskDBContext.Context;

			StringBuilder priorities = new StringBuilder("<select>");
			priorities.Append(defaultVal);

            //options are id
			foreach (var priority in _db.priorities.ToList())
			{
				// Priorities are listed by id with their description as the text.
				priorities.Append("<option value=" + priority.ID + " > " + HttpUtility.HtmlEncode(priority.codeDesc) + " </option> ");
			}
            priorities.Append("</select>");
			return priorities.ToString();
		}
		
		//
		// GET: /Admin/GetUrgency
		[HttpGet]
		public string GetUrgency()
		{
			var _db = HelpdeskDBContext.Context;

			StringBuilder urgency = new StringBuilder("<select>");
			urgency.Append(defaultVal);

			//options are id
			foreach (var u in _db.urgency.ToList())
			{
				// Same pattern as priorities, for the urgency table.
				urgency.Append("<option value=" + u.ID + " > " + HttpUtility.HtmlEncode(u.codeDesc) + " </option> ");
			}
			urgency.Append("</select>");
			return urgency.ToString();
		}
		
		//
		// GET: /Admin/GetNotifications
		[HttpGet]
		public string GetNotifications()
		{
			var _db = HelpdeskDBContext.Context;

			StringBuilder notification = new StringBuilder("<select>");
			notification.Append(defaultVal);

			//options are id
			foreach (var n in _db.notification.ToList())
			{
				// Notifications show their name rather than a code description.
				notification.Append("<option value=" + n.ID + " > " + HttpUtility.HtmlEncode(n.name) + " </option> ");
			}
			notification.Append("</select>");
			return notification.ToString();
		}
		
		//
		// GET: /Admin/GetCategories
		[HttpGet]
		public string GetCategories()
		{
			var _db = HelpdeskDBContext.Context;

			StringBuilder categories = new StringBuilder("<select>");
			categories.Append(defaultVal);

			//options are id
			foreach (var cat in _db.categories.Where(c => c.parentID == null).ToList())
			{
				// Only top-level categories, those whose parentID is null, are listed; their
				// children come from GetSubCategoriesForCategory.
				categories.Append("<option value=" + cat.ID + " > " + HttpUtility.HtmlEncode(cat.codeDesc) + " </option> ");
			}
			categories.Append("</select>");
			return categories.ToString();
		}

		/// <summary>
		/// Creates the empty select.
		/// </summary>
		/// <returns>System.String.</returns>
	    private string CreateEmptySelect()
	    {
		    // A select holding only the placeholder, used for a dropdown that has nothing to offer
		    // yet.
		    StringBuilder categories = new StringBuilder("<select>");
		    categories.Append(defaultVal);

		    categories.Append("</select>");
		    return categories.ToString();
	    }

		// GET: /Admin/GetEmptySelect
		[HttpGet]
		public string GetEmptySelect()
		{
			return CreateEmptySelect();
		}
		
		//
		// GET: /Admin/GetSubCategoriesForCategory?categoryId=blah
		[HttpGet]
		public string GetSubCategoriesForCategory(int? categoryId)
		{
			if (!categoryId.HasValue)
			{
				//if we don't choose a cat, return an empty drop down
				RedirectToAction("GetEmptySelect");
			}
            var _db = HelpdeskDBContext.Context;

			StringBuilder subCategories = new StringBuilder();
			subCategories.Append(defaultVal);

			// Without a categoryId the method returns just the placeholder option.
			if (categoryId.HasValue)
			{
				// Children are the categories whose parentID equals the chosen id, returned as
				// bare options like GetProjects.
				foreach (var cat in _db.categories.Where(c => c.parentID == categoryId).ToList())
				{
					subCategories.Append("<option value=" + cat.ID + " > " + HttpUtility.HtmlEncode(cat.codeDesc) + " </option> ");
				}
			}
			return subCategories.ToString();
		}
		
		// GET: /Admin/GetStatus
		public string GetStatus()
		{
			// Carries no HttpGet attribute, so it answers any HTTP verb.
			var _db = HelpdeskDBContext.Context;

			StringBuilder status = new StringBuilder("<select>");
			status.Append(defaultVal);

			//options are id
			foreach (var stat in _db.issueStatus.ToList())
			{
				status.Append("<option value=" + stat.ID + " > " + HttpUtility.HtmlEncode(stat.codeDesc) + " </option> ");
			}
			status.Append("</select>");
			return status.ToString();
		}

        // GET: Admin/GetTechnicians
        public string GetTechnicians()
        {
            StringBuilder technicians = new StringBuilder("<select>");
            technicians.Append(defaultVal);

            // Technicians come from the role provider rather than the database, so the option
            // value is the quoted and attribute-encoded username, not a numeric id.
            foreach (var tech in Roles.GetUsersInRole("Technician").ToList())
            {
                technicians.Append("<option value=\"" + HttpUtility.HtmlAttributeEncode(tech) + "\" > " + HttpUtility.HtmlEncode(tech) + " </option> ");
            }
            technicians.Append("</select>");
            return technicians.ToString();
        }
        
        // GET: Admin/GetTechniciansAndManagers
        public string GetTechniciansAndManagers()
        {
            StringBuilder technicians = new StringBuilder("<select>");
            technicians.Append(defaultVal);

            var _db = HelpdeskDBContext.Context;
            // Keeps users with any role whose name contains "technician" or "manager" and projects
            // each to id and name; Distinct collapses identical id and name pairs.
            var users = _db.user
                .Where(u => u.roles.Any(r => r.roleName.Contains("technician") ||
                                         r.roleName.Contains("manager")))
                                         .Select(u => new {userId = u.userId, userName = u.userName }).Distinct();

            foreach (var user in users.ToList())
            {
                // The option value is the numeric userId, unlike GetTechnicians, which uses the
                // username.
                technicians.Append("<option value=" + user.userId + " > " + HttpUtility.HtmlEncode(user.userName) + " </option> ");
            }

            technicians.Append("</select>");
            return technicians.ToString();
        }

		//
		// GET: /Admin/GetSurveyOptionTypes
		public string GetSurveyOptionTypes()
		{
			var _db = HelpdeskDBContext.Context;

			StringBuilder surveyOptions = new StringBuilder("<select>");
			surveyOptions.Append(defaultVal);

			//options are id
			foreach (var surveyOpt in _db.surveyOptionTypes.ToList())
			{
				// Lists survey option types by id with their description.
				surveyOptions.Append("<option value=" + surveyOpt.ID + " > " + HttpUtility.HtmlEncode(surveyOpt.codeDesc) + " </option> ");
			}
			surveyOptions.Append("</select>");
			return surveyOptions.ToString();
		}
		
		// GET: /Admin/GetAssignmentTypes
		public string GetAssignmentTypes()
		{
			var _db = HelpdeskDBContext.Context;

			StringBuilder types = new StringBuilder("<select>");
			types.Append(defaultVal);
		
			//options are id
			foreach (var assign in _db.assignmentType.ToList())
			{
				// Lists assignment types by id with their description.
				types.Append("<option value=" + assign.ID + " > " + HttpUtility.HtmlEncode(assign.codeDesc) + " </option> ");
			}
			types.Append("</select>");
			return types.ToString();
		}

        /// <summary>
        /// The empty value makes a form that posts the placeholder send an empty string for the
        /// field.
        /// </summary>
        private string defaultVal = "<option value=''> Select </option>";
    }
}
