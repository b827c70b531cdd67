// The Active Directory import (Admin/ActiveDirectory/UploadActiveDirectoryUsers) run in-process, with UseActiveDirectory
// on (App.config), against the stand-in directory of tools/ldap.sh (ldap://127.0.0.1/dc=minozo,dc=local: a technician,
// a manager and a client) and the minozo database. The imported users are removed before and after each test.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Areas.Admin.Controllers;
using Xunit;

namespace Helpdesk.ActiveDirectory.Tests
{
    public class ActiveDirectoryImportTests : IDisposable
    {
        private static readonly string[] Names = { "tina.tech", "mike.manager", "carla.client" };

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
                const string names = "('tina.tech', 'mike.manager', 'carla.client')";
                db.Database.ExecuteSqlCommand("DELETE FROM webpages_UsersInRoles WHERE userId IN (SELECT userId FROM t_user WHERE userName IN " + names + ")");
                db.Database.ExecuteSqlCommand("DELETE FROM t_user WHERE userName IN " + names);
            }
        }
    }
}
