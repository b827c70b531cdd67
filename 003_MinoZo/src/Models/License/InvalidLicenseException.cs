using ZaltaVex.Licensing.v5;

namespace Helpdesk.WebUI.Models.License
{
    /// <summary>
    /// A licence that validated but does not allow what is asked (e.g. more technicians than it permits).
    /// </summary>
    public class InvalidLicenseException : NoLicenseException
    {
        public InvalidLicenseException(string message) : base(message)
        {
        }
    }
}
