using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Xml;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// The identity of an NLM host: to whom it is issued, how many machines it may serve, until when, and the RSA public key
	/// with which the host signs its replies. The vendor's signature over it (base64) travels with it.
	/// </summary>
	[Serializable]
	public sealed class NetworkLicenseCertificate {
		public NetworkLicenseCertificate(string issuedTo, int maxMachines, DateTime expires, RSAParameters publicKey) {
			this.IssuedTo = issuedTo;
			this.MaxMachines = maxMachines;
			this.Expires = expires;
			this.Modulus = publicKey.Modulus;
			this.Exponent = publicKey.Exponent;
		}

		/// <summary>
		/// Reads the &lt;NetworkLicenseCertificate&gt; element at the reader and moves past it.
		/// </summary>
		public NetworkLicenseCertificate(XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}

			reader.MoveToContent();
			this.IssuedTo = reader.GetAttribute("issuedTo");
			string att = reader.GetAttribute("maxMachines");
			this.MaxMachines = (att != null) ? Int32.Parse(att, CultureInfo.InvariantCulture) : 0;
			att = reader.GetAttribute("expires");
			this.Expires = (att != null) ? DateTime.Parse(att, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.MinValue;
			att = reader.GetAttribute("modulus");
			this.Modulus = (att != null) ? Convert.FromBase64String(att) : null;
			att = reader.GetAttribute("exponent");
			this.Exponent = (att != null) ? Convert.FromBase64String(att) : null;
			this.Signature = reader.GetAttribute("signature");
			reader.Skip();
		}

		public string IssuedTo { get; private set; }

		public int MaxMachines { get; private set; }

		/// <summary>
		/// Gets when the certificate expires (UTC), or <see cref="DateTime.MinValue"/> for never.
		/// </summary>
		public DateTime Expires { get; private set; }

		public byte[] Modulus { get; private set; }

		public byte[] Exponent { get; private set; }

		public string Signature { get; set; }

		public void WriteToXml(XmlWriter writer, bool writeElement) {
			this.WriteToXml(writer, writeElement, false);
		}

		/// <summary>
		/// Writes the certificate; forSigning leaves out the signature, giving the text the vendor signs.
		/// </summary>
		public void WriteToXml(XmlWriter writer, bool writeElement, bool forSigning) {
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			if (writeElement) {
				writer.WriteStartElement("NetworkLicenseCertificate");
			}

			if (this.IssuedTo != null) {
				writer.WriteAttributeString("issuedTo", this.IssuedTo);
			}

			writer.WriteAttributeString("maxMachines", this.MaxMachines.ToString(CultureInfo.InvariantCulture));
			if (this.Expires != DateTime.MinValue) {
				writer.WriteAttributeString("expires", this.Expires.ToString("o", CultureInfo.InvariantCulture));
			}

			if (this.Modulus != null) {
				writer.WriteAttributeString("modulus", Convert.ToBase64String(this.Modulus));
				writer.WriteAttributeString("exponent", Convert.ToBase64String(this.Exponent));
			}

			if (!forSigning && this.Signature != null) {
				writer.WriteAttributeString("signature", this.Signature);
			}

			if (writeElement) {
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Checks that a host's reply carries its signature ("Signature", base64 RSA-SHA256) made with this certificate's key.
		/// </summary>
		/// <exception cref="NetworkLicenseException">E_CannotVerifyMessage</exception>
		public void Verify(NetworkLicenseMessage message) {
			if (message == null) {
				throw new ArgumentNullException("message");
			}

			string signature;
			if (this.Modulus == null || !message.Values.TryGetValue("Signature", out signature) || signature == null) {
				throw new NetworkLicenseException("E_CannotVerifyMessage");
			}

			bool valid;
			try {
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
					rsa.ImportParameters(new RSAParameters { Modulus = this.Modulus, Exponent = this.Exponent });
					valid = rsa.VerifyData(message.GetSignatureData(), "SHA256", Convert.FromBase64String(signature));
				}
			}
			catch (Exception e) {
				throw new NetworkLicenseException("E_CannotVerifyMessage", e);
			}

			if (!valid) {
				throw new NetworkLicenseException("E_CannotVerifyMessage");
			}
		}
	}
}
