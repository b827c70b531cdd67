using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Xunit;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5.Tests
{
    // The licence-file limits: their XML, the port range and the checks at signing and validation.
    public class LimitTests
    {
        static readonly NetworkLicenseCertificate Certificate = new NetworkLicenseCertificate("Example Ltd", 10, new DateTime(2040, 1, 1, 0, 0, 0, DateTimeKind.Utc), new RSACryptoServiceProvider(1024).ExportParameters(false));

        static string Save(Limit limit, LicenseSaveType signing)
        {
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    limit.SaveToXml(writer, signing);
                }
                return text.ToString();
            }
        }

        static T Load<T>(string xml) where T : Limit, new()
        {
            var limit = new T();
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                Assert.True(limit.LoadFromXml(reader));
            }
            return limit;
        }

        [Fact]
        public void NetworkLicenseLimit_XmlIsReadBack()
        {
            var limit = new NetworkLicenseLimit
            {
                LicensePoolId = "pool-7",
                Certificate = Certificate,
                GraceMachines = 2,
                AllowForcedCheckins = true,
                DisconnectedTimeout = TimeSpan.FromMinutes(5),
                MaximumCheckoutLength = TimeSpan.FromDays(7),
                DefaultPort = 8080,
                TrackingMethod = (NetworkLicenseTrackingMethod)2
            };
            limit.LicensedMachines.Uses = 4;

            var read = Load<NetworkLicenseLimit>(Save(limit, LicenseSaveType.Unsigned));

            Assert.Equal("pool-7", read.LicensePoolId);
            Assert.Equal(2, read.GraceMachines);
            Assert.True(read.AllowForcedCheckins);
            Assert.Equal(TimeSpan.FromMinutes(5), read.DisconnectedTimeout);
            Assert.Equal(TimeSpan.FromDays(7), read.MaximumCheckoutLength);
            Assert.Equal(8080, read.DefaultPort);
            Assert.Equal((NetworkLicenseTrackingMethod)2, read.TrackingMethod);
            Assert.Equal(4, read.LicensedMachines.Uses);
            Assert.Equal("Example Ltd", read.Certificate.IssuedTo);
            Assert.Equal(10, read.Certificate.MaxMachines);
            Assert.Equal(Certificate.Expires, read.Certificate.Expires);
            Assert.Equal(Certificate.Modulus, read.Certificate.Modulus);
        }

        [Fact]
        public void NetworkLicenseRegistrationLimit_XmlIsReadBack()
        {
            var limit = new NetworkLicenseRegistrationLimit { DefaultPort = 9000, ShouldAutoRegister = false };

            var read = Load<NetworkLicenseRegistrationLimit>(Save(limit, LicenseSaveType.Unsigned));

            Assert.Equal(9000, read.ResolvedPort);
            Assert.False(read.ShouldAutoRegister);
        }

        [Fact]
        public void Ports_OutsideOneTo65535_AreRefused()
        {
            foreach (int port in new[] { 0, 65536 })
            {
                var limit = new NetworkLicenseLimit();
                var registration = new NetworkLicenseRegistrationLimit();
                Assert.Equal("E_InvalidPort", Assert.Throws<NetworkLicenseException>(() => limit.DefaultPort = port).ErrorId);
                Assert.Equal("E_InvalidPort", Assert.Throws<NetworkLicenseException>(() => registration.DefaultPort = port).ErrorId);
                Assert.Equal(80, limit.DefaultPort);
                Assert.Equal(80, registration.ResolvedPort);
            }
        }

        [Fact]
        public void Signing_NeedsACertificateWithAValidSignature()
        {
            Assert.Equal("E_CorruptNetworkCertificate", Assert.Throws<NetworkLicenseException>(() => Save(new NetworkLicenseLimit(), LicenseSaveType.Signed)).ErrorId);

            var signed = new NetworkLicenseCertificate("Example Ltd", 10, DateTime.MinValue, new RSAParameters { Modulus = Certificate.Modulus, Exponent = Certificate.Exponent })
            {
                Signature = Convert.ToBase64String(new byte[64])
            };
            Assert.Equal("E_CorruptNetworkCertificate", Assert.Throws<NetworkLicenseException>(() => Save(new NetworkLicenseLimit { Certificate = signed }, LicenseSaveType.Signed)).ErrorId);
        }

        [Fact]
        public void Validation_WithoutCertificateOrByRegistration_IsRefused()
        {
            using (var context = new SecureLicenseContext(GetType(), null))
            {
                Assert.Equal(ValidationResult.Invalid, new NetworkLicenseLimit().Validate(context));
                Assert.Equal("E_MissingCertificate", context.LatestValidationRecord.ErrorId);

                Assert.Equal(ValidationResult.Invalid, new NetworkLicenseRegistrationLimit().Validate(context));
                Assert.Equal("E_RegistrationNotSupported", context.LatestValidationRecord.ErrorId);
            }
        }
    }
}
