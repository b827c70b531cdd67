using System.Data.Entity;
using System.Web.Mvc;
using System.Web.Routing;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Helpers;
using WebMatrix.WebData;

namespace Helpdesk.WebUI
{
    /// <summary>
    /// The web application: sets up logging, areas, routes, filters, membership and the site's customizations.
    /// </summary>
    public class MvcApplication : System.Web.HttpApplication
    {
        private static System.Threading.Timer mailReader;

        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            Database.SetInitializer<MinoZoDB>(null);

            AreaRegistration.RegisterAllAreas();
            GlobalFilters.Filters.Add(new HandleErrorAttribute());
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                new[] { "Helpdesk.WebUI.Controllers" });

            WebSecurity.InitializeDatabaseConnection("MinoZoDB", "t_user", "userId", "userName", autoCreateTables: false);
            AuthConfig.RegisterAuth();
            CustomizationLoader.LoadCustomizationsFromDB();
            int interval = int.Parse(System.Configuration.ConfigurationManager.AppSettings["imapInterval"]) * 1000;
            mailReader = new System.Threading.Timer(state => new EmailIntegration.ProcessEmail().ReadEmail(), null, interval, interval);
        }

        public override string GetVaryByCustomString(System.Web.HttpContext context, string custom)
        {
            return custom == "logo" ? Controllers.LogoController.Version.ToString() : base.GetVaryByCustomString(context, custom);
        }
    }
}
