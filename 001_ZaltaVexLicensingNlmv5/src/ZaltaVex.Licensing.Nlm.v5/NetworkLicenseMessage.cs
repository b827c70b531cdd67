using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// The commands of the NLM protocol; a reply is Success, Failure or ReleaseConfirm.
	/// </summary>
	[DataContract(Namespace = Toolbox.Namespace)]
	public enum NetworkLicenseCommand {
		[EnumMember] Connect,
		[EnumMember] Disconnect,
		[EnumMember] RequestUse,
		[EnumMember] ReleaseUse,
		[EnumMember] ReleaseConfirm,
		[EnumMember] Heartbeat,
		[EnumMember] Checkout,
		[EnumMember] Checkin,
		[EnumMember] Success,
		[EnumMember] Failure,
		[EnumMember] Boot
	}

	/// <summary>
	/// A message between an NLM client and host: a command, a request id that the reply echoes, and named values.
	/// Encrypted form: IV (16 bytes), AES-256-CBC ciphertext, HMAC-SHA256 (32 bytes) over both, with keys drawn from the session key.
	/// </summary>
	[DataContract(Namespace = Toolbox.Namespace)]
	public sealed class NetworkLicenseMessage {
		private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(NetworkLicenseMessage));

		public NetworkLicenseMessage(NetworkLicenseCommand command) {
			this.Command = command;
			this.RequestId = Guid.NewGuid();
			this.Values = new Dictionary<string, string>();
		}

		/// <summary>
		/// Decrypts a message with the session key.
		/// </summary>
		/// <exception cref="NetworkLicenseException">E_CannotVerifyMessage: no key, or the message was not made with it.</exception>
		public NetworkLicenseMessage(byte[] encryptedMessage, byte[] sessionKey) {
			if (encryptedMessage == null) {
				throw new ArgumentNullException("encryptedMessage");
			}

			if (sessionKey == null || encryptedMessage.Length < 16 + 16 + 32) {
				throw new NetworkLicenseException("E_CannotVerifyMessage");
			}

			int cipherLength = encryptedMessage.Length - 16 - 32;
			byte[] mac;
			using (HMACSHA256 hmac = new HMACSHA256(DeriveKey(sessionKey, 2))) {
				mac = hmac.ComputeHash(encryptedMessage, 0, 16 + cipherLength);
			}

			int diff = 0;
			for (int i = 0; i < 32; i++) {
				diff |= mac[i] ^ encryptedMessage[16 + cipherLength + i];
			}

			if (diff != 0) {
				throw new NetworkLicenseException("E_CannotVerifyMessage");
			}

			NetworkLicenseMessage plain;
			using (Aes aes = CreateAes(sessionKey)) {
				byte[] iv = new byte[16];
				Buffer.BlockCopy(encryptedMessage, 0, iv, 0, 16);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor()) {
					byte[] data = decryptor.TransformFinalBlock(encryptedMessage, 16, cipherLength);
					using (MemoryStream stream = new MemoryStream(data)) {
						plain = (NetworkLicenseMessage)Serializer.ReadObject(stream);
					}
				}
			}

			this.Command = plain.Command;
			this.RequestId = plain.RequestId;
			this.Values = plain.Values ?? new Dictionary<string, string>();
			this.Machine = plain.Machine;
		}

		[DataMember]
		public NetworkLicenseCommand Command { get; set; }

		[DataMember]
		public Guid RequestId { get; set; }

		[DataMember]
		public Dictionary<string, string> Values { get; private set; }

		[DataMember]
		public ZaltaVex.Licensing.v5.Machine Machine { get; set; }

		public string IsolationKey {
			get { return this.GetValue<string>("IsolationKey", null); }
			set { this.Values["IsolationKey"] = value; }
		}

		public int ProcessId {
			get { return this.GetValue<int>("ProcessId", -1); }
			set { this.Values["ProcessId"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Gets or sets the reason for a reply: an error id, or an administrator's words.
		/// </summary>
		public string Reason {
			get { return this.GetValue<string>("Reason", null); }
			set { this.Values["Reason"] = value; }
		}

		/// <summary>
		/// Gets a value converted from its invariant text, or the default if there is none.
		/// </summary>
		public T GetValue<T>(string name, T defaultValue) {
			string text;
			if (!this.Values.TryGetValue(name, out text) || text == null) {
				return defaultValue;
			}

			if (typeof(T) == typeof(DateTime)) {
				return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
			}

			return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
		}

		/// <summary>
		/// Gets the bytes a host signs in its reply to Connect: command, request id and every value but the signature, in name order.
		/// </summary>
		public byte[] GetSignatureData() {
			StringBuilder sb = new StringBuilder();
			sb.Append(this.Command).Append('\n').Append(this.RequestId).Append('\n');
			List<string> names = new List<string>(this.Values.Keys);
			names.Sort(StringComparer.Ordinal);
			foreach (string name in names) {
				if (name != "Signature") {
					sb.Append(name).Append('=').Append(this.Values[name]).Append('\n');
				}
			}

			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		public byte[] ToEncryptedArray(byte[] sessionKey) {
			if (sessionKey == null) {
				throw new NetworkLicenseException("E_NotConnected");
			}

			byte[] data;
			using (MemoryStream stream = new MemoryStream()) {
				Serializer.WriteObject(stream, this);
				data = stream.ToArray();
			}

			using (Aes aes = CreateAes(sessionKey)) {
				aes.GenerateIV();
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				using (MemoryStream result = new MemoryStream()) {
					result.Write(aes.IV, 0, 16);
					byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
					result.Write(cipher, 0, cipher.Length);
					using (HMACSHA256 hmac = new HMACSHA256(DeriveKey(sessionKey, 2))) {
						byte[] mac = hmac.ComputeHash(result.GetBuffer(), 0, (int)result.Length);
						result.Write(mac, 0, mac.Length);
					}

					return result.ToArray();
				}
			}
		}

		private static Aes CreateAes(byte[] sessionKey) {
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = DeriveKey(sessionKey, 1);
			return aes;
		}

		private static byte[] DeriveKey(byte[] sessionKey, byte purpose) {
			byte[] input = new byte[sessionKey.Length + 1];
			Buffer.BlockCopy(sessionKey, 0, input, 0, sessionKey.Length);
			input[sessionKey.Length] = purpose;
			using (SHA256 sha = SHA256.Create()) {
				return sha.ComputeHash(input);
			}
		}
	}
}
