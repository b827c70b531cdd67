/*
 * Holds the network license registration settings, a default port and an auto-register flag,
 * stored as XML attributes. Setters check the read-only state and raise change notifications only
 * when the value actually differs. Validate reports E_RegistrationNotSupported, and both Register
 * methods throw NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Xml;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5 {
	[Serializable, Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class NetworkLicenseRegistrationLimit : SuperFormLimit {
		int _defaultPort = NetworkLicenseClient.DefaultPort;
		bool _shouldAutoRegister = true;

		public int DefaultPort {
			get { return this._defaultPort; }
			set {
				this.AssertNotReadOnly();
				if (this._defaultPort == value) { return; }

				// The port must be 1–65535, so 0 or 70000 throws E_InvalidPort. The equality check
				// above runs first, so assigning the current value never throws.
				if (value < 1 || value > 65535) { throw new NetworkLicenseException("E_InvalidPort"); }

				this._defaultPort = value;
				this.OnChanged("DefaultPort");
			}
		}
		public override string Description { get { return SR.GetString("M_NlmRegistrationLimitDescription"); } }
		public override string QualifiedTypeName { get { return "ZaltaVex.Licensing.Nlm.v4.NetworkLicenseRegistrationLimit, ZaltaVex.Licensing.Nlm.v4, Version=4.1.3500.0, Culture=neutral, PublicKeyToken=798276055709c98a"; } }
		public override string Name { get { return "Network License Registration"; } }

		[Browsable(false)]
		public int ResolvedPort {
			get {
				int port = this.DefaultPort;
				// The setter rejects values below 1, but ReadFromXml stores parsed text without
				// that check. A stored 0 or negative value therefore falls back to the client
				// default.
				if (port <= 0) { port = NetworkLicenseClient.DefaultPort; }
				return port;
			}
		}

		public bool ShouldAutoRegister {
			get { return this._shouldAutoRegister; }
			set {
				this.AssertNotReadOnly();
				if (this._shouldAutoRegister == value) { return; }

				this._shouldAutoRegister = value;
				this.OnChanged("ShouldAutoRegister");
			}
		}

		public override ValidationResult Validate(SecureLicenseContext context) {
			// Validation always fails through the context's error report rather than by throwing.
			return context.ReportError("E_RegistrationNotSupported", this);
		}

		public ValidationResult Register(SecureLicenseContext context, Boolean reportError, Uri serviceAddress) {
			throw new NotSupportedException(SR.GetString("E_RegistrationNotSupported"));
		}
		public AsyncValidationRequest RegisterAsync(SecureLicenseContext context, Boolean reportError, Uri serviceAddress, EventHandler completeHandler) {
			throw new NotSupportedException(SR.GetString("E_RegistrationNotSupported"));
		}

		protected override Boolean WriteToXml(XmlWriter writer, LicenseSaveType signing) {
			if (writer == null) { throw new ArgumentNullException("writer"); }

			// Default values are omitted: the port is written only when it is nonzero and not the
			// client default, and autoRegister only when it is false. ReadFromXml restores missing
			// attributes to those defaults.
			if (this._defaultPort != 0 && this._defaultPort != NetworkLicenseClient.DefaultPort) { writer.WriteAttributeString("defaultPort", this._defaultPort.ToString()); }
			if (!this._shouldAutoRegister) { writer.WriteAttributeString("autoRegister", "false"); }

			return true;
		}

		protected override Boolean ReadFromXml(XmlReader reader) {
			if (reader == null) { throw new ArgumentNullException("reader"); }

			// Any value other than exactly "false", including a missing attribute, turns
			// auto-register on.
			this._shouldAutoRegister = reader.GetAttribute("autoRegister") != "false";
			String port = reader.GetAttribute("defaultPort");
			if (port == null) {
				this._defaultPort = NetworkLicenseClient.DefaultPort;
			} else {
				// Int32.Parse throws on non-numeric text, and no port range check is applied here.
				this._defaultPort = Int32.Parse(port);
			}

			// The fields above are assigned directly, so the read-only check and change
			// notifications are skipped.
			return base.ReadChildLimits(reader);
		}

		public class PageIds { public const String Default = "DEFAULT"; }
	}
}
