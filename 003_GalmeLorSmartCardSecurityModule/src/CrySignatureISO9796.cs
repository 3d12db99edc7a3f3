using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	/// <summary>
	/// Provides an implementation of ISO 9796 message recovery signature scheme for RSA algorithm.
	/// </summary>
	public class CrySignatureISO9796 : CrySignature
	{
		/// <summary>
		/// Constructs a CrySignatureISO traditional ISO 9796 signature object with the RSA algorithm.
		/// </summary>
		/// <param name="aRSA">RSA algorithm asymetric crypto object.</param>
		public CrySignatureISO9796(RsaKey aRSA) : base(aRSA)
		{
			// Sigma reduction is on by default.
			lbSigmaReduction = true;
		}

		/// <summary>
		/// Constructs a CrySignatureISO ISO 9796 signature object with specified types and RSA algorithm.
		/// </summary>
		/// <param name="aRSA">RSA algorithm asymetric crypto object.</param>
		/// <param name="fSigmaReduction">Set true if sigma reduction should be applied. If set false, the scheme 
		/// degenerates into ISO 9796 without sigma reduction, which removes the message recovery support.
		/// </param>
		public CrySignatureISO9796(RsaKey aRSA, bool fSigmaReduction) : base(aRSA)
		{
			lbSigmaReduction = fSigmaReduction;
		}

		/// <summary>
		/// Gets or sets a boolean value indicating whether sigma reduction should be applied. If set false, 
		/// the scheme degenerates into ISO 9796 without sigma reduction, which removes the message recovery support.
		/// </summary>
		public bool SigmaReduction { get => lbSigmaReduction; set => lbSigmaReduction = value; }

		/// <summary>
		/// Pads the message digest with ISO 9796 scheme. The signing process should be conducted through other 
		/// methods.
		/// </summary>
		/// <param name="vbHash">Message digest (message hash code).</param>
		/// <param name="nDigestAlgorithm">Algorithm used to digest the message into a hash code for signing.</param>
		/// <returns>Encoded message digest in a byte array.</returns>
		public override byte[] EncodeHash(byte[] vbHash, CryDigestAlgorithm nDigestAlgorithm)
		{
			byte[] vbPaddedHash = new byte[RSA.ModulusBytes];
			int nHashLen = vbHash.Length;

			// fill in redundancy vector.
			for (int i = 0; i < vbPaddedHash.Length; i += 2) {
				// Walks the hash backward from its last byte, wrapping around when the block is
				// longer than twice the hash. Each hash byte sits at an odd offset from the end,
				// with its shadow byte just before it. For example, a 20-byte hash in a 128-byte
				// block repeats 3.2 times.
				byte nHashByte = vbHash[nHashLen - i / 2 % nHashLen - 1];
				// The shadow byte applies the same permutation to each nibble independently.
				byte nShadowByte = (byte)(vbShadowLow[nHashByte & 0x0f] + vbShadowHigh[nHashByte >> 4]);
				vbPaddedHash[vbPaddedHash.Length - i - 1] = nHashByte;
				// This check handles odd block lengths, where the last pair has no slot for a
				// shadow byte.
				if (vbPaddedHash.Length - i - 2 >= 0) {
					vbPaddedHash[vbPaddedHash.Length - i - 2] = nShadowByte;
				}
			}
			
			// represent C in ISO 9796
			vbPaddedHash[vbPaddedHash.Length - 2*nHashLen] ^= 0x01;
			
			// This is the number of bits byte 0 may use below the modulus top bit. With 1024 bits
			// it is 7, so byte 0 keeps bits 0..6 and bit 6 is forced to 1.
			int nLeadingZero = (RSA.Modulus.Bits - 1) % 8;	
	
			// Lead padding bytes fix
			if (nLeadingZero > 0) {
				vbPaddedHash[0] |= (byte)( 1 << (nLeadingZero - 1));
				vbPaddedHash[0] &= (byte)(0xff >> (8 - nLeadingZero));
			} else {
				// When the count is zero, byte 0 is cleared and the marker bit moves to the top of
				// byte 1.
				vbPaddedHash[0] = 0;
				vbPaddedHash[1] |= 0x80;
			}
			
			// apply trailer nibble
			vbPaddedHash[vbPaddedHash.Length - 1] = (byte)(vbPaddedHash[vbPaddedHash.Length - 1] << 4 | 6);

			return vbPaddedHash;
		}

		/// <summary>
		/// Encodes the RSA signature output into its representation to be utilized in further processes.
		/// </summary>
		/// <param name="nnSignature">Signature calcualted via RSA signing process.</param>
		/// <returns>Encoded signature in a byte array.</returns>
		public override byte[] EncodeSignature(BigNumber nnSignature)
		{
			// Reduction picks the smaller of s and n - s. Verify accepts either form.
			if (lbSigmaReduction) {
				BigNumber nnSub = BigNumber.Sub(this.RSA.Modulus, nnSignature);
				if (nnSignature.CompareTo(nnSub) > 0) {
					nnSignature = nnSub;
				}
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

			// Low nibble 6 is the trailer set by EncodeHash. Otherwise the check is retried once
			// on n minus the value.
			if ((nnVerified[0] & 0x0F) != 0x06) {
				nnVerified = BigNumber.Sub(RSA.Modulus, nnVerified);
			}

			if ((nnVerified[0] & 0x0F) != 0x06) {
				return false;
			}

			byte[] vbVerified = nnVerified.ToBytes();

			// Whole-array comparison: the recovered block must match the encoded hash in both
			// length and content.
			return CryUtil.CompareBytes(vbEncodedHash, vbVerified);
		}

		/// <summary>
		/// The two tables are the low- and high-nibble forms of one 16-entry permutation. Adding
		/// one entry from each gives a full shadow byte.
		/// </summary>
		private static readonly byte[] vbShadowLow = 
		{
			0x0e, 0x03, 0x05, 0x08, 0x09, 0x04, 0x02, 0x0f, 0x00, 0x0d, 0x0b, 0x06, 0x07, 0x0a, 0x0c, 0x01
		};

		private static readonly byte[] vbShadowHigh = 
		{
			0xe0, 0x30, 0x50, 0x80, 0x90, 0x40, 0x20, 0xf0, 0x00, 0xd0, 0xb0, 0x60, 0x70, 0xa0, 0xc0, 0x10
		};


		private bool lbSigmaReduction;
	}
}
