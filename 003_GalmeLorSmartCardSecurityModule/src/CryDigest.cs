using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	/// <summary>
	/// Base of the message digests: bytes go in through HashByte/HashCore, HashFinal gives the
	/// digest. A digest starts itself on first use, and HashFinal leaves it to start afresh.
	/// </summary>
	public abstract class CryDigest
	{
		private readonly int m_nDigestSize;
		private readonly int m_nBlockSize;
		private bool m_fInitialized;

		protected CryDigest(int nDigestSize, int nBlockSize)
		{
			m_nDigestSize = nDigestSize;
			m_nBlockSize = nBlockSize;
		}

		/// <summary>Digest length in bytes.</summary>
		public int DigestSize => m_nDigestSize;

		/// <summary>Length in bytes of the blocks the digest works on.</summary>
		public int BlockSize => m_nBlockSize;

		public void Initialize()
		{
			OnInitialize();
			m_fInitialized = true;
		}

		public void HashByte(byte b)
		{
			// This lazy start lets a fresh digest take bytes without an explicit Initialize.
			if (!m_fInitialized)
			{
				Initialize();
			}
			OnHashByte(b);
		}

		public void HashCore(byte[] vbData)
		{
			// Null is refused, while an empty array hashes nothing.
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			foreach (byte b in vbData)
			{
				HashByte(b);
			}
		}

		public byte[] HashFinal()
		{
			if (!m_fInitialized)
			{
				Initialize();
			}
			byte[] vbHash = OnHashFinal();
			// Cleared so the next byte starts a new digest instead of extending this one.
			m_fInitialized = false;
			return vbHash;
		}

		protected abstract void OnInitialize();

		protected abstract void OnHashByte(byte b);

		protected abstract byte[] OnHashFinal();
	}

	public static class CryDigestFactory
	{
		public static CryDigest Create(CryDigestAlgorithm nAlgorithm)
		{
			switch (nAlgorithm)
			{
				case CryDigestAlgorithm.SHA1: return new Sha1Digest();
				case CryDigestAlgorithm.SHA224: return new Sha224Digest();
				case CryDigestAlgorithm.SHA256: return new Sha256Digest();
				case CryDigestAlgorithm.SHA384: return new Sha384Digest();
				case CryDigestAlgorithm.SHA512: return new Sha512Digest();
				case CryDigestAlgorithm.MDC2: return new Mdc2Digest();
				// Any other algorithm value throws NotSupportedException naming that value.
				default: throw new NotSupportedException(nAlgorithm.ToString());
			}
		}
	}

	/// <summary>HMAC (RFC 2104) over any of the digests of <see cref="CryDigestFactory"/>.</summary>
	public class CryHMAC
	{
		private readonly CryDigest m_aInner;
		private readonly CryDigest m_aOuter;
		private byte[] m_vbOuterPad;

		public CryHMAC(CryDigestAlgorithm nAlgorithm)
		{
			m_aInner = CryDigestFactory.Create(nAlgorithm);
			m_aOuter = CryDigestFactory.Create(nAlgorithm);
		}

		public int MacLength => m_aInner.DigestSize;

		public void Initialize(byte[] vbKey)
		{
			if (vbKey == null)
			{
				throw new ArgumentNullException();
			}
			int nBlock = m_aInner.BlockSize;
			// Keys longer than a block are first replaced by their digest. A key of exactly block
			// length is used as it is.
			if (vbKey.Length > nBlock)
			{
				m_aInner.Initialize();
				m_aInner.HashCore(vbKey);
				vbKey = m_aInner.HashFinal();
			}
			byte[] vbInnerPad = new byte[nBlock];
			m_vbOuterPad = new byte[nBlock];
			for (int i = 0; i < nBlock; i++)
			{
				// Shorter keys are zero-padded to the block, e.g. a 20-byte key in a 64-byte block
				// leaves 44 zero bytes before the XOR.
				byte k = i < vbKey.Length ? vbKey[i] : (byte)0;
				vbInnerPad[i] = (byte)(k ^ 0x36);
				m_vbOuterPad[i] = (byte)(k ^ 0x5C);
			}
			// Restarted here because the same inner digest may have just hashed a long key.
			m_aInner.Initialize();
			m_aInner.HashCore(vbInnerPad);
		}

		public void HashByte(byte b) => m_aInner.HashByte(b);

		public void HashCore(byte[] vbData) => m_aInner.HashCore(vbData);

		public byte[] HashFinal()
		{
			// Thrown when no key has been set since the last MAC.
			if (m_vbOuterPad == null)
			{
				throw new InvalidOperationException();
			}
			byte[] vbInner = m_aInner.HashFinal();
			m_aOuter.Initialize();
			m_aOuter.HashCore(m_vbOuterPad);
			m_aOuter.HashCore(vbInner);
			// Cleared so that each MAC needs a fresh Initialize(key); a second HashFinal throws.
			m_vbOuterPad = null;
			return m_aOuter.HashFinal();
		}
	}

	public static class CryRandom
	{
		public static void FillRandomBytes(byte[] vbBuffer, int nOffset, int nLength)
		{
			System.Security.Cryptography.RandomNumberGenerator.Fill(vbBuffer.AsSpan(nOffset, nLength));
		}

		public static void FillRandomNonZeroBytes(byte[] vbBuffer, int nOffset, int nLength)
		{
			// Redraws until the byte is non-zero, so each byte is uniform over 1..255.
			for (int i = nOffset; i < nOffset + nLength; i++)
			{
				do
				{
					vbBuffer[i] = GetRandomByte();
				}
				while (vbBuffer[i] == 0);
			}
		}

		public static byte GetRandomByte()
		{
			// GetInt32(256) returns 0..255, so the cast never truncates.
			return (byte)System.Security.Cryptography.RandomNumberGenerator.GetInt32(256);
		}
	}

	public static class CryUtil
	{
		public static bool CompareBytes(byte[] vbLeft, byte[] vbRight)
		{
			// Arrays of different lengths are unequal without comparing their content.
			return vbLeft.Length == vbRight.Length && CompareBytes(vbLeft, 0, vbRight, 0, vbLeft.Length);
		}

		public static bool CompareBytes(byte[] vbLeft, int nLeftOffset, byte[] vbRight, int nRightOffset, int nLength)
		{
			// Bad offsets or lengths give false instead of throwing, and a zero length compares
			// equal.
			if (nLeftOffset < 0 || nRightOffset < 0 || nLength < 0 || nLeftOffset + nLength > vbLeft.Length || nRightOffset + nLength > vbRight.Length)
			{
				return false;
			}
			return vbLeft.AsSpan(nLeftOffset, nLength).SequenceEqual(vbRight.AsSpan(nRightOffset, nLength));
		}
	}

	/// <summary>Raw RSA: public operations x^e mod n, private operations x^d mod n.</summary>
	public class RsaKey
	{
		private readonly BigNumber m_nnPublicExponent;
		private readonly BigNumber m_nnPrivateExponent;

		public RsaKey(BigNumber nnModulus, BigNumber nnPublicExponent, BigNumber nnPrivateExponent = null)
		{
			Modulus = nnModulus ?? throw new ArgumentNullException();
			m_nnPublicExponent = nnPublicExponent ?? throw new ArgumentNullException();
			m_nnPrivateExponent = nnPrivateExponent;
		}

		public BigNumber Modulus { get; }

		public int ModulusBytes => Modulus.Bytes;

		/// <summary>
		/// Encrypt and Verify are the same public-exponent operation; Decrypt and Sign are the same
		/// private one.
		/// </summary>
		public BigNumber Encrypt(BigNumber nnValue) => BigNumber.ModExp(nnValue, m_nnPublicExponent, Modulus);

		public BigNumber Verify(BigNumber nnValue) => BigNumber.ModExp(nnValue, m_nnPublicExponent, Modulus);

		public BigNumber Decrypt(BigNumber nnValue) => BigNumber.ModExp(nnValue, PrivateExponent, Modulus);

		public BigNumber Sign(BigNumber nnValue) => BigNumber.ModExp(nnValue, PrivateExponent, Modulus);

		/// <summary>
		/// A key built without a private exponent throws InvalidOperationException on Decrypt and
		/// Sign.
		/// </summary>
		private BigNumber PrivateExponent => m_nnPrivateExponent ?? throw new InvalidOperationException();
	}
}
