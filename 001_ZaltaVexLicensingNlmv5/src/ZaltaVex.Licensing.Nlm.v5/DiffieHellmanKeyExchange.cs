using System;
using System.Numerics;
using System.Security.Cryptography;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// Diffie-Hellman key agreement in managed code. The exchange data is the group: the 2048-bit MODP prime of RFC 3526 and generator 2.
	/// </summary>
	public sealed class DiffieHellmanKeyExchange : IDisposable {
		private const string Rfc3526Prime2048 =
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
			"EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
			"EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
			"83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
			"E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
			"15728E5A8AACAA68FFFFFFFFFFFFFFFF";
		private const int KeyLength = 256;

		private readonly BigInteger _prime;
		private readonly BigInteger _generator;
		private BigInteger _private;
		private readonly BigInteger _public;

		/// <summary>
		/// Creates a party from the exchange data (the group), with a new private exponent.
		/// </summary>
		public DiffieHellmanKeyExchange(byte[] exchangeData) {
			if (exchangeData == null || exchangeData.Length != KeyLength + 1) {
				throw new NetworkLicenseException("E_CouldNotConnect");
			}

			byte[] prime = new byte[KeyLength];
			Buffer.BlockCopy(exchangeData, 0, prime, 0, KeyLength);
			this._prime = FromBigEndian(prime);
			this._generator = exchangeData[KeyLength];

			byte[] secret = new byte[32];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
				rng.GetBytes(secret);
			}

			this._private = FromBigEndian(secret) + 2;
			this._public = BigInteger.ModPow(this._generator, this._private, this._prime);
		}

		/// <summary>
		/// Gets the group both parties use: the prime (256 bytes, big-endian) then the generator (1 byte).
		/// </summary>
		public static byte[] GenerateExchangeData() {
			byte[] data = new byte[KeyLength + 1];
			for (int i = 0; i < KeyLength; i++) {
				data[i] = Convert.ToByte(Rfc3526Prime2048.Substring(i * 2, 2), 16);
			}

			data[KeyLength] = 2;
			return data;
		}

		public byte[] GetPublicKey() {
			return ToBigEndian(this._public);
		}

		/// <summary>
		/// Derives the shared session key (SHA-256 of the shared secret) from the other party's public key.
		/// </summary>
		public byte[] DeriveSessionKey(byte[] otherPublicKey) {
			if (otherPublicKey == null) {
				throw new ArgumentNullException("otherPublicKey");
			}

			BigInteger other = FromBigEndian(otherPublicKey);
			if (other <= BigInteger.One || other >= this._prime - BigInteger.One) {
				throw new NetworkLicenseException("E_CouldNotConnect");
			}

			byte[] secret = ToBigEndian(BigInteger.ModPow(other, this._private, this._prime));
			using (SHA256 sha = SHA256.Create()) {
				return sha.ComputeHash(secret);
			}
		}

		public void Dispose() {
			this._private = BigInteger.Zero;
		}

		private static BigInteger FromBigEndian(byte[] bytes) {
			byte[] little = new byte[bytes.Length + 1];
			for (int i = 0; i < bytes.Length; i++) {
				little[i] = bytes[bytes.Length - 1 - i];
			}

			return new BigInteger(little);
		}

		private static byte[] ToBigEndian(BigInteger value) {
			byte[] little = value.ToByteArray();
			byte[] big = new byte[KeyLength];
			for (int i = 0; i < KeyLength && i < little.Length; i++) {
				big[KeyLength - 1 - i] = little[i];
			}

			return big;
		}
	}
}
