using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Timers;
using ZaltaVex.Licensing.v5;

using Timer = System.Timers.Timer;

namespace ZaltaVex.Licensing.Nlm.v5
{
    [CallbackBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class NetworkLicenseClient : INetworkLicenseClientCallback, IDisposable
    {
        #region Constructors (1)

        public NetworkLicenseClient(string isolationKey, NetworkLicenseCertificate certificate)
        {
            if (certificate == null) { throw new ArgumentNullException("certificate"); }
            this.IsolationKey = isolationKey;
            this.LastHeartbeat = DateTime.MinValue;
            this.Certificate = certificate;
            this.CheckedOutUntil = DateTime.MinValue;

            try
            {
                this.ProcessId = Process.GetCurrentProcess().Id;
            }
            catch
            {
                // Couldn't get process id. Lets use -1 and see what happens
                this.ProcessId = -1;
            }
        }

        #endregion Constructors

        #region Destructors (1)

        /// <summary>
        /// Cleans up.
        /// </summary>
        public void Dispose()
        {
            this.Close();
            if (this._checkoutTimer != null) { this._checkoutTimer.Dispose(); }
        }

        #endregion Destructors

        #region Events (5)

        public event EventHandler Connected;

        public event EventHandler DeadConnectionDetected;

        public event EventHandler LostConnection;

        public event EventHandler<NetworkLicenseClientEventArgs> LostLicense;

        /// <summary>
        /// Called when this client successfully connects to an NLM server.
        /// </summary>
        /// <param name="e"></param>
        void OnConnected(EventArgs e)
        {
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                // Force that the event handlers are ran in a STA thread
                Thread t = new Thread(() => this.OnConnected(e)) { Name = "NetworkLicenseClient.OnConnected", IsBackground = true };
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                t.Join();
            }

            else
            {
                if (this.Connected != null)
                {
                    this.Connected(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the client lost connection to the NLM server for longer than the dead connection timeout.
        /// </summary>
        /// <param name="e"></param>
        void OnDeadConnectionDetected(EventArgs e)
        {
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                // Force that the event handlers are ran in a STA thread
                Thread t = new Thread(() => this.OnDeadConnectionDetected(e)) { Name = "NetworkLicenseClient.OnDeadConnectionDetected", IsBackground = true };
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                t.Join();
            }

            else
            {
                if (this.DeadConnectionDetected != null)
                {
                    this.DeadConnectionDetected(this, e);
                }
            }
        }

        /// <summary>
        /// Lost connection to the NLM Server.
        /// </summary>
        /// <param name="e"></param>
        void OnLostConnection(EventArgs e)
        {
            if (this._connected == false) { return; }

            lock (this)
            {
                this._sessionKey = null;
                this._connected = false;

                try
                {
                    this.Monitor.Close();
                }
                catch (NetworkLicenseException) { }
                catch (Exception ex)
                {
                    if (Toolbox.IsCommunicationException(ex) == false) { throw; }
                }
            }
            
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                // Force that the event handlers are ran in a STA thread
                Thread t = new Thread(() => { if (this.LostConnection != null) { this.LostConnection(this, e); } }) { Name = "NetworkLicenseClient.OnLostConnection", IsBackground = true };
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                t.Join();
            }

            else
            {
                if (this.LostConnection != null)
                {
                    this.LostConnection(this, e);
                }
            }
        }

        /// <summary>
        /// Lost the software license.
        /// </summary>
        /// <param name="e"></param>
        void OnLostLicense(NetworkLicenseClientEventArgs e)
        {
            this.StopHeartbeat(NetworkLicenseClient.ActionTimeout);

            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                // Force that the event handlers are ran in a STA thread
                Thread t = new Thread(() => this.OnLostLicense(e)) { Name = "NetworkLicenseClient.OnLostLicense", IsBackground = true };
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                t.Join();
            }
            
            else
            {
                if (this.LostLicense != null)
                {
                    this.LostLicense(this, e);
                }
            }
        }

        /// <summary>
        /// Raised when this cleint receives a message from the NLM Server.
        /// </summary>
        /// <param name="encryptedMessage"></param>
        public void OnMessage(byte[] encryptedMessage)
        {
            if (encryptedMessage == null) { return; }

            NetworkLicenseMessage msg = new NetworkLicenseMessage(encryptedMessage, this._sessionKey);
            this.HandleMessage(msg);
        }

        #endregion Events

        public const string DefaultHostName = "localhost";
        public const int DefaultPort = 80;
        public const int MaximumProtocolVersion = 3;
        public const int MinimumProtocolVersion = 3;
        public const int ProtocolVersion = 3;
        public static readonly TimeSpan DefaultDeadConnection = TimeSpan.FromMinutes(15);
        public static readonly TimeSpan MinimumHeartbeat = TimeSpan.FromSeconds(1);
        const int ActionTimeout = 30000;
        readonly ManualResetEvent _heartbeatStopped = new ManualResetEvent(true);
        readonly ManualResetEvent _closing = new ManualResetEvent(false);
        readonly ManualResetEvent _closed = new ManualResetEvent(false);
        Boolean _stopHeartbeat = false;
        Timer _checkoutTimer;
        Byte[] _sessionKey;
        TimeoutWrapper _deadConnectionTimeoutWrapper;
        Boolean _hasGraceLicense = false;
        Thread _heartbeatThread;
        Boolean _connected;

        #region Properties (22)
        
        public NetworkLicenseCertificate Certificate { get; private set; }

        /// <summary>
        /// Gets the time until which the current license is checked out from the NLM Service. If no license is checked out, this value is <see cref="DateTime.MinValue"/>.
        /// </summary>
        public DateTime CheckedOutUntil { get; private set; }

        /// <summary>
        /// Gets how long the client has to remain disconnected from the server to be considered a dead
        /// connection. Dead connections have their licenses freed up by the NLM Service so it may give them to other client applications.
        /// </summary>
        public TimeSpan DeadConnectionTimeout { get; private set; }

        /// <summary>
        /// Gets how much time the client has until a dead connectin is detected.
        /// </summary>
        public TimeSpan DeadConnectionTimeoutRemaining
        {
            get
            {
                TimeoutWrapper wrapper = this._deadConnectionTimeoutWrapper;
                return (wrapper == null) ? this.DeadConnectionTimeout : wrapper.RemainingTimeSpan;
            }
        }

        /// <summary>
        /// Gets or sets whether to disable reconnecting automatically when the connection to the NLM Server is lost.
        /// </summary>
        public Boolean DontAutoReconnect { get; set; }

        /// <summary>
        /// Gets whether this client is using up a grace license.
        /// </summary>
        public Boolean HasGraceLicense
        {
            get { return this._hasGraceLicense && this.HasLicense; }
        }

        /// <summary>
        /// Gets whether this client has requested and retained a license from NLM.
        /// </summary>
        public Boolean HasLicense { get; private set; }

        /// <summary>
        /// Gets the amount of time between heartbeats.
        /// </summary>
        public TimeSpan HeartbeatInterval { get; private set; }

        /// <summary>
        /// Gets whether this client is connected to an NLM Service.
        /// </summary>
        public Boolean IsConnected
        {
            get { return this.Monitor != null && this.Monitor.State == CommunicationState.Opened && this._connected; }
        }

        /// <summary>
        /// Gets an isolation key used to distinguish between two clients of the same application on the same computer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string IsolationKey { get; private set; }

        /// <summary>
        /// Gets whether this client is currently sending heartbeats.
        /// </summary>
        public Boolean IsRunning
        {
            get { return this._heartbeatStopped.WaitOne(0, false) == false; }
        }

        /// <summary>
        /// Gets the date and time when this client last sent a heartbeat.
        /// </summary>
        public DateTime LastHeartbeat { get; private set; }

        /// <summary>
        /// Gets the last message received from the NLM service.
        /// </summary>
        public NetworkLicenseMessage LastResponse { get; private set; }

        public ZaltaVex.Licensing.v5.Machine Machine { get; set; }

        /// <summary>
        /// Gets the maximum amount of time a license can be checked out.
        /// </summary>
        public TimeSpan MaximumCheckoutLength { get; private set; }

        public NetworkLicenseMonitorClient Monitor { get; private set; }

        /// <summary>
        /// Gets or sets the Process ID for this client. You generally should not modify this value.
        /// </summary>
        public Int32 ProcessId { get; set; }

        /// <summary>
        /// Gets the URI of the remote server to connect to.
        /// </summary>
        public Uri ServerAddress { get; private set; }

        /// <summary>
        /// Used for testing puposes.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public String TestCommand { get; set; }

        #endregion Properties

        /// <summary>
        /// Checks whether a message sent to the server is some kind of knockback. If so, it is handled as such.
        /// </summary>
        /// <param name="msg"></param>
        void HandleMessage(Object msg)
        {
            if ((msg is NetworkLicenseMessage) == false) { return; }

            Thread t = Thread.CurrentThread;
            if (t.GetApartmentState() != ApartmentState.STA)
            {
                t.TrySetApartmentState(ApartmentState.STA);
            }

            NetworkLicenseMessage m = (NetworkLicenseMessage)msg;

            switch (m.Command)
            {
                case NetworkLicenseCommand.Boot:
                    this.LoseLicense("W_ServiceBootedClient", m.Reason);
                    this.Close();
                    break;

                default:
                    throw new NotSupportedException("Unknown command: " + m.Command);
            }
        }

        /// <summary>
        /// Worker thread function for keeping up the heartbeat with the NLM Service.
        /// </summary>
        void Heartbeat()
        {
            this._heartbeatStopped.Reset();

            try
            {
                TimeoutWrapper delayWrapper = new TimeoutWrapper((int)this.HeartbeatInterval.TotalMilliseconds, false);
                this._deadConnectionTimeoutWrapper = new TimeoutWrapper((int)this.DeadConnectionTimeout.TotalMilliseconds, false);

                while (this._stopHeartbeat == false && this._closing.WaitOne(0, false) == false)
                {
                    // Check for license loss
                    try
                    {
                        this.LastHeartbeat = DateTime.Now;
                        NetworkLicenseMessage msg = this.Send(NetworkLicenseCommand.Heartbeat);

                        this._deadConnectionTimeoutWrapper.Reset();

                        if (msg.Command == NetworkLicenseCommand.Success)
                        {
                            this.HasLicense = true;
                            this._hasGraceLicense = msg.GetValue<bool>("OverUse", false);
                        }
                        else
                        {
                            this.LoseLicense("E_ServerRejectedLicense");
                        }
                    }

                    catch (NetworkLicenseServiceException) { }

                    catch (NetworkLicenseException ex)
                    {
                        if (ex.ErrorId != "E_CouldNotReconnect") { throw; }
                    }

                    if (this._stopHeartbeat || this._closing.WaitOne(0, false)) { return; }

                    if (this._deadConnectionTimeoutWrapper.Expired)
                    {
                        // Detected a dead connection to the NLM Server. If there's no license checkout pending let the app developer know
                        // they may want to take action to prevent the application from doing anything until the client is reconnects
                        // with the server.

                        this._heartbeatStopped.Set();
                        if (this.CheckedOutUntil <= DateTime.UtcNow) { this.LoseLicense("E_NotConnected"); }
                        this.OnDeadConnectionDetected(EventArgs.Empty);

                        return;
                    }

                    // Make the delay in pieces so  we can exit faster.

                    delayWrapper.Reset();
                    while (delayWrapper.Expired == false && this._deadConnectionTimeoutWrapper.Expired == false)
                    {
                        if (this._closing.WaitOne(100, false) || this._stopHeartbeat) { return; }
                    }
                }
            }

            finally
            {
                this._heartbeatThread = null;
                this._heartbeatStopped.Set();
            }
        }

        /// <summary>
        /// Closes the client. The Close method also releases any license the client has possession of.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (this._closing.WaitOne(0, false)) { this._closed.WaitOne(NetworkLicenseClient.ActionTimeout, false); }
                this._closing.Set();

                try
                {
                    // Stop the heartbeat
                    this.StopHeartbeat(NetworkLicenseClient.ActionTimeout);
                    this.StopCheckoutWatcher();

                    if (this.Monitor == null) { return; }

                    if (this.Monitor.State == CommunicationState.Opened)
                    {
                        try
                        {
                            if (this.HasLicense && this._sessionKey != null) { this.ReleaseUse(); }
                            if (this._sessionKey != null) { this.Send(NetworkLicenseCommand.Disconnect, true); }
                        }

                        catch (NetworkLicenseException) { }

                        catch (Exception ex)
                        {
                            if (Toolbox.IsCommunicationException(ex) == false) { throw; }
                        }

                        // Disconnect from the NLM host process
                        try
                        {
                            this.Monitor.Close();
                        }
                        catch (NetworkLicenseException) { }
                        catch (Exception ex)
                        {
                            if (Toolbox.IsCommunicationException(ex) == false) { throw; }
                        }
                    }
                }
                finally
                {
                    this._connected = false;
                    this.Monitor = null;
                    this._sessionKey = null;
                    this._closing.Reset();
                    this._closed.Set();
                }
            }

            this.OnLostConnection(EventArgs.Empty);
            this.LoseLicense("M_ClientClosedConnection");
        }

        /// <summary>
        /// Connects this client to an NLM Server.
        /// </summary>
        /// <param name="uri"></param>
        public void Connect(Uri uri)
        {
            this.Connect(uri, null);
        }

        public void Connect(Uri uri, String username)
        {
            if (this.IsConnected) { throw new NetworkLicenseException("E_AllreadyConnected"); }

            this.ServerAddress = uri;

            NetworkLicenseMonitorClient monitor = new NetworkLicenseMonitorClient(this, uri);
            NetworkLicenseMessage msg = new NetworkLicenseMessage(NetworkLicenseCommand.Connect);

            msg.IsolationKey = this.IsolationKey;
            msg.ProcessId = this.ProcessId;

            msg.Values["Username"] = NetworkLicenseClient.ResolveUsername(username);

            this.SetTestCommand(msg);
            if (this.Machine != null) { msg.Machine = this.Machine; }

            byte[] exchangeData = DiffieHellmanKeyExchange.GenerateExchangeData();
            DiffieHellmanKeyExchange key = new DiffieHellmanKeyExchange(exchangeData);
            try
            {
                byte[] publicKey = key.GetPublicKey();

                msg.Values["PublicKey"] = Convert.ToBase64String(publicKey);
                msg.Values["ExchangeData"] = Convert.ToBase64String(exchangeData);

                try
                {
                    msg = monitor.Connect(msg, NetworkLicenseClient.ProtocolVersion);
                }

                catch (FaultException<NetworkLicenseServiceExceptionDetails> ex)
                {
                    throw new NetworkLicenseServiceException(ex.Detail);
                }

                catch (Exception ex)
                {
                    if (Toolbox.IsCommunicationException(ex))
                    {
                        try { monitor.Close(); }
                        catch (Exception exc) { if (Toolbox.IsCommunicationException(exc) == false) { throw; } }

                        throw new NetworkLicenseServiceException(new NetworkLicenseServiceExceptionDetails("E_LostConnection"), ex);
                    }

                    else
                    {
                        throw;
                    }
                }

                this.Monitor = monitor;
                this.Certificate.Verify(msg);

                if (msg.Values.ContainsKey("PublicKey") == false ||
                    msg.Values.ContainsKey("HeartbeatInterval") == false ||
                    msg.Values.ContainsKey("DisconnectedTimeout") == false ||
                    msg.Values.ContainsKey("MaximumCheckoutLength") == false)
                {
                    this.WeakClose();
                    throw new NetworkLicenseException("E_CouldNotConnect");
                }

                publicKey = Convert.FromBase64String(msg.Values["PublicKey"]);
                this._sessionKey = key.DeriveSessionKey(publicKey);
                this.HeartbeatInterval = TimeSpan.Parse(msg.Values["HeartbeatInterval"]);
                this.DeadConnectionTimeout = TimeSpan.Parse(msg.Values["DisconnectedTimeout"]);
                this.MaximumCheckoutLength = TimeSpan.Parse(msg.Values["MaximumCheckoutLength"]);

                this._closed.Reset();
                this._connected = true;
                this.OnConnected(EventArgs.Empty);
            }

            finally
            {
                key.Dispose();
            }
        }

        public void Reconnect()
        {
            try
            {
                this.Connect(this.ServerAddress);
                this.RequestUse();
            }
            catch (Exception ex)
            {
                if (Toolbox.IsCommunicationException(ex)) { throw new NetworkLicenseException("E_CouldNotReconnect", ex); }
                else { throw; }
            }
        }

        /// <summary>
        /// Checks out a license from the NLM Service and extends the <see cref="CheckedOutUntil"/> property.
        /// </summary>
        /// <param name="checkOutUntil">The time to allocate a license from NLM Service until. This time must be in the future.</param>
        public DateTime Checkout(DateTime checkOutUntil, String reason)
        {
            this.AssertConnected();

            if (this.HasLicense == false)
            {
                try { this.RequestUse(); }
                catch (Exception ex) { throw new NetworkLicenseException("E_NoLicenseAuthorization", ex); }
            }

            checkOutUntil = checkOutUntil.ToUniversalTime();
            if (checkOutUntil < DateTime.UtcNow) { throw new NetworkLicenseException("E_CheckinMustBeFuture"); }

            NetworkLicenseMessage msg = new NetworkLicenseMessage(NetworkLicenseCommand.Checkout);
            msg.Values["CheckedOutUntil"] = checkOutUntil.ToString("o");
            msg.Values["Reason"] = reason;

            msg = this.Send(msg, false);
            if (msg == null || msg.Command == NetworkLicenseCommand.Failure)
            {
                throw new NetworkLicenseException("E_CouldNotCheckout");
            }

            checkOutUntil = msg.GetValue<DateTime>("CheckedOutUntil", DateTime.MinValue);
            this.UpdateCheckedOutUntil(checkOutUntil);
            this.StartCheckoutWatcher();

            return checkOutUntil;
        }

        public void Checkin()
        {
            this.AssertConnected();

            if (this.HasLicense == false)
            {
                try { this.ReleaseUse(); }
                catch (Exception ex) { throw new NetworkLicenseException("E_NoLicenseAuthorization", ex); }
            }

            if (this.CheckedOutUntil == DateTime.MinValue) { throw new NetworkLicenseException("E_NotCheckedOut"); }

            NetworkLicenseMessage msg = new NetworkLicenseMessage(NetworkLicenseCommand.Checkin);
            msg = this.Send(msg, false);
            if (msg == null || msg.Command == NetworkLicenseCommand.Failure)
            {
                throw new NetworkLicenseException("E_CouldNotCheckin");
            }

            this.UpdateCheckedOutUntil(DateTime.MinValue);
        }

        /// <summary>
        /// Releases control of the license from NLM Service and allows NLM Service to allocate the license to another client. This method
        /// does not keep up the heartbeat or disconnect the client from the NLM Service. To release a license and completely disconnect use the
        /// <see cref="Close"/> method.
        /// </summary>
        /// <returns></returns>
        public bool ReleaseUse()
        {
            this.AssertConnected();

            NetworkLicenseMessage msg = this.Send(NetworkLicenseCommand.ReleaseUse);

            if (msg == null) { return false; }
            if (msg.Command != NetworkLicenseCommand.ReleaseConfirm)
            {
                this.HandleMessage(msg);
                return false;
            }

            // Release confirmed, now send the confirmation
            this.Send(msg, false);
            this.StopHeartbeat(NetworkLicenseClient.ActionTimeout);
            this.LoseLicense("M_ClientReleasedLicense");
            return true;
        }

        /// <summary>
        /// Requests a license from the NLM Service. Once the license is granted the client will try to maintain their hold
        /// on this license until <see cref="ReleaseUse"/> is called or the client disconnects from NLM Service. If an exception
        /// is thrown that means the license could not be allocated.
        /// </summary>
        public void RequestUse()
        {
            this.AssertConnected();

            NetworkLicenseMessage msg = new NetworkLicenseMessage(NetworkLicenseCommand.RequestUse);
            NetworkLicenseMessage response = this.Send(msg, false);

            if (response == null) { throw new NetworkLicenseException("E_CommunicationError"); }
            else if (response.Command != NetworkLicenseCommand.Success)
            {
                throw new NetworkLicenseException(response.Reason ?? "E_NlmLimitReached");
            }

            this.HasLicense = true;
            this.UpdateCheckedOutUntil(response.GetValue<DateTime>("CheckedOutUntil", DateTime.MinValue));
            this._hasGraceLicense = response.GetValue<bool>("OverUse", false);

            this.StartHeartbeat();
        }

        /// <summary>
        /// Converts a null username to the current identity name or principal name.
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        static String ResolveUsername(String username)
        {
            if (username == null)
            {
                try
                {
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    username = (identity == null) ? Thread.CurrentPrincipal.Identity.Name : identity.Name;
                }
                catch
                {
                }
            }

            return username;
        }

        /// <summary>
        /// Asserts that the client is connected to the NLM Monitor. If not, attempts to reconnect. Otherwise an exception is thrown.
        /// </summary>
        void AssertConnected()
        {
            if (this.IsConnected == false) { this.Reconnect(); }
            if (this.IsConnected == false) { throw new NetworkLicenseException("E_NotConnected"); }
        }

        void LoseLicense(string errorId)
        {
            this.LoseLicense(errorId, null);
        }

        void LoseLicense(string errorId, string reason)
        {
            bool hadLicense = this.HasLicense;
            this.HasLicense = false;

            if (hadLicense)
            {
                this.OnLostLicense(new NetworkLicenseClientEventArgs(errorId, reason));
            }
        }

        /// <summary>
        /// Sends a message to the NLM Service.
        /// </summary>
        /// <param name="message">Message to send.</param>
        /// <param name="noReconnect">Indicates whether to disable auto-reconnect.</param>
        /// <exception cref="NetworkLicenseException">An error ocurred while communicating with the NLM Service.</exception>
        NetworkLicenseMessage Send(NetworkLicenseMessage message, bool noReconnect)
        {
            if (message == null) { throw new ArgumentNullException("message"); }
            if (this.Monitor == null) { throw new NetworkLicenseException("E_NotConnected"); }

            lock (this)
            {
                try
                {
                    this.SetTestCommand(message);

                    if (this.Monitor.State != CommunicationState.Opened || this._sessionKey == null)
                    {
                        if (noReconnect)
                        {
                            return null;
                        }
                        else if (this.DontAutoReconnect == false)
                        {
                            this.Reconnect();
                        }
                        else
                        {
                            throw new NetworkLicenseException("E_CouldNotReconnect");
                        }
                    }

                    message.ProcessId = this.ProcessId;
                    if (this.Machine != null) { message.Machine = this.Machine; }

                    Byte[] data = this.Monitor.HandleMessage(message.ToEncryptedArray(this._sessionKey));

                    if (data != null)
                    {
                        NetworkLicenseMessage response = new NetworkLicenseMessage(data, this._sessionKey);
                        if (response.RequestId != message.RequestId) { throw new NetworkLicenseException("E_CannotVerifyMessage"); }
                        this.LastResponse = response;
                        return response;
                    }
                }
                catch (NetworkLicenseServiceException ex)
                {
                    // Throw the exception, but if communication was lost, raise that event as well
                    if (ex.ServiceErrorId == "E_LostConnection")
                    {
                        this.OnLostConnection(EventArgs.Empty);
                    }

                    throw;
                }

                catch (NetworkLicenseException)
                {
                    // Throw the exception but don't raise the LostConnection event
                    throw;
                }

                catch (FaultException<NetworkLicenseServiceExceptionDetails> ex)
                {
                    throw new NetworkLicenseServiceException(ex.Detail);
                }

                catch (Exception ex)
                {
                    if (Toolbox.IsCommunicationException(ex))
                    {
                        // NLM Service shutdown!
                        this.OnLostConnection(EventArgs.Empty);
                        throw new NetworkLicenseServiceException(new NetworkLicenseServiceExceptionDetails("E_LostConnection"), ex);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return null;
        }
        NetworkLicenseMessage Send(NetworkLicenseCommand command)
        {
            return this.Send(command, false);
        }
        NetworkLicenseMessage Send(NetworkLicenseCommand command, bool noReconnect)
        {
            return this.Send(new NetworkLicenseMessage(command), noReconnect);
        }

        void SetTestCommand(NetworkLicenseMessage message)
        {
            if (this.TestCommand == null) { return; }
            message.Values["TestCommand"] = this.TestCommand;
            this.TestCommand = null;
        }

        void TestCheckoutExpired()
        {
            if (this.CheckedOutUntil > DateTime.UtcNow)
            {
                this._checkoutTimer.Start();
            }
            else
            {
                if (this.IsConnected) { this.UpdateCheckedOutUntil(DateTime.MinValue); }
                else { this.LoseLicense("E_CheckoutExpired"); }
            }
        }

        void StartCheckoutWatcher()
        {
            DateTime now = DateTime.UtcNow;

            // Double-check
            if (now > this.CheckedOutUntil)
            {
                this.TestCheckoutExpired();
                return;
            }

            // Watch for the checkout time running out
            if (this._checkoutTimer != null) { this._checkoutTimer.Dispose(); }
            this._checkoutTimer = new Timer(Math.Min((this.CheckedOutUntil - now).TotalMilliseconds, 86400.0));
            this._checkoutTimer.AutoReset = false;
            this._checkoutTimer.Elapsed += (object sender, ElapsedEventArgs e) => this.TestCheckoutExpired();
            this._checkoutTimer.Start();
        }

        /// <summary>
        /// Starts the heartbeat to the NLM Service. If a heartbeat is running already this method does nothing.
        /// </summary>
        void StartHeartbeat()
        {
            if (this._heartbeatStopped.WaitOne(0, false) == false) { return; }

            this._stopHeartbeat = false;
            Thread thread = new Thread(this.Heartbeat);
            thread.Priority = ThreadPriority.BelowNormal;
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            this._heartbeatThread = thread;
            thread.Start();
        }

        void StopCheckoutWatcher()
        {
            Timer t = this._checkoutTimer;
            if (t == null || t.Enabled == false) { return; }

            t.Stop();
            t.Dispose();
            this._checkoutTimer = null;
        }

        /// <summary>
        /// Stops the heartbeat to the NLM Service. If no heartbeat is running this method does nothing.
        /// </summary>
        /// <param name="timeout">The amount of time to wait for the heartbeat thread to finish before aborting it.</param>
        void StopHeartbeat(int timeout)
        {
            if (this._heartbeatStopped.WaitOne(0, false)) { return; }

            this._stopHeartbeat = true;
            if (this._heartbeatStopped.WaitOne(timeout, false) == false)
            {
                Thread t = this._heartbeatThread;
                if (t != null) { t.Abort(); }
            }

            this._heartbeatThread = null;
        }

        void UpdateCheckedOutUntil(DateTime checkedOutUntil)
        {
            this.CheckedOutUntil = checkedOutUntil;

            if (this.CheckedOutUntil != DateTime.MinValue)
            {
                this.StartCheckoutWatcher();
            }
            else
            {
                this.StopCheckoutWatcher();
            }
        }

        /// <summary>
        /// Attempts to close the NLM connectiong. If no connection is established does nothing. If communication errors occur 
        /// they are swallowed up.
        /// </summary>
        void WeakClose()
        {
            try
            {
                this.Close();
            }

            catch (Exception ex)
            {
                if (Toolbox.IsCommunicationException(ex) == false) { throw; }
            }
        }
    }

    public class NetworkLicenseClientEventArgs : EventArgs
    {
        public NetworkLicenseClientEventArgs(string errorId, string reason)
            : base()
        {
            if (errorId == null) { throw new ArgumentNullException("errorId"); }
            this.ErrorId = errorId;
            this.Reason = reason ?? SR.GetString(errorId);
        }

        public String ErrorId { get; private set; }
        public Boolean Handled { get; set; }
        public String Reason { get; private set; }
    }
}
