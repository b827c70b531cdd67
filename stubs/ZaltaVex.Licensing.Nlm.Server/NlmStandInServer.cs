// Stand-in for the network licence server (NLM host), which cannot be had: it serves the Monitor and Discovery endpoints
// on 127.0.0.1, accepts connections (key exchange, signed reply) and always refuses a licence, checkout and check-in.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.ServiceModel;
using ZaltaVex.Licensing.Nlm.v5;

namespace ZaltaVex.Licensing.Nlm.Server {
	public sealed class NlmStandInServer : IDisposable {
		private readonly StandInHost _host;
		private readonly Dictionary<string, byte[]> _sessionKeys = new Dictionary<string, byte[]>();
		private readonly RSACryptoServiceProvider _key = new RSACryptoServiceProvider(2048);

		/// <summary>
		/// Opens the endpoints on 127.0.0.1:port, with a new key and a certificate of its own (no vendor signature).
		/// </summary>
		public NlmStandInServer(int port) {
			this.Port = port;
			this.Certificate = new NetworkLicenseCertificate("NLM stand-in on 127.0.0.1", 0, DateTime.MinValue, this._key.ExportParameters(false));
			this.HeartbeatInterval = TimeSpan.FromSeconds(5);
			this.DisconnectedTimeout = TimeSpan.FromMinutes(1);
			this.MaximumCheckoutLength = TimeSpan.FromDays(1);
			this._host = new StandInHost(this);
			var binding = Toolbox.ResolveBinding(Toolbox.MakeEndpointUri("127.0.0.1", port, NlmEndpointType.Monitor));
			this._host.AddServiceEndpoint(typeof(INetworkLicenseMonitor), binding, Toolbox.MakeEndpointUri("127.0.0.1", port, NlmEndpointType.Monitor));
			this._host.AddServiceEndpoint(typeof(INetworkLicenseDiscovery), binding, Toolbox.MakeEndpointUri("127.0.0.1", port, NlmEndpointType.Discovery));
			this._host.Open();
		}

		public int Port { get; private set; }

		public NetworkLicenseCertificate Certificate { get; private set; }

		public TimeSpan HeartbeatInterval { get; private set; }

		public TimeSpan DisconnectedTimeout { get; private set; }

		public TimeSpan MaximumCheckoutLength { get; private set; }

		public void Dispose() {
			try {
				this._host.Close(TimeSpan.FromSeconds(5));
			}
			catch (Exception) {
				this._host.Abort();
			}
			this._key.Dispose();
		}

		private sealed class StandInHost : ServiceHost {
			public StandInHost(NlmStandInServer server)
				: base(typeof(MonitorService)) {
				this.Server = server;
			}

			public NlmStandInServer Server { get; private set; }
		}

		/// <summary>
		/// Serves both endpoints, one object a call; each connected client's session key is kept by the server, by session id.
		/// </summary>
		[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
		private sealed class MonitorService : INetworkLicenseMonitor, INetworkLicenseDiscovery {
			private readonly NlmStandInServer _server = ((StandInHost)OperationContext.Current.Host).Server;

			public Uri[] GetEndpointAddresses(NlmEndpointType endpointType) {
				string host = OperationContext.Current.IncomingMessageHeaders.To.Host;
				return new[] { Toolbox.MakeEndpointUri(host, this._server.Port, endpointType) };
			}

			public NetworkLicenseMessage Connect(NetworkLicenseMessage message, int protocolVersion) {
				NetworkLicenseMessage reply = new NetworkLicenseMessage(NetworkLicenseCommand.Success) { RequestId = message.RequestId };
				using (DiffieHellmanKeyExchange dh = new DiffieHellmanKeyExchange(Convert.FromBase64String(message.Values["ExchangeData"]))) {
					byte[] sessionKey = dh.DeriveSessionKey(Convert.FromBase64String(message.Values["PublicKey"]));
					lock (this._server._sessionKeys) {
						this._server._sessionKeys[OperationContext.Current.SessionId] = sessionKey;
					}
					reply.Values["PublicKey"] = Convert.ToBase64String(dh.GetPublicKey());
				}
				reply.Values["HeartbeatInterval"] = this._server.HeartbeatInterval.ToString();
				reply.Values["DisconnectedTimeout"] = this._server.DisconnectedTimeout.ToString();
				reply.Values["MaximumCheckoutLength"] = this._server.MaximumCheckoutLength.ToString();
				reply.Values["Signature"] = Convert.ToBase64String(this._server._key.SignData(reply.GetSignatureData(), "SHA256"));
				Console.WriteLine("NLM stand-in: {0} connected ({1}, process {2})", message.Values["Username"], message.IsolationKey, message.ProcessId);
				return reply;
			}

			/// <summary>
			/// Answers an encrypted message: Disconnect ends the session; everything else is refused, because this host has no licences to give.
			/// </summary>
			public byte[] HandleMessage(byte[] encryptedMessage) {
				string session = OperationContext.Current.SessionId;
				byte[] sessionKey;
				lock (this._server._sessionKeys) {
					if (!this._server._sessionKeys.TryGetValue(session, out sessionKey)) {
						return null;
					}
				}
				NetworkLicenseMessage message = new NetworkLicenseMessage(encryptedMessage, sessionKey);
				NetworkLicenseMessage reply = new NetworkLicenseMessage(NetworkLicenseCommand.Failure) { RequestId = message.RequestId };
				if (message.Command == NetworkLicenseCommand.Disconnect) {
					reply.Command = NetworkLicenseCommand.Success;
					lock (this._server._sessionKeys) {
						this._server._sessionKeys.Remove(session);
					}
				}
				else {
					reply.Reason = "E_NlmLimitReached";
				}
				Console.WriteLine("NLM stand-in: {0} -> {1} {2}", message.Command, reply.Command, reply.Reason);
				return reply.ToEncryptedArray(sessionKey);
			}
		}
	}
}
