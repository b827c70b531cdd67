using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// The kinds of endpoint an NLM host offers on its port.
	/// </summary>
	[DataContract(Namespace = Toolbox.Namespace)]
	public enum NlmEndpointType {
		[EnumMember]
		Monitor,
		[EnumMember]
		Discovery
	}

	/// <summary>
	/// The Discovery endpoint: tells which endpoint addresses the NLM host offers.
	/// </summary>
	[ServiceContract(Namespace = Toolbox.Namespace)]
	public interface INetworkLicenseDiscovery {
		[OperationContract]
		Uri[] GetEndpointAddresses(NlmEndpointType endpointType);
	}

	/// <summary>
	/// The Monitor endpoint: a client connects in the clear (key exchange), then sends encrypted messages.
	/// </summary>
	[ServiceContract(Namespace = Toolbox.Namespace, CallbackContract = typeof(INetworkLicenseClientCallback), SessionMode = SessionMode.Required)]
	public interface INetworkLicenseMonitor {
		[OperationContract]
		[FaultContract(typeof(NetworkLicenseServiceExceptionDetails))]
		NetworkLicenseMessage Connect(NetworkLicenseMessage message, int protocolVersion);

		[OperationContract]
		[FaultContract(typeof(NetworkLicenseServiceExceptionDetails))]
		byte[] HandleMessage(byte[] encryptedMessage);
	}

	/// <summary>
	/// What the NLM host pushes to a connected client (an encrypted message, such as Boot).
	/// </summary>
	public interface INetworkLicenseClientCallback {
		[OperationContract(IsOneWay = true)]
		void OnMessage(byte[] encryptedMessage);
	}

	/// <summary>
	/// The detail of a fault the NLM host reports.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = Toolbox.Namespace)]
	public class NetworkLicenseServiceExceptionDetails {
		public NetworkLicenseServiceExceptionDetails(string errorId) {
			this.ErrorId = errorId;
			this.Message = SR.GetString(errorId);
		}

		[DataMember]
		public string ErrorId { get; set; }

		[DataMember]
		public string Message { get; set; }
	}

	/// <summary>
	/// The duplex proxy of an NLM host's Monitor endpoint.
	/// </summary>
	public class NetworkLicenseMonitorClient : DuplexClientBase<INetworkLicenseMonitor>, INetworkLicenseMonitor {
		public NetworkLicenseMonitorClient(INetworkLicenseClientCallback callback, Uri address)
			: base(new InstanceContext(callback), Toolbox.ResolveBinding(address), new EndpointAddress(address)) {
		}

		/// <summary>
		/// Closes within the binding's close timeout (Mono's duplex channel waits out the whole timeout, and a plain Close gives it a minute).
		/// </summary>
		public new void Close() {
			((ICommunicationObject)this).Close(this.Endpoint.Binding.CloseTimeout);
		}

		public NetworkLicenseMessage Connect(NetworkLicenseMessage message, int protocolVersion) {
			return this.Channel.Connect(message, protocolVersion);
		}

		public byte[] HandleMessage(byte[] encryptedMessage) {
			return this.Channel.HandleMessage(encryptedMessage);
		}
	}
}
