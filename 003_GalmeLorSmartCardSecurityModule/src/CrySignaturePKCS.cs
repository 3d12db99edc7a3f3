using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	/// <summary>
	/// Provides an implementation of PKCS#1 v2.1 pad scheme V1.5 signature scheme using RSA algorithm.
	/// </summary>
	public class CrySignaturePKCS : CrySignature
	{
		/// <summary>
		/// Constructs a CrySignaturePKCS object.
		/// </summary>
		/// <param name="aRSA">RSA algorithm asymetric crypto object.</param>
		public CrySignaturePKCS(RsaKey aRSA) : base(aRSA)
		{
		}
		
		/// <summary>
		/// Pads the message digest with PKCS#1 v2.1 pad V1.5. The signing process should be conducted through 
		/// other methods.
		/// </summary>
		/// <param name="vbHash">Message digest (message hash code).</param>
		/// <param name="nDigestAlgorithm">Algorithm used to digest the message into a hash code for signing.</param>
		/// <returns>Encoded message digest in a byte array.</returns>
		public override byte[] EncodeHash(byte[] vbHash, CryDigestAlgorithm nDigestAlgorithm)
		{
			// The key's modulus length sets the size of the padded block.
			return EncodeHash(vbHash, nDigestAlgorithm, RSA.ModulusBytes);
		}
		
		/// <summary>
		/// Pads the message digest with PKCS#1 v2.1 pad V1.5. The signing process should be conducted through 
		/// other methods.
		/// </summary>
		/// <param name="vbHash">Message digest (message hash code).</param>
		/// <param name="nDigestAlgorithm">Algorithm used to digest the message into a hash code for signing.</param>
		/// <param name="nModulusBytes">Modulus size of the RSA, in bytes.</param>
		/// <returns>Encoded message digest in a byte array.</returns>
		public static byte[] EncodeHash(byte[] vbHash, CryDigestAlgorithm nDigestAlgorithm, int nModulusBytes)
		{
			// The result is 0x00 0x01, then 0xFF bytes, a 0x00 separator, and the DigestInfo. Byte
			// 0 and the separator stay zero from the new array. With a 256-byte modulus and a
			// 51-byte SHA-256 DigestInfo, the 0xFF bytes fill 2..203, the separator is at 204, and
			// the DigestInfo fills 205..255.
			byte[] vbPaddedHash = new byte[nModulusBytes];

			// Unsupported algorithms yield null here, and the Length read below then throws.
			byte[] vbDigestInfo = GetDigestInfo(vbHash, nDigestAlgorithm);
			int nDigestInfoLen = vbDigestInfo.Length;

			// Add block type prefix 0x01.
			vbPaddedHash[1] = 1;

			// Add padding.
			for (int i = 2; i < nModulusBytes - nDigestInfoLen - 1; i++) {
				vbPaddedHash[i] = 0xff;
			}

			Buffer.BlockCopy(vbDigestInfo, 0, vbPaddedHash, nModulusBytes - nDigestInfoLen, nDigestInfoLen);

			return vbPaddedHash;
		}

		/// <summary>
		/// Gets the DER coding for the specified digest code.
		/// </summary>
		/// <param name="vbHash">The hash code or digest of a message.</param>
		/// <param name="nDigestAlgorithm">Algorithm used to digest the message into a hash code for signing.</param>
		/// <returns>A byte array containing the DER of a DigestInfo that contains the redundency algorithm,
		/// hash code and its digest algorithm OID.</returns>
		public static byte[] GetDigestInfo(byte[] vbHash, CryDigestAlgorithm nDigestAlgorithm)
		{
			// Each prefix is the DER header of a DigestInfo, ending with the OCTET STRING length
			// byte. The raw hash follows it directly.
			byte[] vbDerPrefix;

			// The last prefix byte is the hash length the DER expects, such as 0x20 for SHA-256's
			// 32 bytes. vbHash must have exactly that length.
			int nMessageHashLen = vbHash.Length;

			switch (nDigestAlgorithm) {
				case CryDigestAlgorithm.RipeMD160:
					vbDerPrefix = vuRIPEMD160;
					break;
				case CryDigestAlgorithm.SHA1:
					vbDerPrefix = vuSHA1;
					break;
				case CryDigestAlgorithm.SHA224:
					vbDerPrefix = vuSHA224;
					break;
				case CryDigestAlgorithm.SHA256:
					vbDerPrefix = vuSHA256;
					break;
				case CryDigestAlgorithm.SHA384:
					vbDerPrefix = vuSHA384;
					break;
				case CryDigestAlgorithm.SHA512:
					vbDerPrefix = vuSHA512;
					break;
				// An unknown algorithm returns null instead of throwing.
				default:
					return null;
			}

			int nDerPrefixLen = vbDerPrefix.Length;

			byte[] vbDigestInfo = new byte[nDerPrefixLen + nMessageHashLen];

			Buffer.BlockCopy(vbDerPrefix, 0, vbDigestInfo, 0, nDerPrefixLen);
			Buffer.BlockCopy(vbHash, 0, vbDigestInfo, nDerPrefixLen, nMessageHashLen);

			return vbDigestInfo;
		}

		// RIPEMD-160    1.3.36.3.2.1
		private static readonly byte[] vuRIPEMD160 = 
		{
			0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2b, 0x24, 0x03, 0x02, 0x01, 0x05, 0x00, 0x04, 0x14
		};

		// SHA-1          1.3.14.3.2.26
		private static readonly byte[] vuSHA1 =
		{
			0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2b, 0x0e, 0x03, 0x02, 0x1a, 0x05, 0x00, 0x04, 0x14
		};

		// Id-sha224      2.16.840.1.101.3.4.2.4	{joint-iso-itu-t(2) country(16) us(840) organization(1) gov(101) csor(3) nistalgorithm(4) hashalgs(2) sha224(4)}
		private static readonly byte[] vuSHA224 =
		{
			0x30, 0x2d, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x04, 0x05, 0x00, 0x04, 0x1c
		};

		// Id-sha256      2.16.840.1.101.3.4.2.1
		private static readonly byte[] vuSHA256 =
		{
			0x30, 0x31, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20
		};

		// Id-sha384      2.16.840.1.101.3.4.2.2
		private static readonly byte[] vuSHA384 =
		{
			0x30, 0x41, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x02, 0x05, 0x00, 0x04, 0x30
		};

		// Id-sha512      2.16.840.1.101.3.4.2.3
		private static readonly byte[] vuSHA512 =
		{
			0x30, 0x51, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03, 0x05, 0x00, 0x04, 0x40
		};
	}
}
