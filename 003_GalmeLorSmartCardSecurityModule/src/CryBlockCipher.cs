using System;
using System.Security.Cryptography;

namespace GalmeLor.SmartCard.SecurityModule
{
	/// <summary>A block cipher used one block at a time (ECB); CryCBC chains it.</summary>
	public abstract class CryBlockCipher
	{
		private bool m_fEncrypt;

		public abstract int BlockSize { get; }

		public void Initialize(byte[] vbKey, bool fEncrypt)
		{
			if (vbKey == null)
			{
				throw new ArgumentNullException();
			}
			SetKey(vbKey);
			m_fEncrypt = fEncrypt;
		}

		/// <summary>Encrypts or decrypts (as Initialize said) one block; input and output may be the same array.</summary>
		public void CryptBlock(byte[] vbInput, int nInputOffset, byte[] vbOutput, int nOutputOffset)
		{
			byte[] vbBlock = vbInput.AsSpan(nInputOffset, BlockSize).ToArray();
			byte[] vbResult = m_fEncrypt ? Algorithm.EncryptEcb(vbBlock, PaddingMode.None) : Algorithm.DecryptEcb(vbBlock, PaddingMode.None);
			Buffer.BlockCopy(vbResult, 0, vbOutput, nOutputOffset, BlockSize);
		}

		protected abstract SymmetricAlgorithm Algorithm { get; }

		protected virtual void SetKey(byte[] vbKey)
		{
			Algorithm.Key = vbKey;
		}
	}

	/// <summary>DES (FIPS 46-3), 8-byte keys whose parity bits are ignored.</summary>
	public class CryDES : CryBlockCipher
	{
		private readonly DES m_aDes = DES.Create();

		public override int BlockSize => 8;

		protected override SymmetricAlgorithm Algorithm => m_aDes;

		/// <summary>Sets the low bit of each key byte so that every byte has odd parity.</summary>
		public static void MakeOddParity(byte[] vbKey)
		{
			for (int i = 0; i < vbKey.Length; i++)
			{
				int b = vbKey[i] & 0xFE;
				vbKey[i] = (byte)(b | (System.Numerics.BitOperations.PopCount((uint)b) % 2 == 0 ? 1 : 0));
			}
		}
	}

	/// <summary>Triple DES (EDE) with a two-key (16 bytes) or three-key (24 bytes) key.</summary>
	public class CryTripleDES : CryBlockCipher
	{
		private readonly TripleDES m_aTripleDes = TripleDES.Create();
		private readonly int m_nKeyLength;

		public CryTripleDES(int nKeyLength)
		{
			if (nKeyLength != 16 && nKeyLength != 24)
			{
				throw new ArgumentOutOfRangeException();
			}
			m_nKeyLength = nKeyLength;
		}

		public override int BlockSize => 8;

		protected override SymmetricAlgorithm Algorithm => m_aTripleDes;

		protected override void SetKey(byte[] vbKey)
		{
			if (vbKey.Length < m_nKeyLength)
			{
				throw new ArgumentException();
			}
			m_aTripleDes.Key = vbKey.AsSpan(0, m_nKeyLength).ToArray();
		}
	}

	/// <summary>AES with a key of nKeySize bytes (16, 24 or 32).</summary>
	public class AesCipher : CryBlockCipher
	{
		private readonly Aes m_aAes = Aes.Create();
		private readonly int m_nKeySize;

		public AesCipher(int nKeySize)
		{
			if (nKeySize != 16 && nKeySize != 24 && nKeySize != 32)
			{
				throw new ArgumentOutOfRangeException();
			}
			m_nKeySize = nKeySize;
		}

		public override int BlockSize => 16;

		protected override SymmetricAlgorithm Algorithm => m_aAes;

		protected override void SetKey(byte[] vbKey)
		{
			if (vbKey.Length != m_nKeySize)
			{
				throw new ArgumentException();
			}
			m_aAes.Key = vbKey;
		}
	}

	/// <summary>
	/// CBC mode over a block cipher, starting from a zero chaining value at Initialize; successive
	/// CryptBlock calls chain, so the last encrypted block is the CBC-MAC.
	/// </summary>
	public class CryCBC
	{
		private readonly CryBlockCipher m_aCipher;
		private byte[] m_vbChain;
		private bool m_fEncrypt;

		public CryCBC(CryBlockCipher aCipher)
		{
			m_aCipher = aCipher ?? throw new ArgumentNullException();
		}

		public void Initialize(byte[] vbKey, bool fEncrypt)
		{
			m_aCipher.Initialize(vbKey, fEncrypt);
			m_fEncrypt = fEncrypt;
			m_vbChain = new byte[m_aCipher.BlockSize];
		}

		public void CryptBlock(byte[] vbInput, int nInputOffset, byte[] vbOutput, int nOutputOffset)
		{
			int n = m_aCipher.BlockSize;
			byte[] vbBlock = vbInput.AsSpan(nInputOffset, n).ToArray();
			if (m_fEncrypt)
			{
				for (int i = 0; i < n; i++)
				{
					vbBlock[i] ^= m_vbChain[i];
				}
				m_aCipher.CryptBlock(vbBlock, 0, vbOutput, nOutputOffset);
				m_vbChain = vbOutput.AsSpan(nOutputOffset, n).ToArray();
			}
			else
			{
				m_aCipher.CryptBlock(vbBlock, 0, vbOutput, nOutputOffset);
				for (int i = 0; i < n; i++)
				{
					vbOutput[nOutputOffset + i] ^= m_vbChain[i];
				}
				m_vbChain = vbBlock;
			}
		}
	}
}
