using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Xunit;
using ZaltaVex.Licensing.Nlm.Server;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5.Tests
{
    public sealed class StandInServerFixture : IDisposable
    {
        public readonly NlmStandInServer Server = new NlmStandInServer(NetworkJobsTests.FreePort());

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    // The jobs of the NLM client, discoverer and monitor against the stand-in server, which refuses every licence.
    public class NetworkJobsTests : IClassFixture<StandInServerFixture>
    {
        readonly NlmStandInServer _server;

        public NetworkJobsTests(StandInServerFixture fixture)
        {
            _server = fixture.Server;
        }

        Uri MonitorUri { get { return Uri(_server); } }

        static Uri Uri(NlmStandInServer server)
        {
            return Toolbox.MakeEndpointUri("localhost", server.Port, NlmEndpointType.Monitor);
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string ErrorOf(Action job)
        {
            return Assert.ThrowsAny<NetworkLicenseException>(job).ErrorId;
        }

        [Fact]
        public void Discoverer_FindsTheServerOnLocalhost()
        {
            using (var discoverer = new NetworkLicenseDiscoverer(_server.Port))
            using (var found = new ManualResetEvent(false))
            {
                Assert.False(discoverer.IsDiscovering);
                discoverer.FoundServer += (sender, e) => found.Set();
                discoverer.Discover(20000);
                Assert.True(found.WaitOne(20000));
                discoverer.Stop();
                Assert.Equal(new[] { MonitorUri }, discoverer.Servers);
                Assert.True(discoverer.GetWaitHandle().WaitOne(0));
            }
        }

        [Fact]
        public void Client_ConnectsThenIsRefusedLicenceCheckoutAndCheckin()
        {
            using (var client = new NetworkLicenseClient("pool", _server.Certificate))
            {
                int connected = 0;
                client.Connected += (sender, e) => connected++;
                client.Connect(MonitorUri);
                Assert.True(client.IsConnected);
                Assert.Equal(1, connected);
                Assert.Equal(_server.HeartbeatInterval, client.HeartbeatInterval);

                Assert.Equal("E_NlmLimitReached", ErrorOf(client.RequestUse));
                Assert.Equal("E_NoLicenseAuthorization", ErrorOf(() => client.Checkout(DateTime.Now.AddDays(1), "trip")));
                Assert.Equal("E_NoLicenseAuthorization", ErrorOf(client.Checkin));
                Assert.False(client.HasLicense);
                Assert.Equal(DateTime.MinValue, client.CheckedOutUntil);

                client.Close();
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void Client_RejectsAServerThatDoesNotHoldTheCertificateKey()
        {
            var otherKey = new RSACryptoServiceProvider(1024).ExportParameters(false);
            var certificate = new NetworkLicenseCertificate("someone else", 1, DateTime.MinValue, otherKey);
            using (var client = new NetworkLicenseClient("pool", certificate))
            {
                Assert.Equal("E_CannotVerifyMessage", ErrorOf(() => client.Connect(MonitorUri)));
            }
        }

        [Fact]
        public void Client_RaisesLostConnection_WhenTheServerGoesAway()
        {
            var server = new NlmStandInServer(FreePort());
            using (var client = new NetworkLicenseClient("pool", server.Certificate))
            using (var lost = new ManualResetEvent(false))
            {
                client.LostConnection += (sender, e) => lost.Set();
                client.Connect(Uri(server));
                server.Dispose();

                var e1 = Assert.IsType<NetworkLicenseServiceException>(Record.Exception(() => client.RequestUse()));
                Assert.Equal("E_LostConnection", e1.ServiceErrorId);
                Assert.True(lost.WaitOne(5000));
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void Monitor_RecordsTheRefusal_AndRefusesCheckoutAndCheckin()
        {
            var fileLimit = new NetworkLicenseLimit { LicensePoolId = "pool", Certificate = _server.Certificate, DefaultPort = _server.Port };
            var limit = new NetworkLicenseClientLimit(fileLimit);
            new SecureLicense().Limits.Add(limit);
            using (var context = new SecureLicenseContext(GetType(), null))
            using (var monitor = limit.GetMonitor(context))
            {
                Assert.False(monitor.Connect(MonitorUri, context));
                Assert.True(monitor.IsConnected);
                Assert.False(monitor.HasLicense);
                Assert.Contains(context.LatestValidationRecord.SubRecords, r => r.Message == SRText("E_NlmLimitReached"));
                Assert.Null(limit.LastSuccessfulAddress);

                Assert.Equal("E_NoLicenseAuthorization", ErrorOf(() => monitor.Checkout(DateTime.Now.AddDays(3), "trip")));
                Assert.Equal(DateTime.MinValue, limit.CheckedOutUntil);
                Assert.Equal("E_NoLicenseAuthorization", ErrorOf(() => monitor.Checkin(true)));
            }
        }

        static string SRText(string id)
        {
            return new NetworkLicenseException(id).Message;
        }
    }
}
