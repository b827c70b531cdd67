using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Helpdesk.WebUI.Http.Tests;
using MySql.Data.MySqlClient;
using static Helpdesk.WebUI.Http.Tests.Browser;
using Xunit;

namespace Helpdesk.Users.Tests
{
    /// <summary>
    /// Users, roles, availability, licence registration, logo, error pages and help over HTTP against the running
    /// app (seeded users of App_Data/Seed.sql, passwords name + "123"), checking what changed in the database.
    /// Rows a test adds are removed at its end.
    /// </summary>
    public class UserJobsTests
    {
        public UserJobsTests()
        {
            WebApp.EnsureStarted();
        }

        [Fact]
        public void GridListsAndSearchesUsersIncludingOneWithoutProject()
        {
            string name = NewName("grid");
            using (Browser manager = As("manager"))
            {
                try
                {
                    Assert.Equal(HttpStatusCode.Redirect, CreateUser(manager, name, "client").StatusCode);
                    using (Browser admin = As("admin")) admin.Get("UserMgt/User");
                    string page = Text(manager.Get("UserMgt/User"));
                    Assert.Contains("jqGrid", page);
                    Assert.Contains("user-name\">manager<", page);

                    string all = Text(manager.Post("UserMgt/User/GetData", "sidx", "client", "sord", "asc", "page", "1", "rows", "500", "_search", "false", "nd", Nd()));
                    string found = Text(manager.Post("UserMgt/User/GetData", "sidx", "userId", "sord", "asc", "page", "1", "rows", "10", "_search", "true", "nd", Nd(),
                        "filters", "{\"groupOp\":\"AND\",\"rules\":[{\"field\":\"userName\",\"op\":\"eq\",\"data\":\"" + name + "\"}]}"));

                    Assert.Contains("\"id\":2,", all);
                    Assert.Contains("\"id\":" + UserId(name) + ",", all);
                    Assert.Contains("\"records\":1,", found);
                    Assert.Contains("\"id\":" + UserId(name) + ",\"cell\":[\"" + UserId(name) + "\",\"" + name + "\"", found);
                    Assert.Contains("\"MinoZo\",null,\"True\"]", found);
                }
                finally { DeleteUser(name); }
            }
        }

        [Fact]
        public void ClientUserIsCreatedWithRoleAndMailedItsPassword()
        {
            string name = NewName("cli");
            DateTime before = DateTime.UtcNow.AddSeconds(-2);
            using (Browser admin = As("admin"))
            {
                try
                {
                    Assert.Contains("name=\"user.userName\"", Text(admin.Get("UserMgt/User/Create")));

                    HttpResponseMessage created = CreateUser(admin, name, "client");

                    Assert.Equal("/UserMgt/User", Browser.Location(created));
                    Assert.Equal("1", Scalar("SELECT clientId FROM t_user WHERE userName = @p0 AND activeUser", name).ToString());
                    Assert.Equal("client", RolesOf(name));
                    string mail = Mails(before).Single(m => m.Contains(name));
                    Assert.Contains(name + "@minozo.local", mail);
                    Assert.Contains("Pw-" + name, mail);
                }
                finally { DeleteUser(name); }
            }
        }

        [Fact]
        public void EditChangesTheUserAndKeepsTheRoleWhenNoneIsPosted()
        {
            string name = NewName("edit");
            using (Browser admin = As("admin"))
            {
                try
                {
                    CreateUser(admin, name, "client");
                    string id = UserId(name);
                    Assert.Contains("value=\"" + name + "\"", Text(admin.Get("UserMgt/User/Edit/" + id)));

                    HttpResponseMessage saved = admin.Post("UserMgt/User/Edit/" + id, "user.userName", name, "user.firstName", "Renamed",
                        "user.email", name + "@minozo.local", "user.clientId", "1", "user.projectId", "1", "user.isRequestApprover", "true");

                    Assert.Equal("/UserMgt/User", Browser.Location(saved));
                    Assert.Equal("Renamed|1|1", Scalar("SELECT CONCAT_WS('|', firstName, projectId, isRequestApprover) FROM t_user WHERE userName = @p0", name));
                    Assert.Equal("client", RolesOf(name));
                }
                finally { DeleteUser(name); }
            }
        }

        [Fact]
        public void AddingOrPromotingATechnicianIsRefusedForWantOfALicence()
        {
            string tech = NewName("tech"), client = NewName("prom");
            using (Browser admin = As("admin"))
            {
                try
                {
                    HttpResponseMessage refused = CreateUser(admin, tech, "technician");
                    Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
                    Assert.Contains("No licence can be had", Text(refused));
                    Assert.Contains("reached your license limits", Text(refused));
                    Assert.Null(Scalar("SELECT userId FROM t_user WHERE userName = @p0", tech));

                    CreateUser(admin, client, "client");
                    HttpResponseMessage promoted = admin.Post("UserMgt/User/Edit/" + UserId(client), "user.userName", client,
                        "user.clientId", "1", "user.isRequestApprover", "false", "roles", "client", "roles", "manager");
                    Assert.Contains("No licence can be had", Text(promoted));
                    Assert.Equal("client", RolesOf(client));
                }
                finally { DeleteUser(tech); DeleteUser(client); }
            }
        }

        [Fact]
        public void AManagerGrantsNoAdminRole()
        {
            string created = NewName("madm"), edited = NewName("medt");
            using (Browser manager = As("manager"))
            {
                try
                {
                    manager.Post("UserMgt/User/Create", "user.userName", created, "password", "Pw-" + created, "user.email", created + "@minozo.local",
                        "user.clientId", "1", "user.isRequestApprover", "false", "roles", "client", "roles", "admin");
                    Assert.Equal("client", RolesOf(created));

                    CreateUser(manager, edited, "client");
                    manager.Post("UserMgt/User/Edit/" + UserId(edited), "user.userName", edited, "user.clientId", "1", "user.isRequestApprover", "false",
                        "roles", "client", "roles", "admin");
                    Assert.Equal("client", RolesOf(edited));
                }
                finally { DeleteUser(created); DeleteUser(edited); }
            }
        }

        [Fact]
        public void DuplicateUserNameAndEmailAreFound()
        {
            using (Browser manager = As("manager"))
            {
                Assert.Equal("{\"unique\":true}", Text(manager.Get("UserMgt/User/CheckDuplicateUserName?userName=tech&userId=0")));
                Assert.Equal("{\"unique\":false}", Text(manager.Post("UserMgt/User/CheckDuplicateUserName", "userName", "tech", "userId", "2")));
                Assert.Equal("{\"unique\":true}", Text(manager.Post("UserMgt/User/CheckDuplicateEmail", "email", "tech@minozo.local", "userId", "3")));
                Assert.Equal("{\"unique\":false}", Text(manager.Post("UserMgt/User/CheckDuplicateEmail", "email", NewName("x") + "@minozo.local", "userId", "0")));

                // a user name taken already brings the form back with the reason
                HttpResponseMessage again = CreateUser(manager, "tech", "client");
                Assert.Equal(HttpStatusCode.OK, again.StatusCode);
                Assert.Contains("The username is already in use.", Text(again));
                Assert.Equal("technician", RolesOf("tech"));
            }
        }

        [Fact]
        public void RolesAreListedAddedAndRenamed()
        {
            string name = NewName("role");
            using (Browser manager = As("manager"))
            {
                try
                {
                    Assert.Equal(HttpStatusCode.OK, manager.Get("UserMgt/Role").StatusCode);
                    manager.Post("UserMgt/Role/Edit", "oper", "add", "id", "_empty", "roleName", name);
                    string id = Scalar("SELECT roleid FROM webpages_roles WHERE rolename = @p0", name).ToString();
                    string list = Text(manager.Post("UserMgt/Role/GetData", "sidx", "roleId", "sord", "asc", "page", "1", "rows", "500", "_search", "false", "nd", Nd()));
                    Assert.Contains("{\"id\":" + id + ",\"cell\":[\"" + id + "\",\"" + name + "\"]}", list);
                    Assert.Contains("{\"id\":3,\"cell\":[\"3\",\"technician\"]}", list);

                    manager.Post("UserMgt/Role/Edit", "oper", "edit", "id", id, "roleName", name + "x");

                    Assert.Equal(name + "x", Scalar("SELECT rolename FROM webpages_roles WHERE roleid = @p0", id));
                }
                finally { Scalar("DELETE FROM webpages_roles WHERE rolename LIKE @p0", name + "%"); }
            }
        }

        [Fact]
        public void AvailabilityIsReadAndToggled()
        {
            using (Browser client = As("client"))
            {
                bool was = Convert.ToBoolean(Scalar("SELECT available FROM t_user WHERE userName = 'client'"));
                string now = was ? "Available" : "NotAvailable", next = was ? "NotAvailable" : "Available";
                try
                {
                    Assert.Equal(now, Text(client.Get("UserMgt/User/GetUserAvailability?nd=" + Nd())));
                    Assert.Equal("{\"Status\":\"" + next + "\"}", Text(client.Post("UserMgt/User/SetUserAvailability")));
                    Assert.Equal(!was, Convert.ToBoolean(Scalar("SELECT available FROM t_user WHERE userName = 'client'")));
                }
                finally { Scalar("UPDATE t_user SET available = @p0 WHERE userName = 'client'", was); }
            }
        }

        [Fact]
        public void LicenceRegistrationRefusesASerialNumber()
        {
            using (var anonymous = new Browser())
            {
                Assert.Contains("name=\"serialNum\"", Text(anonymous.Get("License/Register")));
                Assert.Equal("/License/Register", Browser.Location(anonymous.Get("License")));

                string page = Text(anonymous.Post("License/Register", "serialNum", "MZ-1234-5678", "clientName", "Una", "organization", "MinoZo"));

                Assert.Contains("Invalid Serial Number. Please try again", page);
            }
        }

        [Fact]
        public void AdminUploadsTheLogoThatIsThenServed()
        {
            byte[] gif = { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0, 0, 0, 0x3b };
            object[] old = Row("SELECT logo_file, file_name, mimetype FROM lt_logo WHERE ID = 1");
            using (var anonymous = new Browser())
            try
            {
                anonymous.Get("Logo/GetLogoFile"); // the layout's address, now cached
                Assert.Equal("/Account/Login?ReturnUrl=%2fLogo%2fUpdateLogo", Browser.Location(Upload("manager", gif)));
                Assert.Equal("/Admin", Browser.Location(Upload("admin", gif)));

                HttpResponseMessage served = anonymous.Get("Logo/GetLogoFile");
                Assert.Equal("image/gif", served.Content.Headers.ContentType.MediaType);
                Assert.Equal(gif, served.Content.ReadAsByteArrayAsync().Result);
            }
            finally { Scalar("UPDATE lt_logo SET logo_file = @p0, file_name = @p1, mimetype = @p2 WHERE ID = 1", old); }
        }

        [Fact]
        public void ErrorPagesAndContextHelpAnswer()
        {
            using (var anonymous = new Browser())
            {
                Assert.Contains("an error occurred", Text(anonymous.Get("Errors/Error")));
                Assert.Contains("was not found", Text(anonymous.Get("Errors/Error/Error404")));
                Assert.Contains("not licensed", Text(anonymous.Get("Errors/Error/NoLicense")));

                string help = (string)Scalar("SELECT help_text FROM lt_help WHERE help_code LIKE '%USER_CREATE%' ORDER BY ID LIMIT 1");
                Assert.Equal("\"" + help + "\"", Text(anonymous.Post("HelpdeskHelp/Help/GetHelp", "helpcode", "USER_CREATE")));
            }
        }

        private static Browser As(string userName)
        {
            var browser = new Browser();
            Assert.True(Browser.IsRedirect(browser.LogIn(userName, userName + "123")));
            return browser;
        }

        private static HttpResponseMessage CreateUser(Browser browser, string userName, string role)
        {
            return browser.Post("UserMgt/User/Create", "user.userName", userName, "password", "Pw-" + userName, "user.firstName", "Una",
                "user.lastName", "Tested", "user.email", userName + "@minozo.local", "user.clientId", "1", "user.projectId", "",
                "user.isRequestApprover", "false", "roles", role);
        }

        private static HttpResponseMessage Upload(string userName, byte[] file)
        {
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };
            using (var client = new HttpClient(handler) { BaseAddress = WebApp.Root })
            {
                client.PostAsync("Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
                    { { "userName", userName }, { "password", userName + "123" } })).Wait();
                var content = new ByteArrayContent(file);
                content.Headers.ContentType = new MediaTypeHeaderValue("image/gif");
                return client.PostAsync("Logo/UpdateLogo", new MultipartFormDataContent { { content, "logo", "tiny.gif" } }).Result;
            }
        }

        /// <summary>The time stamp jqGrid adds to each request, so that output caching (VaryByParam="*") serves no stale grid.</summary>
        private static string Nd()
        {
            return DateTime.UtcNow.Ticks.ToString();
        }

        private static string NewName(string prefix)
        {
            return "t" + prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static string UserId(string userName)
        {
            return Scalar("SELECT userId FROM t_user WHERE userName = @p0", userName).ToString();
        }

        private static string RolesOf(string userName)
        {
            return (string)Scalar("SELECT GROUP_CONCAT(r.rolename ORDER BY r.rolename) FROM webpages_UsersInRoles ur " +
                "JOIN webpages_roles r ON r.roleid = ur.roleId JOIN t_user u ON u.userId = ur.userId WHERE u.userName = @p0", userName);
        }

        private static void DeleteUser(string userName)
        {
            Scalar("DELETE ur FROM webpages_UsersInRoles ur JOIN t_user u ON u.userId = ur.userId WHERE u.userName = @p0", userName);
            Scalar("DELETE m FROM webpages_Membership m JOIN t_user u ON u.userId = m.UserId WHERE u.userName = @p0", userName);
            Scalar("DELETE FROM t_user WHERE userName = @p0", userName);
        }

        /// <summary>The mails (.eml files) written to the web app's pickup directory since the given time.</summary>
        private static IEnumerable<string> Mails(DateTime since)
        {
            return WebApp.MailFiles().Where(f => File.GetLastWriteTimeUtc(f) >= since).Select(File.ReadAllText).ToList();
        }

        private static object Scalar(string sql, params object[] args)
        {
            object value = AppDatabase.Scalar(sql, args);
            return value is DBNull ? null : value;
        }

        private static object[] Row(string sql, params object[] args)
        {
            return AppDatabase.Run(sql, args, command =>
            {
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read()) return null;
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    return row;
                }
            });
        }
    }
}
