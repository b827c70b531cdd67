using System;
using Helpdesk.WebUI.Helpers;

namespace Helpdesk.WebUI.Controllers
{
    using System.Web.Mvc;

    public class CalvivelBaseController : Controller
    {
        private LicenseHelper _licenseHelper;

        public static readonly log4net.ILog log = log4net.LogManager.GetLogger("MinoZoApplication");

        /// <summary>
        /// Handles the Exception event of the Application control.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        protected override void OnException(ExceptionContext filterContext)
		{
			Exception exc = filterContext.Exception;
			string err =
				"Error Caught in Application_Error event\n" + "Error in: " +
				Request.Url + "\nError Message:" +
				exc.Message + "\nStack Trace:" +
				exc.StackTrace;

			log.Error(err);
            if (CustomizationLoader.Customization.emailAdminOnError)
            {
                var pe = new Helpdesk.WebUI.EmailIntegration.ProcessEmail();   
                
                string emailTo = CustomizationLoader.Customization.supportEmail;

                pe.SendEmail(emailTo, "Error encountered in the Helpdesk system", err, null);
            }
            
	    	filterContext.ExceptionHandled = true;
		    Response.StatusCode = 500;
            Response.TrySkipIisCustomErrors = true;
            base.OnException(filterContext);
		}

        /// <summary>
        /// Gets the license helper instance. Use this to do things like verify cpu of license, etc.
        /// </summary>
        /// <value>The license.</value>
        protected LicenseHelper License
        {
            get
            {
                if (_licenseHelper == null)
                {
                    _licenseHelper = new LicenseHelper(this);
                }
                return _licenseHelper;
            }
        }
    }
}
