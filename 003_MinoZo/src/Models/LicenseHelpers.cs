/*
 * Wraps a licensing library to validate the license, report its state and enforce a technician
 * limit. Required revalidates for the protected object, disposing the license it held, and throws
 * when a non-trial license allows fewer technicians than the database count. Check turns that
 * failure into false, and most getters call it, so each read revalidates. Register validates a
 * supplied serial and keeps the result, and Deactivate uses whatever license an earlier call left
 * in the shared field.
 */
using System;
using Helpdesk.WebUI.Models.License;
using ZaltaVex.Licensing.v5;
using log4net;
using Helpdesk.WebUI.Models.Utils;
using System.Text;

public class LicenseHelper : IDisposable
{
    private const int numberOfTechInFreeEdition = 1;

    /// <summary>
    /// Key under which the license's limits hold the technician use limit that AllowedTechnicians
    /// reads.
    /// </summary>
    public const string AllowedTechniciansLimitId = "AllowedTechnicians";
    /// <summary>
    /// Object passed to validation and deactivation; when null, the helper itself is passed
    /// instead.
    /// </summary>
    private readonly object _protectedObject;
    private SecureLicense _license;
    private NoLicenseException _lastError;
    private readonly ILog log = LogManager.GetLogger("MinoZoApplication");




    public LicenseHelper(object protectedObject)
    {
        _protectedObject = protectedObject;
    }
    /// <summary>
    /// Reached only through IDisposable; clearing the field makes AllowedTechnicians revalidate on
    /// its next read.
    /// </summary>
    void IDisposable.Dispose()
    {
        if (_license != null) _license.Dispose();
        _license = null;
    }

    public bool IsTrial
    {
        get
        {
            if (!Check(false)) return false;
            return _license.IsTrial;
        }
    }

    public DateTime? Expires
    {
        get
        {
            // IsTrial and Check each revalidate; with five days remaining, the result is now plus
            // five days.
            if (!IsTrial) return null;
            if (!Check(false)) return null;
            var timeMonitor = _license.GetTimeMonitor();
            if (timeMonitor != null) return DateTime.Now + timeMonitor.TimeRemaining;
            return null;
        }
    }

    public bool IsActivated
    {
        get
        {
            if (!Check(false)) return false;
            return _license.IsActivated;
        }
    }

    public bool HasActivation
    {
        get
        {
            if (!Check(false)) return false;
            return _license.IsActivation;
        }
    }

    public int AllowedTechnicians
    {
        get
        {
            // Validates only when no license is held yet, otherwise reads the current one; a limit
            // entry that isn't a UseLimit yields 0.
            if (_license == null && !Check(false)) return 0;
            var limit = _license.Limits[AllowedTechniciansLimitId] as UseLimit;
            if (limit == null) return 0;
            return limit.Uses;
        }
    }

    public NoLicenseException LastError
    {
        get { return _lastError; }
    }

    public bool Check(bool silent)
    {
        try
        {
            Required();
            return true;
        }
        catch (NoLicenseException)
        {
            return false;
        }
    }

    public void Required()
    {
        try
        {
            if (_license != null) _license.Dispose();
            var requestInfo = new LicenseValidationRequestInfo();
            _license = SecureLicenseManager.Validate(_protectedObject ?? this, requestInfo: requestInfo);
            _lastError = null;
            // Trials skip this check; with 3 technicians in the database, a limit of 2 throws and
            // a limit of 3 passes.
            if (!_license.IsTrial && GetTechniciansCountFromDatabase() > AllowedTechnicians)
            {
                throw new InvalidLicenseException("The total number of allowed Technicians has been exceeded.  Please visit www.helpdesk-vendor.example to purchase additional technician licenses.");
            }
        }
        catch (NoLicenseException ex)
        {
            _lastError = ex;
            RecordLicenseError(ex);
            throw;
        }
    }
    public void RecordLicenseError(NoLicenseException ex)
    {
        log.Error("License Error", ex);
    }

    public string GetLicenseInfo()
    {
        StringBuilder retVal = new StringBuilder();
        if (!Check(true)) return "Not licensed.";
        retVal.AppendLine(_license.Type);
        if (Expires != null) retVal.AppendLine(string.Format("Expires {0} ", Expires.Value.ToShortDateString()));
        if (_license.Username != null) retVal.AppendLine(_license.Username);
        if (_license.Organization != null) retVal.AppendLine(_license.Organization);
        if (_license.IsUnlocked) retVal.AppendLine(_license.SerialNumber);
        if (_license.IsActivation && !_license.IsActivated) retVal.AppendLine("Not Activated");
        // Limits at or above int.MaxValue / 16, that is 134217727, print as Unlimited.
        retVal.AppendLine(string.Format("Allowed Technicians: {0}", AllowedTechnicians >= int.MaxValue / 16 ? "Unlimited" : AllowedTechnicians.ToString()));

        return retVal.ToString();
    }

    public bool Deactivate()
    {
        // Needs a license left by an earlier call; otherwise returns false.
        if (_license == null) return false;
        var requestInfo = new LicenseValidationRequestInfo();

        return SecureLicenseManager.Deactivate(_license, _protectedObject ?? this, requestInfo: requestInfo);
    }

    public bool Register(string serialNumber, string clientName = "", String organization = "")
    {
        if (Register(serialNumber))
        {

            _license.Username = clientName;
            _license.Organization = organization;
            return true;
        }
        return false;
    }

    public bool Register(string serialNumber)
    {
        try
        {
            if (_license != null) _license.Dispose();
            SecureLicenseManager.ResetCache();
            var requestInfo = new LicenseValidationRequestInfo();
            requestInfo.SerialNumbers = new string[] { serialNumber };
            requestInfo.SaveExternalSerials = true;
            requestInfo.DisableTrials = true;
            requestInfo.ShouldGetNewSerialNumber = true;
            // Validates with only the supplied serial, saving it and disabling trials.
            var license = SecureLicenseManager.Validate(_protectedObject ?? this, requestInfo: requestInfo);
            // Swaps in the result only when it is a different instance, disposing the one held.
            if (license != null && license != _license)
            {
                if (_license != null) _license.Dispose();
                _license = license;
            }
            _lastError = null;

            return license != null;

        }
        catch (NoLicenseException ex)
        {
            _lastError = ex;
            RecordLicenseError(ex);
            return false;
        }
    }

    public bool CanAddTechnician()
    {
        // Strict comparison, so at 3 of 3 this is false, though Required still accepts the
        // license.
        return GetTechniciansCountFromDatabase() < AllowedTechnicians;
    }

    private int GetTechniciansCountFromDatabase()
    {
        int TechnicianCount = CalvivelUtils.GetTechnicianCount();
           
        return TechnicianCount;
    }


    [Obsolete("For demonstration purposes only")]
    public void AddTechnician()
    {
        // Stores one more than the current technician count in the session under TechnicianCount.
        System.Web.HttpContext.Current.Session["TechnicianCount"] = GetTechniciansCountFromDatabase() + 1;
    }
}
