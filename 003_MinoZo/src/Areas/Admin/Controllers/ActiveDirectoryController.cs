/*
 * Imports people from Active Directory into the helpdesk user table, but only when the
 * UseActiveDirectory app setting is true. Each direct child of the configured directory root
 * becomes the root of a search for person users, and every user whose principal-name prefix is not
 * already a username is created with roles derived from its group names. All new users are staged
 * on one context and committed by a single SaveChanges at the end. Any failure outside the
 * per-user handling shows the error view, and users staged before it are not saved by this action.
 */
using System;
using System.DirectoryServices;
using System.Linq;
using System.Collections.Generic;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Security;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    using System.Configuration;
    using System.Web.Mvc;
    using Helpdesk.WebUI.Controllers;

    /// <summary>
    /// Class ActiveDirectoryController.
    /// </summary>
    [OutputCache(Duration = 30, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class ActiveDirectoryController : AdminController
    {
        /// <summary>
        /// Indexes this instance.
        /// </summary>
        /// <returns>ActionResult.</returns>
        public ActionResult Index()
        {
            // Plain landing view; the import runs only through UploadActiveDirectoryUsers.
            return View();
        }

        /// <summary>
        /// Uploads the active directory users.
        /// </summary>
        /// <returns>ActionResult.</returns>
        [OutputCache(Location = System.Web.UI.OutputCacheLocation.None, NoStore = true)] // each call imports
        public ActionResult UploadActiveDirectoryUsers()
        {
            // A missing or empty setting counts as false, while any other value goes through
            // bool.Parse, so text other than true or false in any letter case throws before the
            // try block below is entered.
            if (bool.Parse((ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null) ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]))
            {
                // Every lookup and addition in the loops below uses this one context, which is why
                // the SaveChanges after the loops commits the users from every container at once.
                var db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

                // Covers the missing connection string, the bind, the searches and the save; a
                // failure in any of them lands in the catch that shows UploadActiveDirectoryError.
                try
                {
                    //get the connection string for the Active Directory
                    var connectionString = ConfigurationManager.ConnectionStrings["ADConnectionString"].ConnectionString;

                    // bind to the native AdsOpenObject
                    using (var adRoot = new DirectoryEntry(connectionString))
                    {
                        // Searches run per child container of the root rather than once on the
                        // root, each with the DirectorySearcher default subtree scope beneath that
                        // child.
                        foreach (DirectoryEntry container in adRoot.Children)
                        {
                            // obtain the underlying, native object
                            using (var containerEntry = container)
                            {
                                // create the container ( OU or DC=... ) for performing the search
                                const string filter = "(&(objectClass=user)(objectCategory=person))";
                                // Only these attributes are loaded, and they are the only ones
                                // read below; adding a field to the mapping means adding its
                                // attribute name here too.
                                using (var searcher = new DirectorySearcher(containerEntry, filter, new[] { "samAccountName", "mail", "givenName", "sn", "displayName", "userPrincipalName", "memberOf" }))
                                {
                                    // include referrals
                                    searcher.ReferralChasing = ReferralChasingOption.All;

                                    //get the users
                                    var users = searcher.FindAll();

                                    //get some roles we'll assign
                                    var clientRole = db.role.FirstOrDefault(r => r.roleName.Contains("client"));
                                    // Each role is the first whose name contains the given text,
                                    // or null when none does, and the lookups repeat for each
                                    // container.
                                    var techRole = db.role.FirstOrDefault(r => r.roleName.Contains("technician"));
                                    var managerRole = db.role.FirstOrDefault(r => r.roleName.Contains("manager"));
                                    var adminRole = db.role.FirstOrDefault(r => r.roleName.Contains("admin"));

                                    // Results are walked one by one, and the collection is
                                    // disposed once the walk finishes.
                                    if (users != null)
                                    {
                                        foreach (SearchResult item in users)
                                        {
                                            //the one we'll use for lookups, UserPrincipalName should be in the form user@domain
                                            if (item.Properties.Contains("userPrincipalName"))
                                            {
                                                // Only the first value of the attribute is used.
                                                var userPrincipalName = (string)item.Properties["userPrincipalName"][0];
                                                var username = userPrincipalName.Split('@')[0];

                                                // Debug trace pairing each principal name with the
                                                // username derived from it.
                                                CalvivelBaseController.log.Debug("the userPrincipalName is " + userPrincipalName + " and username generated is " + username);

                                                // A failure on one entry is logged and skipped so
                                                // the rest of the import continues, and users that
                                                // already exist are left unchanged.
                                                try
                                                {
                                                    //do a lookup of the username
                                                    var user = db.user.FirstOrDefault(u => u.userName == username);

                                                    //add the user to the DB if they don't already exist
                                                    if (user == null)
                                                    {
                                                        //create an association on the fly
                                                        user = new CalvivelUser()
                                                        {
                                                            userName = username,
                                                            clientId = 1,
                                                            projectId = 1,
                                                            activeUser = true
                                                        };

                                                        // A new user always gets client id 1, project id 1
                                                        // and active status, and roles are collected here
                                                        // before being attached.
                                                        var listOfRoles = new List<CalvivelRole>();

                                                        // Email, first name and last name are copied only
                                                        // when the directory entry has them, each from the
                                                        // attribute's first value.
                                                        if (item.Properties.Contains("mail"))
                                                        {
                                                            user.email = ((string)item.Properties["mail"][0]);
                                                        }

                                                        if (item.Properties.Contains("givenName"))
                                                        {
                                                            user.firstName = ((string)item.Properties["givenName"][0]);
                                                        }

                                                        if (item.Properties.Contains("sn"))
                                                        {
                                                            user.lastName = ((string)item.Properties["sn"][0]);
                                                        }

                                                        if (item.Properties.Contains("memberOf"))
                                                        {
                                                            //split on commas, and take off CN=
                                                            foreach (var group in item.Properties["memberOf"])
                                                            {
                                                                // Each memberOf value is a distinguished name; the
                                                                // first three characters are dropped and the text up
                                                                // to the first comma is kept, so "CN=helpdesk
                                                                // managers,OU=Groups,DC=corp" gives "helpdesk
                                                                // managers". The case-sensitive checks below run in
                                                                // the order manager, technician, admin, client, and
                                                                // each group adds at most the first role that
                                                                // matches.
                                                                var groupName = ((string)group).Substring("CN=".Length).Split(',')[0];
                                                                // Logs every parsed group name, including groups
                                                                // that match no role.
                                                                CalvivelBaseController.log.Debug("Found groupName  " + groupName);

                                                                //if memberOf contains manager, put it in that role
                                                                if (groupName.Contains("manager"))
                                                                {
                                                                    listOfRoles.Add(managerRole);
                                                                }
                                                                else if (groupName.Contains("technician"))
                                                                {
                                                                    listOfRoles.Add(techRole);
                                                                }
                                                                else if (groupName.Contains("admin"))
                                                                {
                                                                    listOfRoles.Add(adminRole);
                                                                }
                                                                else if (groupName.Contains("client"))
                                                                {
                                                                    listOfRoles.Add(clientRole);
                                                                }
                                                            }
                                                        }

                                                        //if no roles found, add the client role
                                                        if (listOfRoles.Count() <= 0)
                                                        {
                                                            // A user with no memberOf attribute or no matching
                                                            // group still gets the client role.
                                                            listOfRoles.Add(clientRole);
                                                        }

                                                        CalvivelBaseController.log.Debug("found roles " + listOfRoles.ToString());

                                                        // Several groups that map to the same role leave
                                                        // duplicates in this array, and the user is only
                                                        // staged until SaveChanges runs.
                                                        user.roles = listOfRoles.ToArray();

                                                        //add the sucker.
                                                        db.user.Add(user);
                                                    }
                                                }
                                                catch (Exception uex)
                                                {
                                                    // The message uses the derived username, not the
                                                    // full principal name.
                                                    CalvivelBaseController.log.Error("Error encountered creating user with userPrincipalName " + username, uex);
                                                }
                                            }
                                            else
                                            {
                                                // Entries without a userPrincipalName cannot be
                                                // matched to a username, so they are logged by
                                                // display name when one exists and skipped.
                                                CalvivelBaseController.log.Error("No userPrincipalName found for user with display name " + (item.Properties.Contains("displayName") ? ((string)item.Properties["displayName"][0]) : " no display name found"));
                                            }
                                        }
                                        // The result collection holds native search resources, so
                                        // it is released as soon as its entries have been read.
                                        users.Dispose();
                                    }
                                }
                            }
                        }
                    }

                    // A single save for the whole import, which runs only after every container
                    // has been searched.
                    db.SaveChanges();

                    // Shown after the save even if some users were skipped or logged as errors.
                    return View("UploadActiveDirectoryUsersSuccess");
                }
                catch (Exception ex)
                {
                    CalvivelBaseController.log.Error("Error encountered when uploading Active Directory Users ", ex);

                    // The cast to object makes the message the view's model; with two string
                    // arguments, View would take the second as a master page name.
                    return View("UploadActiveDirectoryError", (object)ex.Message);
                }
            }
            else
            {
                // Reached when the UseActiveDirectory setting is missing, empty or false.
                return View("ActiveDirectoryNotConfigured");
            }
        }
    }
}
