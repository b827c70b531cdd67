using System.Net;
using System.Net.Http;
using Xunit;

namespace Helpdesk.WebUI.Http.Tests
{
    /// <summary>
    /// Signing in and out over HTTP against the running app (seeded users of App_Data/Seed.sql).
    /// </summary>
    public class LoginTests
    {
        public LoginTests()
        {
            WebApp.EnsureStarted();
        }

        [Theory]
        [InlineData("admin", "admin123", "/Dashboard/TechHome")]
        [InlineData("manager", "manager123", "/Dashboard/TechHome")]
        [InlineData("tech", "tech123", "/Dashboard/TechHome")]
        [InlineData("client", "client123", "/Dashboard/ClientHome")]
        public void EachRoleLandsOnItsStartPage(string userName, string password, string startPage)
        {
            using (var browser = new Browser())
            {
                HttpResponseMessage page = browser.Follow(browser.LogIn(userName, password));

                Assert.Equal(startPage, page.RequestMessage.RequestUri.AbsolutePath);
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedWithAMessage()
        {
            using (var browser = new Browser())
            {
                HttpResponseMessage response = browser.LogIn("admin", "not-the-password");

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("The user name or password provided is incorrect.", Browser.Text(response));
                Assert.True(Browser.IsRedirect(browser.Get("Dashboard/TechHome")));
            }
        }

        [Fact]
        public void AnonymousRequestForAnAuthorizedPageGoesToLogin()
        {
            using (var browser = new Browser())
            {
                HttpResponseMessage response = browser.Get("Dashboard/TechHome");

                Assert.True(Browser.IsRedirect(response));
                Assert.StartsWith("/Account/Login?ReturnUrl=", Browser.Location(response));
            }
        }

        [Fact]
        public void ClientIsKeptOutOfStaffPagesAndLogOffEndsTheSession()
        {
            using (var browser = new Browser())
            {
                browser.LogIn("client", "client123");
                Assert.Equal(HttpStatusCode.OK, browser.Get("Dashboard/ClientHome").StatusCode);
                Assert.StartsWith("/Account/Login", Browser.Location(browser.Get("Dashboard/TechHome")));

                HttpResponseMessage loggedOff = browser.Post("Account/LogOff");

                Assert.Equal("/Account/Login", Browser.Location(loggedOff));
                Assert.StartsWith("/Account/Login", Browser.Location(browser.Get("Dashboard/ClientHome")));
            }
        }
    }
}
