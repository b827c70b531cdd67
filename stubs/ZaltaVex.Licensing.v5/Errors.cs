// Stand-in for the licensing vendor's core (ZaltaVex.Licensing.v5): the error types and the texts of its own error ids.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ZaltaVex.Licensing.v5 {
	public enum ErrorSeverity {
		Debug,
		Error,
		Fatal
	}

	/// <summary>
	/// Base of the licence errors: the message is the text of the error id, formatted with its arguments.
	/// </summary>
	[Serializable]
	public class SecureLicenseException : Exception {
		[NonSerialized]
		private readonly object[] _args;

		public SecureLicenseException() {
		}

		public SecureLicenseException(string errorId, Exception innerException, ErrorSeverity severity, params object[] args)
			: base(errorId, innerException) {
			this.ErrorId = errorId;
			this.Severity = severity;
			this._args = args;
		}

		protected SecureLicenseException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			this.ErrorId = info.GetString("ErrorId");
			this.DetailedMessage = info.GetString("DetailedMessage");
			this.Severity = (ErrorSeverity)info.GetInt32("Severity");
		}

		public string ErrorId { get; private set; }

		public ErrorSeverity Severity { get; private set; }

		public string DetailedMessage { get; protected set; }

		/// <summary>
		/// Gets the text of the error id, from the texts of the assembly that defines the exception's type, else the core's.
		/// </summary>
		public override string Message {
			get { return this.ErrorId == null ? base.Message : CoreText.Format(this.GetType().Assembly, this.ErrorId, this._args); }
		}

		[System.Security.SecurityCritical]
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("ErrorId", this.ErrorId);
			info.AddValue("DetailedMessage", this.DetailedMessage);
			info.AddValue("Severity", (int)this.Severity);
		}
	}

	/// <summary>
	/// Thrown when a validation finds no valid licence.
	/// </summary>
	[Serializable]
	public class NoLicenseException : SecureLicenseException {
		public NoLicenseException() {
		}

		public NoLicenseException(string errorId)
			: base(errorId, null, ErrorSeverity.Fatal) {
		}

		public NoLicenseException(ValidationRecord record)
			: base(record.ErrorId, record.Exception, record.Severity, record.Args) {
			this.DetailedMessage = record.ToString();
		}

		protected NoLicenseException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
	}

	/// <summary>
	/// Texts of ids: from the "Strings" resources of a given assembly, else the core's own texts; an unknown id is its own text.
	/// </summary>
	static class CoreText {
		static readonly Dictionary<Assembly, ResourceManager> Resources = new Dictionary<Assembly, ResourceManager>();

		public static string Format(Assembly assembly, string id, params object[] args) {
			string text = null;
			if (assembly != null && id != null) {
				ResourceManager resources;
				lock (Resources) {
					if (!Resources.TryGetValue(assembly, out resources)) {
						string name = assembly.GetName().Name + ".Strings";
						resources = Array.IndexOf(assembly.GetManifestResourceNames(), name + ".resources") >= 0 ? new ResourceManager(name, assembly) : null;
						Resources[assembly] = resources;
					}
				}
				text = resources != null ? resources.GetString(id) : null;
			}
			if (text == null) {
				return Format(id, args);
			}
			return (args == null || args.Length == 0) ? text : string.Format(CultureInfo.CurrentCulture, text, args);
		}

		static readonly Dictionary<string, string> Texts = new Dictionary<string, string> {
			{ "E_NoLicense", "No valid license was found for {0}." },
			{ "E_InvalidSerialNumber", "The serial number '{0}' is not valid." },
			{ "E_TrialsDisabled", "Trial licenses are not allowed for this request." },
			{ "E_NotLicensed", "The limit '{0}' is not licensed." },
			{ "E_InvalidSignature", "The signature does not match the signed data." },
			{ "E_ReadOnlyLimit", "The limit is read-only." },
			{ "E_UnknownPage", "The limit has no such page." },
			{ "E_ValidationFailed", "The validation failed." },
			{ "M_ErrorSummary", "The operation could not be completed." }
		};

		public static string Format(string id, params object[] args) {
			if (id == null) {
				return null;
			}
			string text;
			if (!Texts.TryGetValue(id, out text)) {
				return id;
			}
			return (args == null || args.Length == 0) ? text : string.Format(CultureInfo.CurrentCulture, text, args);
		}
	}
}
