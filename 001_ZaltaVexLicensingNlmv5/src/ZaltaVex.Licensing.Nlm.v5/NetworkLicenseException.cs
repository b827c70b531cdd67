using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ZaltaVex.Licensing.Nlm.v5 {
	[Serializable]
	public class NetworkLicenseException : ZaltaVex.Licensing.v5.SecureLicenseException {
		public NetworkLicenseException() {
		}

		public NetworkLicenseException(string errorId, Exception innerException, ZaltaVex.Licensing.v5.ErrorSeverity severity, params object[] args)
			: base(errorId, innerException, severity, args) {
		}

		public NetworkLicenseException(string errorId, Exception innerException, params object[] args)
			: this(errorId, innerException, ZaltaVex.Licensing.v5.ErrorSeverity.Error, args) {
		}

		public NetworkLicenseException(string errorId, Exception innerException)
			: this(errorId, innerException, ZaltaVex.Licensing.v5.ErrorSeverity.Error, new object[] { }) {
		}

		public NetworkLicenseException(string errorId, params object[] args)
			: this(errorId, null, ZaltaVex.Licensing.v5.ErrorSeverity.Error, args) {
		}

		public NetworkLicenseException(string errorId)
			: this(errorId, null, ZaltaVex.Licensing.v5.ErrorSeverity.Error, new object[] { }) {
		}

		protected NetworkLicenseException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		/// <summary>
		/// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
		/// <exception cref="T:System.Security.SecurityException">
		///   <paramref name="info"/> is null.
		///   </exception>
		/// <exception cref="T:System.Security.SecurityException">
		/// The caller does not have the required permission.
		/// </exception>
		[System.Security.SecurityCritical]
		[SecurityPermission(global::System.Security.Permissions.SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}
	}

	[Serializable]
	public class NetworkLicenseServiceException : NetworkLicenseException {
		public NetworkLicenseServiceException()
			: this(null) {
		}

		public NetworkLicenseServiceException(NetworkLicenseServiceExceptionDetails details, Exception innerException)
			: base("E_ServiceException", innerException, ZaltaVex.Licensing.v5.ErrorSeverity.Fatal) {
			if (details == null) {
				return;
			}

			this.Details = details;
			this.DetailedMessage = details.Message;
			this.ServiceErrorId = details.ErrorId;
		}

		public NetworkLicenseServiceException(NetworkLicenseServiceExceptionDetails details)
			: this(details, null) {
		}

		protected NetworkLicenseServiceException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			this.ServiceErrorId = info.GetString("ServiceErrorId");
			this.Details = info.GetValue("Details", typeof(NetworkLicenseServiceExceptionDetails)) as NetworkLicenseServiceExceptionDetails;
		}

		public NetworkLicenseServiceExceptionDetails Details { get; private set; }

		public string ServiceErrorId { get; private set; }

		/// <summary>
		/// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
		/// <exception cref="T:System.Security.SecurityException">
		///   <paramref name="info"/> is null.
		///   </exception>
		/// <exception cref="T:System.Security.SecurityException">
		/// The caller does not have the required permission.
		/// </exception>
		[System.Security.SecurityCritical]
		[SecurityPermission(global::System.Security.Permissions.SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);

			info.AddValue("ServiceErrorId", this.ServiceErrorId);
			info.AddValue("Details", this.Details);
		}
	}
}
