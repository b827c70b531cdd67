/*
 * Wraps a network license client for one limit. It connects to a license server, requests a
 * license seat, and turns client events into monitor events and dialog forms.
 * Connect(SecureLicenseContext) tries the last successful or default address first, then
 * auto-discovered servers. If all fail, it reports an error and shows the CONNECT form unless a
 * checkout is still valid. Connections and checkouts write LastSuccessfulAddress and
 * CheckedOutUntil back to the limit. The licensed type and request info saved by Connect are
 * reused for every form this class shows.
 */
using System;
using System.ComponentModel;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5
{
    public sealed class NetworkLicenseClientMonitor : IDisposable
    {
        /// <summary>
        /// Timeout handed to Discoverer.Discover; while discovery runs, Connect re-polls the found
        /// servers every 250 ms.
        /// </summary>
        const int DiscoverTimeout = 60000;

        NetworkLicenseClient _client;
        Type _licensedType;
        LicenseValidationRequestInfo _requestInfo;

        public NetworkLicenseClientMonitor(NetworkLicenseClientLimit limit)
        {
            if (limit == null)
                throw new ArgumentNullException("limit");
            this.Limit = limit;
            _client = new NetworkLicenseClient(limit.LicensePoolId, limit.Certificate);
            // Lost-connection and dead-connection events get a fresh CancelEventArgs; only the
            // lost-connection path reads Cancel afterwards.
            _client.LostConnection += (sender, e) => { this.OnLostConnection(new CancelEventArgs()); };
            _client.LostLicense += (sender, e) => { this.OnLostLicense(e); };
            _client.Connected += (sender, e) => { this.OnConnected(e); };
            _client.DeadConnectionDetected += (sender, e) => this.OnDeadConnectionDetected(new CancelEventArgs());
            this.Discoverer = new NetworkLicenseDiscoverer(limit.ResolvedPort);
        }

        public void Dispose()
        {
            // A second Dispose finds _client null and returns, so repeated calls are harmless.
            if (_client == null)
                return;
            _client.Dispose();
            _client = null;
        }

        #region Properties
        public TimeSpan DeadConnectionTimeoutRemaining
        {
            get
            {
                if (_client != null)
                    return _client.DeadConnectionTimeoutRemaining;
                return TimeSpan.Zero;
            }
        }

        public NetworkLicenseDiscoverer Discoverer { get; private set; }
        public bool HasGraceLicense
        {
            get
            {
                return this.HasLicense && _client != null && _client.HasGraceLicense;
            }
        }

        public bool HasLicense
        {
            get
            {
                // A checkout stored on the limit that ends in the future counts as a license even
                // with no client. For example, CheckedOutUntil one hour ahead still gives true
                // after Dispose.
                if (this.Limit != null && this.Limit.CheckedOutUntil > DateTime.UtcNow)
                    return true;
                return _client != null && _client.HasLicense;
            }
        }

        public bool HasLostConnection { get; private set; }

        public bool HasTriedToConnect { get; private set; }

        public bool IsConnected
        {
            get
            {
                return _client != null && _client.IsConnected;
            }
        }

        public NetworkLicenseClientLimit Limit { get; private set; }

        public NetworkLicenseClientEventArgs LostLicenseReason { get; private set; }
        #endregion

        #region Events
        public event EventHandler Connected;
        public event CancelEventHandler DeadConnectionDetected;
        public event CancelEventHandler LostConnection;
        public event EventHandler<NetworkLicenseClientEventArgs> LostLicense;

        private void OnConnected(EventArgs e)
        {
            // HasLostConnection is written under lock(this) in all three event handlers; a
            // reconnect clears it so a later loss can show the form again.
            lock (this)
            {
                this.HasLostConnection = false;
            }
            if (this.Connected != null)
                this.Connected(this, e);
        }

        private void OnDeadConnectionDetected(CancelEventArgs e)
        {
            if (this.DeadConnectionDetected != null)
                this.DeadConnectionDetected(this, e);
        }

        private void OnLostConnection(CancelEventArgs e)
        {
            // Subscribers see every lost-connection event, but the form is shown at most once per
            // lost state: later events return at the flag check until OnConnected clears it.
            if (this.LostConnection != null)
                this.LostConnection(this, e);
            lock (this)
            {
                if (this.HasLostConnection)
                    return;
                this.HasLostConnection = true;
            }
            // A subscriber that sets Cancel suppresses the form, yet the flag stays set.
            if (e.Cancel)
                return;
            // No form is shown for a disposed license or before Connect has stored the licensed
            // type.
            if (this.Limit.License.IsDisposed || this._licensedType == null)
                return;
            // Entering and immediately leaving only probes whether SecureLicenseManager.SyncRoot
            // is free. If another thread holds it, the form is skipped rather than waiting.
            if (!System.Threading.Monitor.TryEnter(SecureLicenseManager.SyncRoot))
                return;
            System.Threading.Monitor.Exit(SecureLicenseManager.SyncRoot);
            SecureLicenseManager.ShowForm(this.Limit, "CONNECTIONLOST", null, _licensedType, _requestInfo);
        }

        private void OnLostLicense(NetworkLicenseClientEventArgs e)
        {
            if (this.LostLicense != null)
                this.LostLicense(this, e);
            // A handled event returns here, so neither the reason nor the lost flag is recorded.
            if (e.Handled)
                return;
            lock (this)
            {
                this.LostLicenseReason = e;
                this.HasLostConnection = true;
            }
            if (this.Limit.License.IsDisposed)
                return;
            // Only W_ServiceBootedClient shows a form (BOOTED); M_ClientClosedConnection and any
            // other error id only keep the stored reason.
            switch (e.ErrorId)
            {
                case "M_ClientClosedConnection":
                    break;
                case "W_ServiceBootedClient":
                    {
                        SecureLicenseManager.ShowForm(this.Limit, "BOOTED", null, _licensedType, _requestInfo);
                        break;
                    }
            }
        }
        #endregion

        public bool Connect(Uri uri, SecureLicenseContext context)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            if (context == null)
                throw new ArgumentNullException("context");
            // Failures from both steps are appended to the context's latest validation record.
            // RequestLicense runs only when TryConnect returned true.
            return this.TryConnect(uri, context.LatestValidationRecord)
                && RequestLicense(context.LatestValidationRecord);
        }

        public AsyncValidationRequest ConnectAsync(Uri uri, SecureLicenseContext context, EventHandler completedHandler)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            if (context == null)
                throw new ArgumentNullException("context");
            // ConnectInternal receives the uri as element 0 of the args array.
            return new AsyncValidationRequest(this.ConnectInternal, context, true, new object[] { uri }, completedHandler);
        }

        public ValidationResult Connect(SecureLicenseContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // Once a connection holds a license, later calls return Success without retrying any
            // address.
            if (this.HasTriedToConnect && _client != null && _client.IsConnected && _client.HasLicense)
                return ValidationResult.Success;
            this.HasTriedToConnect = true;

            _licensedType = context.LicensedType;
            _requestInfo = context.RequestInfo;
            // This one record collects sub-records from every attempt below and is reported only
            // if all of them fail.
            var record = new ValidationRecord("E_CouldNotFindNetworkService", this);

            if (_client == null)
                throw new ObjectDisposedException("NetworkLicenseClientMonitor");

            // The address that last worked takes precedence over the context's
            // DefaultNetworkService item.
            var address = this.Limit.LastSuccessfulAddress;
            if (address == null)
                address = context.Items["DefaultNetworkService"] as Uri;

            if (address != null && this.TryConnect(address, record))
                return ValidationResult.Success;
            if (this.Limit.AutoDiscover)
            {
                this.Discoverer.Discover(DiscoverTimeout);
                // Servers found while discovery runs are tried each 250 ms pass, and one final
                // pass after it ends catches late arrivals.
                while (this.Discoverer.IsDiscovering)
                {
                    if (this.ConnectToAnyDiscoveredServers(record) == ValidationResult.Success)
                        return ValidationResult.Success;
                    System.Threading.Thread.Sleep(250);
                }
                if (this.ConnectToAnyDiscoveredServers(record) == ValidationResult.Success)
                    return ValidationResult.Success;
            }

            // Outside developer mode, the per-attempt details are dropped and only the top-level
            // error is reported.
            if (!context.RequestInfo.DeveloperMode)
                record.SubRecords.Clear();
            context.ReportError(record);

            // With a checkout still valid, the result is Invalid and no CONNECT form opens.
            if (this.Limit.CheckedOutUntil > DateTime.UtcNow)
                return ValidationResult.Invalid;
            return this.ShowConnectForm(context);
        }

        private ValidationResult ConnectToAnyDiscoveredServers(ValidationRecord record)
        {
            // Servers are tried in list order, and the first success also stops discovery.
            if (this.Discoverer.Servers.Count > 0)
                foreach (Uri uri in this.Discoverer.Servers)
                    if (this.TryConnect(uri, record))
                    {
                        this.Discoverer.Stop();
                        return ValidationResult.Success;
                    }
            return ValidationResult.Invalid;
        }

        public void Disconnect()
        {
            // Afterwards IsConnected and HasGraceLicense are false and the timeout reads zero,
            // while HasLicense can stay true from an unexpired checkout.
            _client.Dispose();
            _client = null;
        }

        public void Checkout()
        {
            if (!this.IsConnected)
                throw new NetworkLicenseException("E_NotConnected");
            SecureLicenseManager.ShowForm(this.Limit, "CHECKOUT", null, _licensedType, _requestInfo);
        }

        public void Checkout(DateTime checkOutUntil, string reason)
        {
            // The limit keeps the end time returned by the client rather than checkOutUntil
            // itself.
            this.Limit.CheckedOutUntil = _client.Checkout(checkOutUntil, reason);
        }

        public void Checkin()
        {
            this.Checkin(false);
        }

        public void Checkin(bool silent)
        {
            if (!this.IsConnected)
                throw new NetworkLicenseException("E_NotConnected");
            if (silent)
            {
                _client.Checkin();
                // MinValue is never later than UtcNow, so the checkout tests in HasLicense and
                // Connect become false.
                this.Limit.CheckedOutUntil = DateTime.MinValue;
            }
            else
                SecureLicenseManager.ShowForm(this.Limit, "CHECKIN", null, _licensedType, _requestInfo);
        }

        public bool RequestLicense(ValidationRecord record)
        {
            if (!this.IsConnected)
                throw new NetworkLicenseException("E_NotConnected");
            try
            {
                // On success the client's CheckedOutUntil is copied to the limit. A
                // NetworkLicenseException adds its message to the record, if one is given, and
                // yields false; other exceptions reach the caller.
                _client.RequestUse();
                this.Limit.CheckedOutUntil = _client.CheckedOutUntil;
            }
            catch (NetworkLicenseException nle)
            {
                if (record != null)
                    record.SubRecords.Add(nle.Message);
                return false;
            }
            return true;
        }

        #region Private Methods

        private ValidationResult ConnectInternal(SecureLicenseContext context, bool reportError, object[] args)
        {
            var address = args[0] as Uri;
            // When reportError is false, failures are not recorded anywhere.
            if (!this.TryConnect(address, reportError ? context.LatestValidationRecord : null))
                return ValidationResult.Invalid;
            return ValidationResult.Success;

        }

        private ValidationResult ShowConnectForm(SecureLicenseContext context)
        {
            // Failure, Retry and BootMe all map to Canceled, GracePeriod maps to Grace, and any
            // unlisted result maps to Invalid.
            switch (context.ShowForm(this.Limit, "CONNECT"))
            {
                case FormResult.OK:
                    return ValidationResult.Success;
                case FormResult.Failure:
                case FormResult.Retry:
                case FormResult.BootMe:
                    return ValidationResult.Canceled;
                case FormResult.GracePeriod:
                    return ValidationResult.Grace;
                default:
                    return ValidationResult.Invalid;
            }
        }

        private bool TryConnect(Uri uri, ValidationRecord record)
        {
            try
            {
                // At the same address, true comes from a held license or a fresh request. A
                // different address closes the current connection before connecting anew.
                if (_client.IsConnected)
                {
                    if (_client.ServerAddress == uri)
                        return _client.HasLicense || this.RequestLicense(record);
                    _client.Close();
                }
                _client.Connect(uri);
                if (this.RequestLicense(record))
                {
                    this.Limit.LastSuccessfulAddress = uri;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception from connecting or requesting is logged as a communication error.
                // M_TriedServerAt is added on every failed attempt, including a connection whose
                // license request was refused.
                if (record != null)
                    record.SubRecords.Add("E_CommunicationError", this, e, ErrorSeverity.Error);
            }
            if (record != null)
                record.SubRecords.Add("M_TriedServerAt", this, null, ErrorSeverity.Debug, uri);
            return false;
        }
        #endregion
    }
}
