using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// Searches for network services on the local network and returns their network endpoint addresses.
	/// </summary>
	[global::System.Security.SecuritySafeCritical]
	public sealed class NetworkLicenseDiscoverer : IDisposable {
		private const int MIN_THREADPOOL_THREADS = 25;

		// Used to track background discovery jobs
		private Thread _responseMonitorThread;
		private int _pendingDiscoveries;
		private readonly ManualResetEvent _stop = new ManualResetEvent(false);
		private readonly ManualResetEvent _stopped = new ManualResetEvent(true);

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkLicenseDiscoverer"/> class to search for network license endpoints.
		/// </summary>
		/// <param name="port">The TCP port to search on. Must match the TCP port of the NLM host.</param>
		public NetworkLicenseDiscoverer(int port)
			: this(port, NlmEndpointType.Monitor) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkLicenseDiscoverer"/> class to search for network endpoints of the specified type.
		/// </summary>
		/// <param name="port">The TCP port to search on. Must match the TCP port of the NLM host.</param>
		/// <param name="endpointType">Type of the endpoint.</param>
		public NetworkLicenseDiscoverer(int port, NlmEndpointType endpointType) {
			this.Servers = new List<Uri>();

			this.Port = port;
			this.EndpointType = endpointType;
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the <see cref="NetworkLicenseDiscoverer"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose() {
			this.Stop();
		}

		/// <summary>
		/// Gets or sets the type of the endpoint to be discovered.
		/// </summary>
		/// <value>The type of the endpoint.</value>
		public NlmEndpointType EndpointType { get; set; }

		/// <summary>
		/// Gets a value indicating whether the discovery process is running.
		/// </summary>
		public bool IsDiscovering {
			// _stopped starts signalled, so a new instance reports false until Discover resets it.
			get { return !this._stopped.WaitOne(0, false); }
		}

		/// <summary>
		/// Gets the port to be used to search for network endpoints.
		/// </summary>
		public int Port { get; private set; }

		/// <summary>
		/// Gets the network service endpoint addresses that were discovered.
		/// </summary>
		public IList<Uri> Servers { get; private set; }

		/// <summary>
		/// Occurs when the server search is completed.
		/// </summary>
		public event EventHandler Finished;

		/// <summary>
		/// Occurs when a server is found.
		/// </summary>
		public event EventHandler<FoundServerEventArgs> FoundServer;

		private void OnFinished(EventArgs e) {
			if (this.Finished != null) {
				this.Finished(this, e);
			}
		}

		private void OnFoundServer(FoundServerEventArgs e) {
			if (this.FoundServer != null) {
				this.FoundServer(this, e);
			}
		}

		/// <summary>
		/// Starts the server discovery process. Results are published through events.
		/// </summary>
		public void Discover() {
			this.Discover(60000);
		}

		/// <summary>
		/// Starts the server discovery process. Results are published through events.
		/// </summary>
		/// <param name="timeout">The timeout, in milliseconds.</param>
		public void Discover(int timeout) {
			// Don't allow more than one discovery thread per object instance.
			if (this._responseMonitorThread != null) {
				// A call made while a run is active does nothing. The field is cleared only when
				// DiscoverThread ends or Stop aborts it.
				return;
			}

			this._stop.Reset();
			this._stopped.Reset();

			this._responseMonitorThread = new Thread(this.DiscoverThread);
			this._responseMonitorThread.Name = "NLM Service Discovery Thread";
			this._responseMonitorThread.IsBackground = true;
			this._responseMonitorThread.Start(timeout);
		}

		/// <summary>
		/// Stops the discovery process.
		/// </summary>
		/// <param name="timeout">The amount of time (in milliseconds) to wait for the discovery process to stop.</param>
		public void Stop(int timeout) {
			this._stop.Set();

			// The thread is aborted only if it has not signalled _stopped within the timeout.
			if (this._responseMonitorThread != null && !this._stopped.WaitOne(timeout, false)) {
				this._responseMonitorThread.Abort();
				this._responseMonitorThread = null;
			}
		}

		/// <summary>
		/// Stops the discovery process.
		/// </summary>
		public void Stop() {
			this.Stop(60000);
		}

		/// <summary>
		/// Returns a <see cref="T:System.Threading.WaitHandle"/> that can be used by another class to determine when discovery has finished.
		/// </summary>
		/// <returns>A wait handle that can be used to stop or be stopped by.</returns>
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public WaitHandle GetWaitHandle() {
			return this._stopped;
		}

		private void DiscoverServer(object serverName) {
			try {
				Uri endpoint = Toolbox.MakeEndpointUri(serverName as string, this.Port, NlmEndpointType.Discovery);

				// Skips hosts whose discovery URI is already among the results, and does no
				// network call once Stop was requested.
				if (this.Servers.Contains(endpoint) || this._stop.WaitOne(0, false)) {
					return;
				}

				try {
					using (DiscoveryClient client = new DiscoveryClient(endpoint)) {
						var addresses = client.GetEndpointAddresses(this.EndpointType);

						if (addresses == null || addresses.Length == 0) {
							return;
						}

						// It's possible that the server threw an exception indicating it's not an NLM server.
						// If this happens, the exception will be caught by the catch below.

						foreach (var address in addresses) {
							// Several pool threads add to Servers at once. The lock keeps Contains
							// and Add together, and FoundServer handlers run one at a time.
							lock (this) {
								if (!this.Servers.Contains(address)) {
									this.Servers.Add(address);

									this.OnFoundServer(new FoundServerEventArgs(address));
								}
							}
						}
					}
				}
				catch (Exception ex) {
					// If it's really a communication exception, who cares.
					if (Toolbox.IsCommunicationException(ex)) {
						return;
					}

					throw;
				}
			}
			finally {
				// Decrementing in finally balances every increment, including early returns and
				// rethrown exceptions.
				Interlocked.Decrement(ref this._pendingDiscoveries);
			}
		}

		[DllImport("netapi32", CharSet = CharSet.Unicode)]
		private static extern int NetApiBufferFree(IntPtr pBuffer);

		[DllImport("netapi32", CharSet = CharSet.Unicode)]
		private static extern int NetServerEnum(string servername, int level, ref IntPtr pBuffer, int maxLen, out int entriesread, out int totalentries, int servertype, string domainName, IntPtr resumeHandle);

		private void DiscoverThread(object timeout) {
			ZaltaVex.Licensing.v5.TimeoutWrapper wrapper = new ZaltaVex.Licensing.v5.TimeoutWrapper((int)timeout, false);

			// Server discovery can easily add a bunch of work items to the CLR thread pool at once. This causes a delay 
			// before the CLR adds more threads to the pool to deal with the already queued work. Adding more items causes 
			// the threads to slow down and "cascade" into a large delay. This sets the minimum number of thread pool threads to
			// something suitable to keep the threads from stopping suddenly if we have to abruptly stop discovery.

			int oldMin;
			int ioMin;
			ThreadPool.GetMinThreads(out oldMin, out ioMin);

			try {
				// Only the worker minimum is raised; the I/O completion minimum is passed back
				// unchanged.
				ThreadPool.SetMinThreads(MIN_THREADPOOL_THREADS, ioMin);
			}
			catch (System.Security.SecurityException) {
				// Hosted environments can prevent this code from running unimpeded. Not setting the min threads on the system
				// will have a minimal affect on the discovery results. It's ok to catch and ignore this exception.
			}

			try {
				do {
					IntPtr buffer = IntPtr.Zero;
					int entriesRead;
					int totalEntries;

					var machines = new Dictionary<string, NetworkMachine>();

					// Always check the local machine as well
					this.QueueHostNameForDiscovery("localhost");

					try {
						int returnCode;
						try {
							// Level 101 asks for name, version and type per machine. Passing -1 as
							// maxLen lets the API size the buffer, which must be freed with
							// NetApiBufferFree.
							returnCode = NetServerEnum(null, 101, ref buffer, -1, out entriesRead, out totalEntries, -1, null, IntPtr.Zero);
						}
						catch (DllNotFoundException) {
							// netapi32 is Windows only (not under Mono on Linux): only localhost is queried.
							returnCode = -1;
							entriesRead = 0;
						}

						// Just ignore the results this iteration if for some reason it's an error.
						if (returnCode != 0 || buffer == IntPtr.Zero) {
							// In a do-while, continue jumps to the loop condition, so stop and
							// timeout are still honoured. The finally block still runs first.
							Thread.Sleep(1000);
							continue;
						}

						int offset = 0;

						for (int index = 0; index < entriesRead; index++) {
							offset += 4; // sizeof(int)
							// Rounds the offset up to a multiple of the pointer size, because the
							// name pointer after the 4-byte platform id is pointer-aligned. For
							// example, 4 becomes (4 + 7) & ~7 = 8 on 64-bit and stays 4 on 32-bit.
							offset = (offset + IntPtr.Size - 1) & ~(IntPtr.Size - 1);

							IntPtr pName = Marshal.ReadIntPtr(buffer, offset);
							string name = Marshal.PtrToStringUni(pName);

							if (!machines.ContainsKey(name)) {
								AddMachineEntry(machines, name, buffer, offset);

								// Jump the offset ahead past the name, the version numbers and the type, then align
								// and skip the comment pointer so we can start at the next entry in the loop

								offset += IntPtr.Size + 4 + 4 + 4;
								offset = (offset + IntPtr.Size - 1) & ~(IntPtr.Size - 1);
								offset += IntPtr.Size;
							}
						}

					}
					finally {
						if (buffer != IntPtr.Zero) {
							NetApiBufferFree(buffer);
						}
					}

					this.QueueMachines(machines);

					// Wait up to three seconds so the servers can be discovered.
					Thread.Sleep(Math.Min(3000, wrapper.RemainingTime));
				} while (!this._stop.WaitOne(0, false) && !wrapper.Expired);

			}
			finally {
				try {
					int newMin, ioNewMin;
					ThreadPool.GetMinThreads(out newMin, out ioNewMin);

					// Restores the old minimum only if it still equals the value set here, so a
					// change made elsewhere in the meantime is kept.
					if (newMin == MIN_THREADPOOL_THREADS) {
						ThreadPool.SetMinThreads(oldMin, ioNewMin);
					}
				}
				catch (System.Security.SecurityException) {
					// Hosted environments can prevent this code from running unimpeded. Not resetting the min threads on the system
					// will have a minimal affect on the host (e.g., on a heavily loaded server it may continue to maintain 25 quiet threads after discovery completes).
				}

				const int Sleep = 50;

				// Waits for queued host lookups to drain unless Stop was requested.
				// _pendingDiscoveries returns to zero only after every queued item has run its
				// finally.
				while (this._pendingDiscoveries > 0 && !this._stop.WaitOne(0, false)) {
					Thread.Sleep(Sleep);
				}

				// The thread field is cleared before _stopped is set and Finished is raised, so a
				// Finished handler can call Discover again.
				this._responseMonitorThread = null;

				this._stopped.Set();
				this.OnFinished(EventArgs.Empty);
			}
		}

		private void QueueMachines(Dictionary<string, NetworkMachine> machines) {
			// Fill our results list
			List<NetworkMachine> sortedMachines = new List<NetworkMachine>(machines.Values);

			// Sort by priority; high to low priority
			sortedMachines.Sort(
				(x, y) => {
					// Comparing y to x gives descending order, so higher-priority machines are
					// queued first.
					return y.Priority.CompareTo(x.Priority);
				}
			);

			// Process the machines in descending priority order
			foreach (NetworkMachine m in sortedMachines) {
				this.QueueHostNameForDiscovery(m.Name);
			}
		}

		/// <summary>
		/// Adds a machine to our collection.
		/// </summary>
		/// <param name="machines">The machines.</param>
		/// <param name="name">The name.</param>
		/// <param name="pBuffer">The memory buffer.</param>
		/// <param name="offset">The offset.</param>
		private static void AddMachineEntry(Dictionary<string, NetworkMachine> machines, string name, IntPtr pBuffer, int offset) {
			// Reads the type flags. They sit after the name pointer and the two version ints at
			// this entry's offset.
			int flags = Marshal.ReadInt32(pBuffer, offset + IntPtr.Size + 4 + 4);

			// Don't worry about server's we can't talk to
			if ((flags & 0x00001000) != 0x00001000) // != SV_TYPE_NT
			{
				return;
			}

			NetworkMachine m = new NetworkMachine {
				Name = name,
			};

			if ((flags & 0x00000002) == 0x00000002) // SV_TYPE_SERVER
			{
				// A server that is also a domain controller ends at 2. A machine flagged
				// SV_TYPE_SERVER_UNIX loses 3, so a plain Unix server ends at -2.
				m.Priority++;
			}

			if ((flags & 0x00000008) == 0x00000008) // SV_TYPE_DOMAIN_CTRL
			{
				m.Priority++;
			}

			if ((flags & 0x00000800) == 0x00000800) // SV_TYPE_SERVER_UNIX
			{
				m.Priority -= 3;
			}

			machines.Add(name, m);
		}

		private void QueueHostNameForDiscovery(string hostname) {
			// Increments before queueing, so the count cannot reach zero before the work item has
			// even been counted.
			Interlocked.Increment(ref this._pendingDiscoveries);

			ThreadPool.QueueUserWorkItem(this.DiscoverServer, hostname);
		}

		private class DiscoveryClient : System.ServiceModel.ClientBase<INetworkLicenseDiscovery>, INetworkLicenseDiscovery {
			public DiscoveryClient(Uri address)
				: base(Toolbox.ResolveBinding(address), new System.ServiceModel.EndpointAddress(address.ToString())) {
				// Each probe call gives up after three seconds, so an unresponsive host holds a
				// pool thread only briefly.
				this.InnerChannel.OperationTimeout = TimeSpan.FromSeconds(3);
			}

			public Uri[] GetEndpointAddresses(NlmEndpointType endpointType) {
				return this.Channel.GetEndpointAddresses(endpointType);
			}
		}

		/// <summary>
		/// Keeps track of a machine on the network.
		/// </summary>
		private class NetworkMachine {
			public string Name;
			public int Priority;
		}
	}

	public class FoundServerEventArgs : global::System.EventArgs {
		public FoundServerEventArgs() {
		}

		public FoundServerEventArgs(Uri server) {
			this.Server = server;
		}

		public Uri Server { get; private set; }
	}
}
