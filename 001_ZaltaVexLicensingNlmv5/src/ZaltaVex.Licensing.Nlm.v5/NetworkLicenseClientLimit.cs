using System;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// What a network licence limit tells its client: the pool, the host's certificate and the port.
	/// </summary>
	public interface INetworkLimit {
		string LicensePoolId { get; }

		NetworkLicenseCertificate Certificate { get; }

		int DefaultPort { get; }
	}

	/// <summary>
	/// How an NLM host counts the clients of a pool.
	/// </summary>
	public enum NetworkLicenseTrackingMethod {
		Default = 0
	}

	/// <summary>
	/// The running side of a network licence limit: validation asks an NLM host for a licence through this limit's monitor,
	/// and the limit gives the pages of the NLM forms.
	/// </summary>
	[Serializable]
	public sealed class NetworkLicenseClientLimit : SuperFormLimit, INetworkLimit {
		[NonSerialized]
		private NetworkLicenseClientMonitor _monitor;

		public NetworkLicenseClientLimit(INetworkLimit limit) {
			if (limit == null) {
				throw new ArgumentNullException("limit");
			}

			this.LicensePoolId = limit.LicensePoolId;
			this.Certificate = limit.Certificate;
			this.DefaultPort = limit.DefaultPort;
			this.AutoDiscover = true;
			this.CheckedOutUntil = DateTime.MinValue;
		}

		public string LicensePoolId { get; private set; }

		public NetworkLicenseCertificate Certificate { get; private set; }

		public int DefaultPort { get; private set; }

		public int ResolvedPort {
			get { return this.DefaultPort > 0 ? this.DefaultPort : NetworkLicenseClient.DefaultPort; }
		}

		/// <summary>
		/// Gets or sets whether validation searches the network for NLM hosts when the known addresses fail.
		/// </summary>
		public bool AutoDiscover { get; set; }

		/// <summary>
		/// Gets or sets until when (UTC) the licence is checked out; <see cref="DateTime.MinValue"/> if it is not.
		/// </summary>
		public DateTime CheckedOutUntil { get; set; }

		public Uri LastSuccessfulAddress { get; set; }

		/// <summary>
		/// Gets the monitor of this limit, made on first use.
		/// </summary>
		public NetworkLicenseClientMonitor GetMonitor(SecureLicenseContext context) {
			lock (this) {
				if (this._monitor == null) {
					this._monitor = new NetworkLicenseClientMonitor(this);
				}

				return this._monitor;
			}
		}

		public override ValidationResult Validate(SecureLicenseContext context) {
			return this.GetMonitor(context).Connect(context);
		}

		public override SplitPanel CreatePanel(string pageId) {
			switch (pageId) {
				case "CONNECT":
					return new ConnectPanel(this);
				case "CHECKOUT":
					return new CheckoutPanel(this);
				case "CHECKIN":
					return new CheckinPanel(this);
				case "CONNECTIONLOST":
					return new ConnectionLostPanel(this);
				case "BOOTED":
					return new BootedPanel(this);
				default:
					return null;
			}
		}
	}
}
