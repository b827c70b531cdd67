/*
 * Lets the user pick a network license server and connects to it asynchronously. The server comes
 * either from a list that the monitor's discoverer fills or from a typed host and port. LoadPanel
 * and InitializePanel both start discovery and prefill the address from the limit's last
 * successful address. BindServers rebuilds the list as servers are found, moving onto the UI
 * thread first. A Search click restarts discovery and ticks a progress bar once per second with a
 * timer kept in the bar's Tag; Cancel, Dispose, discovery finishing and a successful connect each
 * stop that timer. The connect result either closes the panel with OK or shows an error and
 * re-enables Connect.
 */
using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5
{
	public partial class ConnectPanel : SplitPanel
	{
		
        public ConnectPanel(NetworkLicenseClientLimit limit) : base(limit) 
        {
            InitializeComponent();
        }



        protected override void LoadPanel(SecureLicenseContext context)
        {
            base.LoadPanel(context);

            NetworkLicenseClientLimit limit = Limit as NetworkLicenseClientLimit;
            NetworkLicenseClientMonitor monitor = limit.GetMonitor(null);

            // A null monitor leaves the panel without discovery handlers and with an empty list.
            if (monitor == null) return;

            monitor.Discoverer.FoundServer += (sender, e) => BindServers();
            monitor.Discoverer.Finished += new EventHandler(Discoverer_Finished);

            monitor.Discoverer.Discover();

            _note.Text = SR.GetString("UI_NlmConnectNote", context.SupportInfo.Product);

            
            // The saved address is copied only into an empty box, so an address already there is
            // kept.
            if (limit.LastSuccessfulAddress != null && _serverAddress.Text.Length == 0)
            {
                _serverAddress.Text = limit.LastSuccessfulAddress.Host;
                _portText.Text = limit.LastSuccessfulAddress.Port.ToString();
            }

            this.BindServers();
        }

        protected override void InitializePanel()
        {
            var cancel = this.AddBottomButton("#UI_Cancel", 30);
            this.SuperForm.CancelButton = cancel;
            cancel.Click += (sender, e) =>
            {
                // Tag holds a timer only after HandleSearch has started one; stopping it keeps
                // ticks from invoking on a panel that is returning.
                if (_searchingProgress.Tag is System.Windows.Forms.Timer)
                {
                    ((System.Windows.Forms.Timer)_searchingProgress.Tag).Stop();
                    _searchingProgress.Tag = null;
                }
                this.Return(FormResult.Cancel);
            };

            // Kept in a field so that HandleConnect can disable it and HandleConnectResult can
            // enable it again.
            _connect = this.AddBottomButton("UI_Connect");
            this.SuperForm.AcceptButton = _connect;
            _connect.Click += (sender, e) => this.HandleConnect();

            NetworkLicenseClientLimit limit = Limit as NetworkLicenseClientLimit;
            var lastSuccessfulAddress = limit.LastSuccessfulAddress;

            if (lastSuccessfulAddress != null)
            {
                _serverAddress.Text = lastSuccessfulAddress.Host;
                _portText.Text = lastSuccessfulAddress.Port.ToString();
            }
            else
            {
                // With no earlier connection, only the port is prefilled, from the limit's
                // resolved port, and the host stays empty.
                _portText.Text = limit.ResolvedPort.ToString();
            }

            NetworkLicenseClientMonitor monitor = limit.GetMonitor(null);
            if (monitor == null) return;

            monitor.Discoverer.Discover();

            this.BindServers();
        }

        protected override void UpdateFromTheme()
        {
            base.UpdateFromTheme();

            _title.Font = this.SuperForm.TitleFont;
            _note.Font = this.SuperForm.MediumFont;
        }

        protected override void Dispose(bool disposing)
        {
            // Stops the search timer before disposal so its Tick no longer invokes PerformStep on
            // this panel.
            if (_searchingProgress.Tag is System.Windows.Forms.Timer)
            {
                ((System.Windows.Forms.Timer)_searchingProgress.Tag).Stop();
                _searchingProgress.Tag = null;
            }
            base.Dispose(disposing);
        }

        protected virtual void HandleConnect()
        {
            NetworkLicenseClientLimit limit = Limit as NetworkLicenseClientLimit;
            NetworkLicenseClientMonitor monitor = limit.GetMonitor(this.SuperForm.Context);

            string server = _serverAddress.Text.Trim();
            string port = _portText.Text.Trim();

            int portNumber = 0;

            // Typed values are checked only when no list row is selected, because a selected row
            // already carries its endpoint. For example, an empty address with no selection shows
            // M_SelectServerOrAddress and stops.
            if (_serverList.SelectedIndices.Count == 0)
            {
                if (server.Length == 0)
                {
                    this.ShowMessageBox(SR.GetString("M_SelectServerOrAddress"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (port.Length == 0)
                {
                    this.ShowMessageBox(SR.GetString("UI_FieldRequiredNotice", SR.GetString("UI_Port")), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (!Int32.TryParse(port, out portNumber))
                {
                    this.ShowMessageBox(SR.GetString("UI_FieldRequiredNotice", SR.GetString("UI_Port")), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Stays disabled until HandleConnectResult runs, so a second click cannot start
            // another connection.
            _connect.Enabled = false;
            Uri uri;

            if (_serverList.SelectedIndices.Count > 0)
            {
                // Reads back the object that BindServers stored in the row's Tag.
                uri = _serverList.SelectedItems[0].Tag as Uri;
            }
            else
            {
                uri = Toolbox.MakeEndpointUri(server, portNumber, NlmEndpointType.Monitor);
            }

            // HandleConnectResult receives the validation request as its sender and decides the
            // outcome.
            monitor.ConnectAsync(uri, this.SuperForm.Context, this.HandleConnectResult);
        }

        protected virtual void HandleSearch()
        {
            _search.Enabled = false;
            NetworkLicenseClientLimit limit = Limit as NetworkLicenseClientLimit;
            NetworkLicenseClientMonitor monitor = limit.GetMonitor(this.SuperForm.Context);

            monitor.Discoverer.Discover();

            // With Maximum 60, Step 1 and a 1000 ms interval, the bar fills after about 60 ticks,
            // roughly one minute.
            _searchingProgress.Value = 0;

            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            // Storing the timer in Tag lets Cancel, Dispose, Discoverer_Finished and
            // HandleConnectResult find and stop it.
            _searchingProgress.Tag = timer;

            timer.Interval = 1000;
            timer.Tick += delegate(object sender, EventArgs e)
            {
                this.Invoke(new MethodInvoker(_searchingProgress.PerformStep));
                
            };

            timer.Start();
        }

        private void _search_Click(object sender, EventArgs e)
        {
            this.HandleSearch();
        }

        private void _serverAddress_Enter(object sender, EventArgs e)
        {
            // Focusing the address or port box clears the list selection, so HandleConnect uses
            // the typed host and port.
            _serverList.SelectedIndices.Clear();
        }

        private void BindServers()
        {
            // Discoverer events can arrive off the UI thread, so the method re-enters itself on it
            // before touching the list.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.BindServers));
                return;
            }

            NetworkLicenseClientLimit limit = Limit as NetworkLicenseClientLimit;
            NetworkLicenseClientMonitor monitor = limit.GetMonitor(null);
            if (monitor == null) return;

            lock (this)
            {
                // The selected index is remembered and restored after the rebuild while it is
                // still in range; otherwise the first row is chosen. For example, index 2 with
                // only two servers left selects row 0.
                int selectedIndex = -1;

                if (_serverList.SelectedIndices.Count > 0)
                    selectedIndex = _serverList.SelectedIndices[0];

                _serverList.Items.Clear();
                foreach (var server in monitor.Discoverer.Servers)
                {
                    var item = new ListViewItem(server.Host);
                    item.SubItems.Add(server.Port.ToString());
                    item.Tag = server;
                    _serverList.Items.Add(item);
                }

                if (selectedIndex != -1 && _serverList.Items.Count > selectedIndex)
                {
                    _serverList.Items[selectedIndex].Selected = true;
                }
                else if (_serverList.Items.Count > 0)
                {
                    _serverList.Items[0].Selected = true;
                }
            }


        }

        private void Discoverer_Finished(object sender, EventArgs e)
        {
            // Off the UI thread the handler re-runs itself through Invoke; an
            // ObjectDisposedException from a panel disposed in between is ignored.
            if (this.InvokeRequired && !this.IsDisposed)
            {
                try
                {
                    this.Invoke(new EventHandler(this.Discoverer_Finished), sender, e);
                }
                catch (ObjectDisposedException)
                {
                }
                return;
            }

            _search.Enabled = true;
            _searchingProgress.Value = 0;

            System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)_searchingProgress.Tag;
            // A null Tag means no user search is running, so discovery started on load never shows
            // the empty-list warning.
            if (timer == null) return;

            timer.Stop();

            if (_serverList.Items.Count == 0)
            {
                this.ShowMessageBox("M_NoLicenseServices", "M_NoLicenseServicesTitle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void HandleConnectResult(object sender, EventArgs e)
        {
            AsyncValidationRequest request = sender as AsyncValidationRequest;
            // Only a Success result stops the timer and returns OK; any other result, or a sender
            // that is not a request, shows M_CannotConnect.
            if (request != null && request.GetResult() == ValidationResult.Success)
            {
                System.Windows.Forms.Timer timer = _searchingProgress.Tag as System.Windows.Forms.Timer;

                if (timer != null)
                {
                    timer.Stop();
                }
                this.Return(FormResult.OK);
            }
            else
            {
                this.ShowMessageBox("M_CannotConnect", null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Once the handle exists, Connect is re-enabled through Invoke so the change
                // happens on the UI thread.
                if (this.IsHandleCreated)
                    this.Invoke(new MethodInvoker(delegate { _connect.Enabled = true; }));
                else
                    _connect.Enabled = true;
            }
            
        }

    }
}
