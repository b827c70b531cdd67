// Example: runs the jobs of the network licensing library against the stand-in licence server on 127.0.0.1,
// then (when a display is there, e.g. under xvfb-run) the validation that opens the CONNECT page, driven by a timer.
// mono NlmExample.exe [port] [screenshot.png]
using System;
using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.Nlm.Server;
using ZaltaVex.Licensing.Nlm.v5;
using ZaltaVex.Licensing.v5;
using ZaltaVex.Licensing.v5.Controller;

internal static class Program {
	[STAThread]
	private static int Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		using (NlmStandInServer server = new NlmStandInServer(port)) {
			Console.WriteLine("1. Discover licence servers (port {0})", port);
			Uri monitorUri;
			using (NetworkLicenseDiscoverer discoverer = new NetworkLicenseDiscoverer(port)) {
				System.Threading.ManualResetEvent found = new System.Threading.ManualResetEvent(false);
				discoverer.FoundServer += (sender, e) => { Console.WriteLine("   found {0}", e.Server); found.Set(); };
				discoverer.Discover(10000);
				found.WaitOne(10000);
				discoverer.Stop();
				if (discoverer.Servers.Count == 0) {
					Console.WriteLine("   no server found");
					return 1;
				}
				monitorUri = discoverer.Servers[0];
			}

			using (NetworkLicenseClient client = new NetworkLicenseClient("example-pool", server.Certificate)) {
				client.Connected += (sender, e) => Console.WriteLine("   Connected event");
				Console.WriteLine("2. Connect to {0}", monitorUri);
				client.Connect(monitorUri);
				Console.WriteLine("   connected: {0}, heartbeat every {1}", client.IsConnected, client.HeartbeatInterval);
				Console.WriteLine("3. Request a licence");
				Try(client.RequestUse);
				Console.WriteLine("4. Check out for offline use, then check in");
				Try(() => client.Checkout(DateTime.Now.AddDays(1), "travelling"));
				Try(client.Checkin);
				Console.WriteLine("5. Close");
				client.Close();
				Console.WriteLine("   connected: {0}, licence: {1}", client.IsConnected, client.HasLicense);
			}

			if (Environment.GetEnvironmentVariable("DISPLAY") == null) {
				Console.WriteLine("6. No DISPLAY: the CONNECT page is not shown (run under xvfb-run to see it).");
				return 0;
			}

			Console.WriteLine("6. Validate a licence with a network limit: refused, so the CONNECT page opens");
			NetworkLicenseLimit fileLimit = new NetworkLicenseLimit { LicensePoolId = "example-pool", Certificate = server.Certificate, DefaultPort = port };
			SecureLicense license = new SecureLicense();
			NetworkLicenseClientLimit limit = new NetworkLicenseClientLimit(fileLimit) { AutoDiscover = false };
			license.Limits.Add(limit);
			using (SecureLicenseContext context = new SecureLicenseContext(typeof(Program), null)) {
				context.Items["DefaultNetworkService"] = monitorUri;
				DriveForm(limit.GetMonitor(context).Discoverer, args.Length > 1 ? args[1] : null);
				ValidationResult result = limit.Validate(context);
				Console.WriteLine("   validation: {0}", result);
				Console.WriteLine(context.LatestValidationRecord);
				limit.GetMonitor(context).Dispose();
			}
		}
		return 0;
	}

	private static void Try(Action job) {
		try {
			job();
			Console.WriteLine("   done");
		}
		catch (NetworkLicenseException e) {
			Console.WriteLine("   refused: {0}: {1}", e.ErrorId, e.Message);
		}
	}

	/// <summary>
	/// Acts as the user: on the CONNECT page, waits until the search finds a server, types its address, presses Connect, reads and closes the message, then presses Cancel.
	/// </summary>
	private static void DriveForm(NetworkLicenseDiscoverer discoverer, string screenshot) {
		Timer timer = new Timer { Interval = 500 };
		int ticks = 0;
		int pressed = 0;
		timer.Tick += (sender, e) => {
			ticks++;
			foreach (Form form in Application.OpenForms) {
				MessageBoxEx box = form as MessageBoxEx;
				if (box != null) {
					Console.WriteLine("   message box: {0}", box.Message);
					box.Close();
					return;
				}
			}
			foreach (Form form in Application.OpenForms) {
				SuperForm page = form as SuperForm;
				if (page == null || ticks < 4 || (discoverer.Servers.Count == 0 && ticks < 40)) {
					continue;
				}
				if (pressed == 0) {
					if (screenshot != null) {
						using (Bitmap bitmap = new Bitmap(page.Width, page.Height))
						using (Graphics g = Graphics.FromImage(bitmap)) {
							g.CopyFromScreen(page.Location, Point.Empty, page.Size);
							bitmap.Save(screenshot);
						}
						Console.WriteLine("   page shown: {0} (saved to {1})", page.CurrentPage.GetType().Name, screenshot);
					}
					else {
						Console.WriteLine("   page shown: {0}", page.CurrentPage.GetType().Name);
					}
					pressed = ticks;
					Console.WriteLine("   typing localhost as the server address, pressing Connect");
					page.Controls.Find("_serverAddress", true)[0].Text = "localhost";
					page.BeginInvoke(new MethodInvoker(((Button)page.AcceptButton).PerformClick));
				}
				else if (ticks > pressed + 6) {
					Console.WriteLine("   pressing Cancel");
					timer.Stop();
					page.BeginInvoke(new MethodInvoker(((Button)page.CancelButton).PerformClick));
				}
				return;
			}
		};
		timer.Start();
	}
}
