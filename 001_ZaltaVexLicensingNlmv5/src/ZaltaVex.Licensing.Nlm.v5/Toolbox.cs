using System;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// Endpoint addresses and bindings of NLM hosts. An NLM host serves its Monitor and Discovery endpoints over net.tcp on one port.
	/// </summary>
	public static class Toolbox {
		public const string Namespace = "urn:zaltavex:licensing:nlm:v5";

		/// <summary>
		/// Gets the address of an endpoint of the NLM host at host:port, e.g. net.tcp://host:port/NLM/v5/Monitor.
		/// </summary>
		public static Uri MakeEndpointUri(string host, int port, NlmEndpointType endpointType) {
			return new UriBuilder(Uri.UriSchemeNetTcp, host, port, "NLM/v5/" + endpointType).Uri;
		}

		/// <summary>
		/// Gets the binding for an endpoint address: net.tcp without transport security (messages are encrypted with the session key).
		/// </summary>
		public static Binding ResolveBinding(Uri address) {
			if (address == null) {
				throw new ArgumentNullException("address");
			}

			if (address.Scheme != Uri.UriSchemeNetTcp) {
				throw new NotSupportedException(address.Scheme);
			}

			// Mono's duplex client does not notice a host that went away, so a call waits out its send timeout: kept short, as a host answers at once.
			return new NetTcpBinding(SecurityMode.None) { CloseTimeout = TimeSpan.FromSeconds(1), SendTimeout = TimeSpan.FromSeconds(10) };
		}

		/// <summary>
		/// Gets whether the exception says that the NLM host could not be reached or the connection failed, rather than that the host refused.
		/// </summary>
		public static bool IsCommunicationException(Exception ex) {
			return (ex is CommunicationException && !(ex is FaultException)) || ex is TimeoutException || ex is SocketException;
		}
	}
}
