// Stand-in for the licensing vendor's core (ZaltaVex.Licensing.v5): validation, its records and context. It holds no licence, key or trial, so every licence validation refuses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;
using System.Threading;
using ZaltaVex.Licensing.v5.Controller;

namespace ZaltaVex.Licensing.v5 {
	public enum ValidationResult {
		Success,
		Grace,
		Invalid,
		Canceled
	}

	public enum FormResult {
		OK,
		Cancel,
		Failure,
		Retry,
		BootMe,
		GracePeriod
	}

	/// <summary>
	/// One error of a validation, with the errors beneath it.
	/// </summary>
	public class ValidationRecord {
		public ValidationRecord(string errorId, object source)
			: this(errorId, source, null, ErrorSeverity.Error) {
		}

		public ValidationRecord(string errorId, object source, Exception exception, ErrorSeverity severity, params object[] args) {
			this.ErrorId = errorId;
			this.Source = source;
			this.Exception = exception;
			this.Severity = severity;
			this.Args = args ?? new object[0];
			this.SubRecords = new ValidationRecordCollection();
		}

		public string ErrorId { get; private set; }

		public object Source { get; private set; }

		public Exception Exception { get; private set; }

		public ErrorSeverity Severity { get; private set; }

		public object[] Args { get; private set; }

		public ValidationRecordCollection SubRecords { get; private set; }

		public string Message {
			get { return CoreText.Format(this.Source != null ? this.Source.GetType().Assembly : null, this.ErrorId, this.Args); }
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			this.Append(sb, 0);
			return sb.ToString();
		}

		private void Append(StringBuilder sb, int depth) {
			sb.Append(' ', depth * 2).Append(this.Message);
			if (this.Exception != null) {
				sb.Append(" (").Append(this.Exception.Message).Append(')');
			}
			sb.AppendLine();
			foreach (ValidationRecord sub in this.SubRecords) {
				sub.Append(sb, depth + 1);
			}
		}
	}

	public class ValidationRecordCollection : Collection<ValidationRecord> {
		public ValidationRecord Add(string message) {
			return this.Add(message, null, null, ErrorSeverity.Error);
		}

		public ValidationRecord Add(string errorId, object source, Exception exception, ErrorSeverity severity, params object[] args) {
			ValidationRecord record = new ValidationRecord(errorId, source, exception, severity, args);
			this.Add(record);
			return record;
		}
	}

	/// <summary>
	/// The options of one validation request.
	/// </summary>
	public class LicenseValidationRequestInfo {
		public bool DeveloperMode { get; set; }

		public string[] SerialNumbers { get; set; }

		public bool SaveExternalSerials { get; set; }

		public bool DisableTrials { get; set; }

		public bool ShouldGetNewSerialNumber { get; set; }
	}

	public class SupportInfo {
		internal SupportInfo(Type licensedType) {
			if (licensedType != null) {
				AssemblyProductAttribute product = Attribute.GetCustomAttribute(licensedType.Assembly, typeof(AssemblyProductAttribute)) as AssemblyProductAttribute;
				this.Product = (product != null && product.Product.Length > 0) ? product.Product : licensedType.Name;
			}
		}

		public string Product { get; private set; }
	}

	/// <summary>
	/// The state of one validation: the type it is for, its options, its error records and the items limits hand each other.
	/// </summary>
	public class SecureLicenseContext : IDisposable {
		private readonly List<ValidationRecord> _records = new List<ValidationRecord>();

		public SecureLicenseContext(Type licensedType, LicenseValidationRequestInfo requestInfo) {
			this.LicensedType = licensedType;
			this.RequestInfo = requestInfo ?? new LicenseValidationRequestInfo();
			this.Items = new Hashtable();
			this.SupportInfo = new SupportInfo(licensedType);
		}

		/// <summary>
		/// Creates a context for checking the signatures of a limit outside a licence.
		/// </summary>
		public static SecureLicenseContext CreateSurrogate(Limit limit, string password) {
			if (limit == null) {
				throw new ArgumentNullException("limit");
			}
			return new SecureLicenseContext(limit.GetType(), null);
		}

		public Type LicensedType { get; private set; }

		public LicenseValidationRequestInfo RequestInfo { get; private set; }

		public Hashtable Items { get; private set; }

		public SupportInfo SupportInfo { get; private set; }

		/// <summary>
		/// Gets the latest error record, or a new one for the licensed type if there is none.
		/// </summary>
		public ValidationRecord LatestValidationRecord {
			get {
				if (this._records.Count == 0) {
					this._records.Add(new ValidationRecord("E_NoLicense", this, null, ErrorSeverity.Fatal, this.SupportInfo.Product));
				}
				return this._records[this._records.Count - 1];
			}
		}

		public ValidationResult ReportError(ValidationRecord record) {
			if (record == null) {
				throw new ArgumentNullException("record");
			}
			this._records.Add(record);
			return ValidationResult.Invalid;
		}

		public ValidationResult ReportError(string errorId, object source) {
			return this.ReportError(new ValidationRecord(errorId, source));
		}

		public ValidationResult ReportError(string errorId, object source, Exception exception, ErrorSeverity severity) {
			return this.ReportError(new ValidationRecord(errorId, source, exception, severity));
		}

		/// <summary>
		/// Verifies a signature made with the vendor's private key over the given data. This stand-in holds none of the vendor's public keys, so no signature verifies.
		/// </summary>
		public void VerifySalt(string data, byte[] signature) {
			throw new SecureLicenseException("E_InvalidSignature", null, ErrorSeverity.Fatal);
		}

		/// <summary>
		/// Shows a page of a limit in a form and waits for its result.
		/// </summary>
		public FormResult ShowForm(ISuperFormLimit limit, string pageId) {
			return SuperForm.ShowPageDialog(limit, pageId, this);
		}

		public void Dispose() {
			this.Items.Clear();
		}
	}

	/// <summary>
	/// The handler an <see cref="AsyncValidationRequest"/> runs.
	/// </summary>
	public delegate ValidationResult AsyncValidationHandler(SecureLicenseContext context, bool reportError, object[] args);

	/// <summary>
	/// Runs a validation handler in the background, then calls the completed handler with itself as sender.
	/// </summary>
	public class AsyncValidationRequest {
		private readonly ManualResetEvent _done = new ManualResetEvent(false);
		private ValidationResult _result = ValidationResult.Invalid;

		public AsyncValidationRequest(AsyncValidationHandler handler, SecureLicenseContext context, bool reportError, object[] args, EventHandler completedHandler) {
			if (handler == null) {
				throw new ArgumentNullException("handler");
			}
			ThreadPool.QueueUserWorkItem(delegate {
				try {
					this._result = handler(context, reportError, args);
				}
				catch (Exception e) {
					if (reportError && context != null) {
						context.ReportError("E_ValidationFailed", this, e, ErrorSeverity.Error);
					}
				}
				this._done.Set();
				if (completedHandler != null) {
					completedHandler(this, EventArgs.Empty);
				}
			});
		}

		/// <summary>
		/// Waits for the handler and gives its result (Invalid if it threw).
		/// </summary>
		public ValidationResult GetResult() {
			this._done.WaitOne();
			return this._result;
		}
	}

	/// <summary>
	/// A licence: its limit tree and what a validation found.
	/// </summary>
	public class SecureLicense : IDisposable {
		private LimitCollection _limits;

		public SecureLicense() {
		}

		public LimitCollection Limits {
			get {
				if (this._limits == null) {
					this._limits = new LimitCollection(null, this);
				}
				return this._limits;
			}
		}

		public string Type { get; set; }

		public string SerialNumber { get; internal set; }

		public string Username { get; set; }

		public string Organization { get; set; }

		public bool IsTrial { get; internal set; }

		public bool IsUnlocked { get; internal set; }

		public bool IsActivation { get; internal set; }

		public bool IsActivated { get; internal set; }

		public bool IsReadOnly { get; internal set; }

		public bool IsDisposed { get; private set; }

		public TimeMonitorLimit GetTimeMonitor() {
			return this.Limits.FindLimitByType(typeof(TimeMonitorLimit), true) as TimeMonitorLimit;
		}

		public void Dispose() {
			this.IsDisposed = true;
		}
	}

	/// <summary>
	/// The entry point of licence validation. This stand-in has no licence, key, trial or activation service: Validate always throws NoLicenseException.
	/// </summary>
	public static class SecureLicenseManager {
		private static readonly object _syncRoot = new object();
		private static readonly Dictionary<Type, ValidationRecord> _refusals = new Dictionary<Type, ValidationRecord>();

		public static object SyncRoot {
			get { return _syncRoot; }
		}

		/// <summary>
		/// Validates the licence of the instance's type (or the given type). Throws NoLicenseException when there is no valid licence, which is always.
		/// </summary>
		public static SecureLicense Validate(object instance, Type type = null, LicenseValidationRequestInfo requestInfo = null) {
			if (instance == null && type == null) {
				throw new ArgumentNullException("instance");
			}
			type = type ?? instance.GetType();
			requestInfo = requestInfo ?? new LicenseValidationRequestInfo();
			bool hasSerials = requestInfo.SerialNumbers != null && requestInfo.SerialNumbers.Length > 0;
			ValidationRecord record;
			lock (_syncRoot) {
				if (hasSerials || !_refusals.TryGetValue(type, out record)) {
					using (SecureLicenseContext context = new SecureLicenseContext(type, requestInfo)) {
						record = context.LatestValidationRecord;
						if (hasSerials) {
							// A serial number unlocks a licence it belongs to; there is none here.
							foreach (string serial in requestInfo.SerialNumbers) {
								record.SubRecords.Add("E_InvalidSerialNumber", null, null, ErrorSeverity.Error, serial);
							}
						}
						else {
							_refusals[type] = record;
						}
					}
				}
			}
			throw new NoLicenseException(record);
		}

		/// <summary>
		/// Gives an activated licence back to the activation service; false when it was not activated. Nothing is ever activated here.
		/// </summary>
		public static bool Deactivate(SecureLicense license, object instance, LicenseValidationRequestInfo requestInfo = null) {
			if (license == null) {
				throw new ArgumentNullException("license");
			}
			return false;
		}

		/// <summary>
		/// Forgets the cached validation results, so the next validation searches again.
		/// </summary>
		public static void ResetCache() {
			lock (_syncRoot) {
				_refusals.Clear();
			}
		}

		/// <summary>
		/// Shows a page of a limit in a form for the licensed type, and waits for its result.
		/// </summary>
		public static FormResult ShowForm(ISuperFormLimit limit, string pageId, SecureLicense license, Type licensedType, LicenseValidationRequestInfo requestInfo) {
			using (SecureLicenseContext context = new SecureLicenseContext(licensedType, requestInfo)) {
				return context.ShowForm(limit, pageId);
			}
		}
	}
}
