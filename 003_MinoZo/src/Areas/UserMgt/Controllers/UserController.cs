/*
 * Manages helpdesk user accounts for managers and admins through a user grid, create and edit
 * forms, duplicate checks and a per-user availability toggle. The grid page gets its users as JSON
 * from GetData, and the Create and Edit forms share the "Create" partial view built from an
 * EditUserViewModel. New accounts go through WebSecurity and Roles, and the new user gets a
 * welcome email. Edits update the user entity and then add or remove only the roles that changed.
 * Granting technician or manager roles is gated by the License check in checkClientWithinLimits,
 * and only admins can change the admin role.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.Domain.Abstract;
using Helpdesk.WebUI.ViewModels;
using Helpdesk.WebUI.EmailIntegration;
using Helpdesk.WebUI.Models.SearchGrid;
using System.Text;
using WebMatrix.WebData;
using System.Web.Security;
using Helpdesk.WebUI.Models.License;

namespace Helpdesk.WebUI.Areas.UserMgt.Controllers
{
    /// <summary>
    /// Inherits its log field and admin base behaviour from AdminController; every action reads the
    /// database through the shared HelpdeskDBContext.Context.
    /// </summary>
    public class UserController : Admin.Controllers.AdminController
    {
        [Authorize(Roles = "manager, admin")]
        public ActionResult Index()
        {
            log.Debug("In the UserController.Index method");
            // A missing or empty UseActiveDirectory setting means false; any other value goes
            // through bool.Parse, which throws FormatException for text other than true/false.
            if (ConfigurationManager.AppSettings["UseActiveDirectory"] == "" ||
               ConfigurationManager.AppSettings["UseActiveDirectory"] == null)
                ViewBag.UseActiveDirectory = false;
            else
                ViewBag.UseActiveDirectory = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"]);
            return View();
        }

        [Authorize(Roles = "manager, admin")]
        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            IQueryable<CalvivelUser> users = context.user.AsQueryable();

            // Filtering and sorting are applied before counting so that records and total pages
            // describe the filtered set, not the whole table.
            users = users.SetWhereAndOrder( filters, _search, sidx, sord );

            //rows is how many rows to return 
            //page is the pagenumber 
            int pageIndex = page - 1;

            var userCount = users.Count();
            // Rounds up so a partial last page still counts, e.g. 23 users with rows = 10 gives
            // ceil(2.3) = 3 pages.
            var totalPages = (int)Math.Ceiling((float)userCount / (float)rows);

            // Page 3 with rows = 10 skips 20 users and takes up to 10, leaving the last 3 of those
            // 23.
            users = users.Skip(pageIndex * rows)
                         .Take(rows);

            // The shape (total, page, records, rows with id and cell) is what the grid reads; cell
            // values must stay in the same order as the grid's columns.
            var jsonData = new
            {
                total = totalPages,
                page = page,
                records = userCount,
                rows = users.ToList().Select(
                    u => new
                    {
                        id = u.userId,
                        cell = new string[]{u.userId.ToString(), u.userName, u.firstName, u.lastName,
                            u.email, u.emailSMSGateway, u.phoneNumber, u.client.clientName, u.project?.projectName, u.activeUser.ToString() }
                    }
                ).ToArray()
            };
            return Json(jsonData);
        }

        [Authorize(Roles = "manager, admin")]
        [HttpGet]
        public ActionResult Create()
        {
            bool useActiveDirectory;
            // Same UseActiveDirectory parsing as Index; when it is on, users come from the
            // directory and this form is replaced by a notice.
            if (ConfigurationManager.AppSettings["UseActiveDirectory"] == "" ||
               ConfigurationManager.AppSettings["UseActiveDirectory"] == null)
                useActiveDirectory = false;
            else
                useActiveDirectory = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"]);

            if (useActiveDirectory)
                return PartialView("UserCreationNotAllowed");

            MinoZoDB context = HelpdeskDBContext.Context;

            // An empty CalvivelUser gives the shared form blank fields, and ViewBag.action tells
            // the view it is in create mode.
            CalvivelUser user = new CalvivelUser();
            ViewBag.action = "Create";
            return PartialView("Create", new EditUserViewModel(user, context));
        }

        [HttpPost]
        [Authorize(Roles = "manager, admin")]
        public ActionResult Create(FormCollection collection, CalvivelUser user)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            log.Debug("In User.Create");
            if (ModelState.IsValid)
            {
                log.Debug("Modelstate is valid");
                
                // add users to proper roles, based upon role specified
                string[] roles = null;
                // The roles field arrives as one comma-separated string, e.g. "client,technician"
                // becomes two role names; with no field the user is a plain client.
                if (Request.Form["roles"] != null)
                {
                    roles = Request.Form["roles"].Split(',').ToArray();
                }
                else
                {
                    roles = new string[] { "client" };
                }
                // only an admin grants the admin role
                if (!User.IsInRole("admin"))
                    roles = roles.Where(r => r != "admin").ToArray();
                log.Debug("The roles has been set to " + string.Join(", ", roles));
                try
                {
                    // Only roles containing technician or manager consume a license; a failure
                    // shows the LicenseError view instead of the form.
                    checkClientWithinLimits(roles);
                }
                catch (InvalidLicenseException e)
                {
                    log.Debug("In UserController.Create.  License error");
                    ViewResult licenseErrorView = View("LicenseError",
                                                     new HandleErrorInfo(e, "User", "Create"));
                    return licenseErrorView;
                }
                log.Debug("The client is within license limits");

                try
                {
                    // create the user in webmatrix and the membership tables
                    log.Debug("Going to call CreateUserAndAccount");
                    // Creates the membership account with the posted password; the anonymous
                    // object's properties become extra column values on the user row, and the
                    // account always starts active.
                    WebSecurity.CreateUserAndAccount(
                                                    user.userName,
                                                    collection["password"],
                                                    new
                                                    {
                                                        firstName = user.firstName,
                                                        lastName = user.lastName,
                                                        email = user.email,
                                                        phone = user.phoneNumber,
                                                        emailSMSGateway = user.emailSMSGateway,
                                                        isRequestApprover = user.isRequestApprover,
                                                        deptno = user.deptno,
                                                        personnelNumber = user.employeeId,
                                                        jobTitle = user.jobTitle,
                                                        personnelGroup = user.personnelGroup,
                                                        clientId = user.clientId,
                                                        projectId = user.projectId,
                                                        activeUser = true
                                                    }
                                                    );

                    log.Debug("User created. Now adding roles to the user.  Username = " + user.userName);
                    // Roles are added only after the account exists, since the role provider needs
                    // the user name to be registered.
                    Roles.AddUserToRoles(user.userName, roles);

                    // send email to new user with login details
                    log.Debug("setting up the email string");
                    ProcessEmail pc = new ProcessEmail();
                    // Greets by first name, falling back to the user name when firstName is null,
                    // and includes the support team name, support URL and the posted password.
                    string message = new StringBuilder()
                        .Append("<p>Hi ")
                            .Append(user.firstName ?? user.userName).AppendLine(",</p>")
                            .AppendLine("<p>A new user has been created for you on the ")
                            .Append(Helpers.CustomizationLoader.Customization.supportTeamName)
                            .AppendLine(". You can login to the system at the link below to follow progress of your support query, add new support tickets or update existing ticket details. </p> ")
                            .AppendLine(Helpers.CustomizationLoader.Customization.supportUrl)
                            .AppendLine("<p>Details of your username and password are below:</p>")
                            .Append("<ul><li>Username : ").AppendLine(user.userName).AppendLine("</li><li>Password : ")
                            .Append(collection["password"]).Append("</li></ul>")
                            .AppendLine("<p>P.S: Your password above is a temporary one. When you login to the system for the first time, the system will prompt you to change your password. We suggest changing it to something more secure and to include letters, numbers and special characters.</p>")
                            .ToString();
                    pc.SendEmail(user.email, "New User Registration on " + Helpers.CustomizationLoader.Customization.supportTeamName,
                                message);
                    log.Debug("send the email with new user registration details");

                    // Returning to Index ends the flow; reaching the lines below means validation
                    // failed or account creation threw one of the caught exceptions.
                    return RedirectToAction("Index");
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is MembershipCreateUserException)
                {
                    // Only InvalidOperationException and MembershipCreateUserException are caught
                    // here, and their message is shown on the form; other exceptions propagate out
                    // of the action.
                    log.Debug("InvalidOperationException encountered when creating user.  Details " + ex.Message);
                    ModelState.AddModelError("", ex.Message);
                }
            }
            // if we got this far, something failed, redisplay form
            log.Debug("We have a problem, re-display the user creation page");
            return PartialView("Create", new EditUserViewModel(user, context));
        }

        [Authorize(Roles = "manager, admin")]
        [HttpGet]
        public ActionResult Edit(int id)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            // Includes roles so the view model can show the user's current roles; a missing id
            // leaves user null.
            CalvivelUser user = (from u in context.user.Include("roles") where u.userId == id select u).FirstOrDefault();
            ViewBag.action = "Edit";
            return PartialView("Create", new EditUserViewModel(user, context));
        }

        [Authorize(Roles = "manager, admin")]
        [HttpPost]
        public ActionResult Edit(int id, FormCollection collection)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            CalvivelUser user = (from u in context.user.Include("roles") where u.userId == id select u).FirstOrDefault();
            try
            {
                // deal with changes to the roles and updating
                // of the CalvivelUser object
                if (ModelState.IsValid)
                {
                    // Missing roles field defaults to "client", matching Create.
                    List<string> nextRoles = (Request.Form["roles"] ?? "client").Split(',').ToList();
                    // only an admin grants or takes the admin role
                    if (!User.IsInRole("admin"))
                    {
                        // For a non-admin editor the admin role is kept exactly as it was: removed
                        // from the request, then re-added only if the user already had it.
                        nextRoles.Remove("admin");
                        if (user.IsInRole("admin"))
                            nextRoles.Add("admin");
                    }

                    // The license check runs only when the user is not already a technician or
                    // manager, so promoting a client is checked but editing an existing technician
                    // is not.
                    if (!(user.IsInRole("technician") || user.IsInRole("manager")))
                    {
                        try
                        {
                            checkClientWithinLimits(nextRoles.ToArray());
                        }
                        catch (InvalidLicenseException e)
                        {
                            log.Debug("In UserController.Edit.  License error");
                            ViewResult licenseErrorView = View("LicenseError",
                                                             new HandleErrorInfo(e, "User", "Edit"));
                            return licenseErrorView;
                        }
                    }
                    

                    // Splits roles into a diff: e.g. current {client, technician} and requested
                    // {client, manager} leaves curRoles = {technician} to remove and nextRoles =
                    // {manager} to add, while client is untouched.
                    List<string> curRoles = new List<string>();
                    foreach (CalvivelRole role in user.roles)
                    {
                        if (!nextRoles.Contains(role.roleName))
                            curRoles.Add(role.roleName);
                        else
                            nextRoles.Remove(role.roleName);
                    }

                    // Binds form fields with the "user" prefix onto the tracked entity, and
                    // SaveChanges writes them before the role changes are made.
                    UpdateModel(user, "user");
                    context.SaveChanges();

                    // Role provider calls are skipped when the lists are empty.
                    if (nextRoles.Count() > 0)
                        Roles.AddUserToRoles(user.userName, nextRoles.ToArray());

                    if (curRoles.Count > 0)
                        Roles.RemoveUserFromRoles(user.userName, curRoles.ToArray());

                    return RedirectToAction("Index");
                }
            }
            catch (Exception e)
            {
                log.Error("Error encountered in UserController.Edit method.", e);
                ModelState.AddModelError(" ", e.Message);
            }
            // Reached when ModelState is invalid or an exception was logged; the form is shown
            // again with the loaded user.
            return PartialView("Create", new EditUserViewModel(user, context));
        }

        /// <summary>
        /// Returns unique = true when another user already has this email; userId 0 means a new
        /// user, otherwise the user being edited is excluded from the match.
        /// </summary>
        [Authorize(Roles = "manager, admin")]
        [HttpPost]
        public JsonResult CheckDuplicateEmail(string email, int userId )
        {
            // check validity of email address for this tenant
            bool result = false;
            MinoZoDB context = HelpdeskDBContext.Context;
            CalvivelUser user = null;

            if (userId == 0)
            {
                user = (from Usr in context.user where Usr.email == email select Usr).FirstOrDefault();
            }
            else
            {
                user = (from Usr in context.user where Usr.email == email && Usr.userId != userId select Usr).FirstOrDefault();
            }
            if (user != null)
                result = true;

            var emailCheck = new
            {
                unique = result
            };

            return Json( emailCheck );
        }

        /// <summary>
        /// Same lookup as CheckDuplicateEmail but on userName, and unlike it this one accepts GET
        /// requests because of AllowGet.
        /// </summary>
        [Authorize(Roles = "manager, admin")]
        public JsonResult CheckDuplicateUserName(string userName, int userId)
        {
            // check validity of user name for this tenant
            bool result = false;
            MinoZoDB context = HelpdeskDBContext.Context;
            CalvivelUser user = null;

            if (userId == 0)
            {
                user = (from Usr in context.user where Usr.userName == userName select Usr).FirstOrDefault();
            }
            else
            {
                user = (from Usr in context.user where Usr.userName == userName && Usr.userId != userId select Usr).FirstOrDefault();
            }
            if (user != null)
                result = true;

            var nameCheck = new
            {
                unique = result
            };

            return Json(nameCheck, JsonRequestBehavior.AllowGet);
        }

        [Authorize(Roles = "manager, admin")]
        private void checkClientWithinLimits(string[] roles)
        {
            // Any role list containing technician or manager must pass License.CanAddTechnician,
            // otherwise InvalidLicenseException is thrown for the caller to turn into the
            // LicenseError view.
            if (roles.Contains("technician") || roles.Contains("manager"))
            {

                if (!License.CanAddTechnician())
                    throw new InvalidLicenseException("Sorry, you have reached your license limits. To purchase additional technicians, please visit http://www.helpdesk-vendor.example. ");
            }
        }

        /// <summary>
        /// The one-second cache is varied by the Cookie header so one signed-in user's cached
        /// answer is not served to another.
        /// </summary>
        [Authorize]
        [OutputCache(Duration = 1, VaryByParam = "*", VaryByHeader = "Cookie")]
        public string GetUserAvailability()
        {
            log.Debug( "In User.GetUserAvailability");
            MinoZoDB context = HelpdeskDBContext.Context;
            CalvivelUser user = context.user.FirstOrDefault(u => u.userName == this.User.Identity.Name);

            log.Debug("In User.GetUserAvailability method. The User.Identity.Name is " + this.User.Identity.Name );
            log.Debug("In User.GetUserAvailability method. user.available is " + user.available);
            // Looks up the signed-in user by name and returns a plain string rather than JSON.
            if (user.available == false)
            {
                return "NotAvailable";
            }
            return "Available";
        }

        /// <summary>
        /// Toggles the signed-in user's availability flag on each call.
        /// </summary>
        [Authorize]
        [OutputCache(Duration = 1, VaryByParam = "*")]
        [HttpPost]
        public JsonResult SetUserAvailability()
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            CalvivelUser user = context.user.FirstOrDefault(u => u.userName == this.User.Identity.Name);
            // Flips the flag and saves at once, so two quick calls return the user to the original
            // state.
            user.available = !user.available;
            context.SaveChanges();

            // The returned Status uses the same "Available"/"NotAvailable" strings as
            // GetUserAvailability.
            return Json(new { Status = user.available ? "Available" : "NotAvailable" });
        }
    }
}
