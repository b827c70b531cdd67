// The Active Directory import (Admin/ActiveDirectory/UploadActiveDirectoryUsers) run in-process, with UseActiveDirectory
// on (App.config), against the stand-in directory of tools/ldap.sh (ldap://127.0.0.1/dc=minozo,dc=local: a technician,
// a manager and a client) and the minozo database. The imported users are removed before and after each test.
// Also a mail from the directory's client, who is no helpdesk user yet (IssueService.CreateIssue, as the app's mail reader calls it).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Areas.Admin.Controllers;
using Helpdesk.WebUI.Areas.Incidents.Models;
using Helpdesk.WebUI.EmailIntegration;
using WebMatrix.WebData;
using Xunit;

namespace Helpdesk.ActiveDirectory.Tests
{
    public class ActiveDirectoryImportTests : IDisposable
    {
        private static readonly string[] Names = { "tina.tech", "mike.manager", "carla.client" };
        private const string CarlaFromMail = "cn=Carla Client,ou=Users,dc=minozo,dc=local";
        private const string CoraFromMail = "cn=Cora Contractor,ou=Contractors,dc=minozo,dc=local";

        public ActiveDirectoryImportTests()
        {
            // Hosted as Mono's ASP.NET host does, so that System.Web reads Web.config (a copy of App.config).
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            RemoveImported();
        }

        public void Dispose()
        {
            RemoveImported();
        }

        [Fact]
        public void ImportAddsTheDirectoryUsersWithTheirRoles()
        {
            ViewResult result = Import();

            Assert.Equal("UploadActiveDirectoryUsersSuccess", result.ViewName);
            using (var db = new MinoZoDB())
            {
                var users = db.user.Include("roles").Where(u => Names.Contains(u.userName)).ToList().ToDictionary(u => u.userName);
                Assert.Equal(3, users.Count);
                // two technician groups give one role; the client is in no helpdesk group and gets the default
                Assert.Equal(new[] { "technician" }, users["tina.tech"].roles.Select(r => r.roleName));
                Assert.Equal(new[] { "manager" }, users["mike.manager"].roles.Select(r => r.roleName));
                Assert.Equal(new[] { "client" }, users["carla.client"].roles.Select(r => r.roleName));
                var tina = users["tina.tech"];
                Assert.Equal("tina.tech@minozo.local Tina Tech 1 1 True", string.Join(" ", tina.email, tina.firstName, tina.lastName, tina.clientId, tina.projectId, tina.activeUser));
            }
        }

        [Fact]
        public void SecondImportAddsNothingTwice()
        {
            Import();
            ViewResult second = Import();

            Assert.Equal("UploadActiveDirectoryUsersSuccess", second.ViewName);
            using (var db = new MinoZoDB())
            {
                Assert.Equal(3, db.user.Count(u => Names.Contains(u.userName)));
                Assert.Equal(3, db.user.Where(u => Names.Contains(u.userName)).SelectMany(u => u.roles).Count());
            }
        }

        [Fact]
        public void UnreachableDirectoryShowsTheErrorViewWithTheMessage()
        {
            ViewResult result = Import("LDAP://127.0.0.1:1/dc=minozo,dc=local");

            Assert.Equal("UploadActiveDirectoryError", result.ViewName);
            Assert.Equal("", result.MasterName);
            Assert.Contains("Connect Error", Assert.IsType<string>(result.Model));
            using (var db = new MinoZoDB())
                Assert.Equal(0, db.user.Count(u => Names.Contains(u.userName)));
        }

        [Fact]
        public void MailFromDirectoryUserWhoIsNoHelpdeskUserCreatesClientAccountAndTicket()
        {
            // as Application_Start does
            WebSecurity.InitializeDatabaseConnection("MinoZoDB", "t_user", "userId", "userName", autoCreateTables: false);
            string subject = "VPN down " + Guid.NewGuid().ToString("N");
            using (var db = new MinoZoDB())
                new IssueService().CreateIssue(db, "carla.client@minozo.local", DateTime.Now, subject, "<p>Since today.</p>",
                    new List<Mail.ImapMain.Attachment>(), new ProcessEmail());

            using (var db = new MinoZoDB())
            {
                var carla = db.user.Include("roles").Single(u => u.email == "carla.client@minozo.local");
                Assert.Equal(CarlaFromMail + " Carla client", string.Join(" ", carla.userName, carla.firstName, carla.roles.Single().roleName));
                Assert.Equal(carla.userId, db.issues.Single(i => i.issueSummary == subject).identifiedBy);
            }

            // one who is in another container of the directory than the first is found too
            using (var db = new MinoZoDB())
                new IssueService().CreateIssue(db, "cora.contractor@minozo.local", DateTime.Now, subject + " too", "<p>Here too.</p>",
                    new List<Mail.ImapMain.Attachment>(), new ProcessEmail());
            using (var db = new MinoZoDB())
                Assert.Equal(CoraFromMail, db.issues.Include("identifiedByUser").Single(i => i.issueSummary == subject + " too").identifiedByUser.userName);
        }

        /// <summary>One request's import (its own request context, hence its own database context), from the directory
        /// in ADConnectionString or, when given, from another.</summary>
        private static ViewResult Import(string directory = null)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Admin/ActiveDirectory/UploadActiveDirectoryUsers", ""), new HttpResponse(new StringWriter()));
            var setting = ConfigurationManager.ConnectionStrings["ADConnectionString"];
            string configured = setting.ConnectionString;
            setting.ConnectionString = directory ?? configured;
            try
            {
                return Assert.IsType<ViewResult>(new ActiveDirectoryController().UploadActiveDirectoryUsers());
            }
            finally
            {
                setting.ConnectionString = configured;
                HelpdeskDBContext.Context.Dispose();
                HttpContext.Current = null;
            }
        }

        private static void RemoveImported()
        {
            using (var db = new MinoZoDB())
            {
                const string names = "('tina.tech', 'mike.manager', 'carla.client', 'cora.contractor', '" + CarlaFromMail + "', '" + CoraFromMail + "')";
                const string users = "(SELECT userId FROM t_user WHERE userName IN " + names + ")";
                db.Database.ExecuteSqlCommand("DELETE FROM t_issue_progress WHERE issue_id IN (SELECT ID FROM t_issues WHERE identified_by IN " + users + ")");
                db.Database.ExecuteSqlCommand("DELETE FROM t_issues WHERE identified_by IN " + users);
                foreach (string table in new[] { "webpages_UsersInRoles", "webpages_Membership" })
                    db.Database.ExecuteSqlCommand("DELETE FROM " + table + " WHERE userId IN " + users);
                db.Database.ExecuteSqlCommand("DELETE FROM t_user WHERE userName IN " + names);
            }
        }
    }
}
