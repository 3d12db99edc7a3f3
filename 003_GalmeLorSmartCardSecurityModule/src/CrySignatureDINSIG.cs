using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	/// <summary>
	/// Provides an implementation of DIN SIG signature scheme for RSA. DIN SIG changes ISO 9796 from
	/// digital signature giving message recovery to digital sugnature with appendix.
	/// 
	/// Note that this signature scheme is not for erverday application. Use CrySignaturePKCS instead.
	/// </summary>
	/// <see cref="CrySignatureISO9796"/>
	public class CrySignatureDINSIG : CrySignature
	{
		/// <summary>
		/// Constructs a DIN SIG signature scheme.
		/// </summary>
		/// <param name="aRSA">The RSA algorithm asymetric crypto.</param>
		public CrySignatureDINSIG(RsaKey aRSA) : base(aRSA)
		{
		}

		/// <summary>
		/// Pads the message digest with ISO 9796 scheme. The signing process should be conducted through other 
		/// methods.
		/// </summary>
		/// <param name="vbHash">Message digest (message hash code).</param>
		/// <param name="nDigestAlgorithm">Algorithm used to digest the message into hash code for signing.</param>
		/// <returns>Encoded message digest in a byte array.</returns>
		public override byte[] EncodeHash(byte[] vbHash, CryDigestAlgorithm nDigestAlgorithm)
		{
			// The block is laid out as header, zeros, 0x01, eight random bytes, hash, then the
			// 0xBC trailer. With a 256-byte modulus and a 32-byte hash, the marker is at 214, the
			// random bytes at 215..222, the hash at 223..254, and the trailer at 255.
			int nHashLen = vbHash.Length;
			int nModulusBytes = RSA.ModulusBytes;

			byte[] vbEncodedHash = new byte[nModulusBytes];

			ushort nHeader24bit = 0x6000;
			// A bit length that is a multiple of 8 gives 8 here and leaves the header at 0x6000. A
			// 1020-bit modulus gives 4, which shifts the header to 0x0600.
			int nExcessBits = 8 - (RSA.Modulus.Bits % 8); // gets the padding needed to make it a complete byte
			if (nExcessBits < 8) {
				nHeader24bit = (ushort)(nHeader24bit >> nExcessBits);
			}
			
			vbEncodedHash[0] = (byte)(nHeader24bit >> 8);
			vbEncodedHash[1] = (byte)(nHeader24bit & 255);

			vbEncodedHash[nModulusBytes - nHashLen - 10] = 0x01;
			CryRandom.FillRandomBytes(vbEncodedHash, nModulusBytes - nHashLen - 9, 8);

			Buffer.BlockCopy(vbHash, 0, vbEncodedHash, nModulusBytes - nHashLen - 1, nHashLen);

			// Add trailer byte.
			vbEncodedHash[nModulusBytes - 1] = 0xBC;

			return vbEncodedHash;
		}

		/// <summary>
		/// Encodes the RSA signature output into its representation to be utilized in further processes
		/// </summary>
		/// <param name="nnSignature">Signature calcualted via RSA signing process.</param>
		/// <returns>Encoded signature in a byte array.</returns>
		public override byte[] EncodeSignature(BigNumber nnSignature)
		{
			// Emits the smaller of s and n - s, so the output never exceeds half the modulus.
			BigNumber nnSub = BigNumber.Sub(this.RSA.Modulus, nnSignature);
			if (nnSignature.CompareTo(nnSub) > 0) {
				nnSignature = nnSub;
			}
			return nnSignature.ToBytes(this.RSA.ModulusBytes);
		}
		
		/// <summary>
		/// Verify the signed encoded hash of the message
		/// </summary>
		/// <param name="vbEncodedHash">Encoded hash of the message to be verified.</param>
		/// <param name="vbSignature">Signature of the message.</param>
		/// <returns>A boolean value indicating whether the signature matches the message hash.</returns>
		public override bool Verify(byte[] vbEncodedHash, byte[] vbSignature)
		{
			BigNumber nnSign = BigNumber.Decode(vbSignature);
			BigNumber nnVerified = RSA.Verify(nnSign);

			// If the nibble is not 0xC, the value is taken as n minus the encoded block and
			// checked once more.
			if ((nnVerified[0] & 0x0F) != 0x0C) {
				nnVerified = BigNumber.Sub(RSA.Modulus, nnVerified);
			}

			if ((nnVerified[0] & 0x0F) != 0x0C) {
				return false;
			}

			byte[] vbVerified = nnVerified.ToBytes();

			if (vbEncodedHash.Length != vbVerified.Length) {
				return false;
			}

			// Locate the 0x01 marker that precedes the 8 random bytes, so any digest length is handled.
			int nMarker = 2;
			// The scan starts after the two header bytes. The first nonzero byte is the 0x01
			// marker.
			while (nMarker < vbEncodedHash.Length - 1 && vbEncodedHash[nMarker] == 0) {
				nMarker++;
			}

			// Compares the header through the marker, then the hash and trailer. The eight random
			// bytes are excluded because they change with every signature.
			return	CryUtil.CompareBytes(vbEncodedHash, 0, vbVerified, 0, nMarker + 1) && 
					CryUtil.CompareBytes(vbEncodedHash, nMarker + 9, vbVerified, nMarker + 9, vbEncodedHash.Length - nMarker - 9);
		}
		
	}
}
