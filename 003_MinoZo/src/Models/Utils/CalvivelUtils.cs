/*
 * Holds static helpers: one counts technicians through a stored procedure, the other runs a
 * license check for a controller.
 */
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using Helpdesk.Domain.Entities;
using System.Data.Entity;
using ZaltaVex.Licensing.v5;
using ZaltaVex.Licensing.v5.Controller;
using System.DirectoryServices;
using System.Web.Security;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Models.Utils
{
    public static class CalvivelUtils
    {
        // For the Website
        public static int GetTechnicianCount()
        {
            var context = HelpdeskDBContext.Context;

            // SqlQuery runs the CALL statement, and First takes the single integer; an empty
            // result makes First throw.
            var count = context.Database.SqlQuery<int>("CALL GetTechnicianCount()").First();

            return count;
        }

        public static void CheckValidLicense(System.Web.Mvc.Controller cont)
        {
            var iris = new LicenseHelper(cont);

            // Required is called on a LicenseHelper built around the given controller, so what it
            // enforces lives in that helper.
            iris.Required();
        }

    }
}
