using System;

namespace ZaltaVex.Licensing.Nlm.v5 {
	[global::System.Serializable()]
	[ZaltaVex.Licensing.v5.LimitEditorAttribute("ZaltaVex.Licensing.Nlm.GarrovelAddIn.v5.NetworkLicenseLimitEditor,ZaltaVex.Licensing.Nlm.GarrovelAddIn.v5", Category="Network License Limits", IconResource="asmres://ZaltaVex.Licensing.Nlm.GarrovelAddIn.v5/ZaltaVex.Licensing.Nlm.GarrovelAddIn.v5.Resources.Limits.Network.png")]
	public sealed class NetworkLicenseLimit : ZaltaVex.Licensing.v5.Limit, INetworkLimit {
		private NetworkLicenseCertificate _certificate;
		private bool _allowForcedCheckins;
		private string _licensePoolId;
		private int _graceMachines;
		private ZaltaVex.Licensing.v5.UseLimit _licensedMachines;
		private TimeSpan _maximumCheckoutLength;
		private NetworkLicenseTrackingMethod _trackingMethod;
		private TimeSpan _disconnectedTimeout = NetworkLicenseClient.DefaultDeadConnection;
		private int _defaultPort = NetworkLicenseClient.DefaultPort;

		/// <summary>
		/// Gets or sets whether forced checkins are allowed.
		/// </summary>
		public bool AllowForcedCheckins {
			get { return this._allowForcedCheckins; }
			set {
				// The read-only check comes before the equality test, so even a no-op assignment
				// on a read-only limit throws.
				this.AssertNotReadOnly();

				if (this._allowForcedCheckins == value) {
					return;
				}

				this._allowForcedCheckins = value;
				this.OnChanged("AllowForcedCheckins");
			}
		}

		/// <summary>
		/// Gets or sets the network certificate.
		/// </summary>
		public NetworkLicenseCertificate Certificate {
			get { return this._certificate; }
			set {
				this.AssertNotReadOnly();

				if (this._certificate == value) {
					return;
				}

				this._certificate = value;
				this.OnChanged("Certificate");
			}
		}

		/// <summary>
		/// Gets or sets the default port that will be assigned to new endpoints.
		/// </summary>
		public int DefaultPort {
			get { return this._defaultPort; }
			set {
				this.AssertNotReadOnly();

				if (this._defaultPort == value) {
					return;
				}

				// Ports outside 1–65535 are rejected; setting the current value again returns
				// before this check.
				if (value < 1 || value > 65535) {
					throw new NetworkLicenseException("E_InvalidPort");
				}

				this._defaultPort = value;
				this.OnChanged("DefaultPort");
			}
		}

		/// <summary>
		/// Gets the description of this limit.
		/// </summary>
		public override string Description {
			get { return SR.GetString("M_NlmLimitDescription"); }
		}

		/// <summary>
		/// Gets the qualified type name of the class.
		/// </summary>
		public override string QualifiedTypeName {
			get { return "ZaltaVex.Licensing.Nlm.v4.NetworkLicenseLimit, ZaltaVex.Licensing.Nlm.v4, Version=4.1.3500.0, Culture=neutral, PublicKeyToken=798276055709c98a"; }
		}

		/// <summary>
		/// Gets or sets the timeout after which an order disconnects after losing the NLM.
		/// </summary>
		public TimeSpan DisconnectedTimeout {
			get { return this._disconnectedTimeout; }
			set {
				this.AssertNotReadOnly();

				if (this._disconnectedTimeout == value) {
					return;
				}

				this._disconnectedTimeout = value;
				this.OnChanged("DisconnectedTimeout");
			}
		}

		/// <summary>
		/// Gets or sets the number of grace machines allowed.
		/// </summary>
		public int GraceMachines {
			get { return this._graceMachines; }
			set {
				this.AssertNotReadOnly();

				if (this._graceMachines == value) {
					return;
				}

				this._graceMachines = value;
				this.OnChanged("GraceMachines");
			}
		}

		/// <summary>
		/// Gets the limit object that controls the number of allowed machines.
		/// </summary>
		public ZaltaVex.Licensing.v5.UseLimit LicensedMachines {
			get {
				if (this._licensedMachines == null) {
					// Reuses an existing UseLimit among the child limits, or else adds a new one
					// allowing 1 machine. Reading this property can therefore change Limits,
					// including during a signed save.
					this._licensedMachines = this.Limits.FindLimitByType(typeof(ZaltaVex.Licensing.v5.UseLimit), false) as ZaltaVex.Licensing.v5.UseLimit;

					if (this._licensedMachines == null) {
						this._licensedMachines = new ZaltaVex.Licensing.v5.UseLimit() {
							Nickname = "Allowed Machines",
							Uses = 1,
							UseLimitType = ZaltaVex.Licensing.v5.UseLimitType.Independent,
							AutoUseOnValidate = false,
							CanExtend = true,
							CanExtendByCode = true
						};

						this.Limits.Add(this._licensedMachines);
					}
				}

				return this._licensedMachines;
			}
		}

		/// <summary>
		/// Gets or sets the license pool ID.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public string LicensePoolId {
			get { return this._licensePoolId; }
			set {
				this.AssertNotReadOnly();

				if (this._licensePoolId == value) {
					return;
				}

				this._licensePoolId = value;
				this.OnChanged("LicensePoolId");
			}
		}

		/// <summary>
		/// Gets or sets the maximum checkout length.
		/// </summary>
		public TimeSpan MaximumCheckoutLength {
			get { return this._maximumCheckoutLength; }
			set {
				this.AssertNotReadOnly();

				if (this._maximumCheckoutLength == value) {
					return;
				}

				this._maximumCheckoutLength = value;
				this.OnChanged("MaximumCheckoutLength");
			}
		}

		/// <summary>
		/// Gets the unique name of this limit.
		/// </summary>
		public override string Name {
			get { return "Network License"; }
		}

		/// <summary>
		/// Gets or sets the tracking method.
		/// </summary>
		/// <value>The tracking method.</value>
		public NetworkLicenseTrackingMethod TrackingMethod {
			get { return this._trackingMethod; }
			set {
				this.AssertNotReadOnly();

				if (this._trackingMethod == value) {
					return;
				}

				this._trackingMethod = value;
				this.OnChanged("TrackingMethod");
			}
		}

		/// <summary>
		/// Validates this limit against the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>
		/// A value indicating whether the license is valid.
		/// </returns>
		public override ZaltaVex.Licensing.v5.ValidationResult Validate(ZaltaVex.Licensing.v5.SecureLicenseContext context) {
			if (this._certificate == null) {
				// A missing certificate is fatal before any base validation runs.
				return context.ReportError("E_MissingCertificate", this, null, ZaltaVex.Licensing.v5.ErrorSeverity.Fatal);
			}

			return base.Validate(context);
		}

		/// <summary>
		/// Writes optional limit properties and store to XML.
		/// </summary>
		/// <param name="writer">The writer that the data should be written to.</param>
		/// <param name="signing">A value indicating whether the license is being saved in a signed envelope.</param>
		protected override bool WriteToXml(System.Xml.XmlWriter writer, ZaltaVex.Licensing.v5.LicenseSaveType signing) {
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			if (signing == ZaltaVex.Licensing.v5.LicenseSaveType.Signed) {
				try {
					if (!this.VerifyCertificate()) {
						throw new NetworkLicenseException("E_CorruptNetworkCertificate");
					}
				}
				catch (Exception e) {
					// Every failure here, including the false result turned into an exception
					// above, reaches the caller as E_CorruptNetworkCertificate with the cause as
					// inner exception.
					throw new NetworkLicenseException("E_CorruptNetworkCertificate", e);
				}

				if (this._certificate != null) {
					// Licensed uses plus grace machines may not exceed the certificate's
					// MaxMachines. For example, 10 uses plus 2 grace against MaxMachines 11
					// throws.
					if (this.LicensedMachines.Uses + this.GraceMachines > this._certificate.MaxMachines) {
						throw new NetworkLicenseException("E_CertificateMaxMachines", this._certificate.MaxMachines, this.LicensedMachines.Uses + this.GraceMachines);
					}

					// DateTime.MinValue means the certificate never expires; otherwise expiry is
					// compared with UTC now.
					if (this._certificate.Expires != DateTime.MinValue && this._certificate.Expires < DateTime.UtcNow) {
						throw new NetworkLicenseException("E_CertificateExpired", this._certificate.IssuedTo);
					}
				}
			}

			if (this._licensePoolId != null) {
				writer.WriteAttributeString("licensePoolId", this._licensePoolId);
			}

			if (this._graceMachines != 0) {
				writer.WriteAttributeString("graceMachines", this._graceMachines.ToString());
			}

			if (this._disconnectedTimeout != TimeSpan.Zero) {
				writer.WriteAttributeString("disconnectedTimeout", this._disconnectedTimeout.ToString());
			}

			if (this._allowForcedCheckins) {
				writer.WriteAttributeString("allowForcedCheckins", "true");
			}

			if (this._maximumCheckoutLength != TimeSpan.Zero) {
				writer.WriteAttributeString("maximumCheckoutLength", this._maximumCheckoutLength.ToString());
			}

			if (this._defaultPort != 0 && this._defaultPort != NetworkLicenseClient.DefaultPort) {
				writer.WriteAttributeString("defaultPort", this._defaultPort.ToString());
			}
			
			if (this._trackingMethod != NetworkLicenseTrackingMethod.Default) {
				// The tracking method is stored as its integer value and cast back from
				// Int32.Parse on read.
				writer.WriteAttributeString("trackingMethod", ((int)this._trackingMethod).ToString());
			}

			if (this._certificate != null) {
				this._certificate.WriteToXml(writer, true);
			}

			return true;	// Return false to indicate we did not successfully write limit contents
		}

		/// <summary>
		/// Reads optional limit properties and store from XML.
		/// </summary>
		/// <param name="reader">The reader containing the license.</param>
		/// <returns>
		/// A value indicating whether reading was successful.
		/// </returns>
		protected override bool ReadFromXml(System.Xml.XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}

			this._allowForcedCheckins = (reader.GetAttribute("allowForcedCheckins") == "true");

			this._licensePoolId = reader.GetAttribute("licensePoolId");

			string att = reader.GetAttribute("graceMachines");
			// Int32.Parse and TimeSpan.Parse throw on malformed attribute text; absent attributes
			// fall back to defaults.
			this._graceMachines = (att != null) ? Int32.Parse(att) : 0;

			att = reader.GetAttribute("disconnectedTimeout");
			this._disconnectedTimeout = (att != null) ? TimeSpan.Parse(att) : NetworkLicenseClient.DefaultDeadConnection;

			att = reader.GetAttribute("maximumCheckoutLength");
			this._maximumCheckoutLength = (att != null) ? TimeSpan.Parse(att) : TimeSpan.Zero;

			att = reader.GetAttribute("defaultPort");
			this._defaultPort = (att != null) ? Int32.Parse(att) : NetworkLicenseClient.DefaultPort;
			
			att = reader.GetAttribute("trackingMethod");
			this._trackingMethod = (NetworkLicenseTrackingMethod)((att != null) ? Int32.Parse(att) : 0);

			// A self-closing element has no certificate or child limits, and reports false.
			if (reader.IsEmptyElement) {
				return false;
			}

			reader.Read();

			while (!reader.EOF) {
				// A node that is not a start element is the closing tag. It is consumed and ends
				// the loop.
				if (!reader.IsStartElement()) {
					reader.Read();
					break;
				}

				switch (reader.Name) {
					case "NetworkLicenseCertificate":
						this._certificate = new NetworkLicenseCertificate(reader);
						break;

					case "Limit":
						// One unreadable child limit makes the whole read report false.
						if (!this.ReadChildLimit(reader)) {
							return false;
						}
						break;

					default:
						// Unknown elements are skipped whole, including their children.
						reader.Skip();
						break;
				}
			}

			return true; // Return false to indicate we did not successfully read limit contents
		}

		private bool VerifyCertificate() {
			// With no certificate or an empty signature there is nothing to verify. The signed
			// save then fails as corrupt.
			if (this._certificate == null || this._certificate.Signature == null || this._certificate.Signature.Length == 0) {
				return false;
			}

			// Invalid base64 throws FormatException, which the signed save path wraps.
			byte[] sig = Convert.FromBase64String(this._certificate.Signature);

			string xml;

			using (System.IO.StringWriter sw = new System.IO.StringWriter()) {
				using (System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(sw)) {
					// The text checked against sig is the certificate's own XML form, so any
					// change to its WriteToXml output changes what is verified.
					this._certificate.WriteToXml(xw, true, true);
					xw.Flush();

					xml = sw.ToString();
				}
			}

			using (ZaltaVex.Licensing.v5.SecureLicenseContext ctx = this.CreateSurrogate()) {
				// Reaching this return means VerifySalt did not throw.
				ctx.VerifySalt(xml, sig);
				return true;
			}
		}

		private ZaltaVex.Licensing.v5.SecureLicenseContext CreateSurrogate() {
			// This function protects the password to the private key used to sign network certificates.

			return ZaltaVex.Licensing.v5.SecureLicenseContext.CreateSurrogate(this,
				"SURROGATE_PASSWORD_PLACEHOLDER");
		}
	}
}
