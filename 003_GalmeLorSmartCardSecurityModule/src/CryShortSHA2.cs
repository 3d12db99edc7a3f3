/*
 * Computes the 32-bit-word SHA-2 compression for subclasses that supply a digest size and eight
 * starting words. Bytes arrive one at a time in OnHashByte and are packed big-endian into a
 * 16-word block. Every 64th byte runs Round, which adds the compressed block into m_vState.
 * OnHashFinal pads the data, appends the bit length and writes out the first DigestSize/4 state
 * words.
 */
using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	public abstract class CryShortSHA2 : CryDigest
	{
		private const int BLOCK_SIZE = 64;

		private uint[] m_vState;
		/// <summary>
		/// Held by reference; OnInitialize copies its eight words into m_vState, so each new hash
		/// restarts from them.
		/// </summary>
		private uint[] m_vInitial;
		/// <summary>
		/// Words 0–15 hold the block and Round fills 16–63 with the schedule; Reset zeroes all of
		/// them so OnHashByte can OR bytes in.
		/// </summary>
		private uint[] m_vBuffer;
		private int m_nByteIndex;
		private int m_nTotalBytes;

		static internal readonly uint[] RoundConstants =
		{
			0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5, 0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5, 
			0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3, 0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
			0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc, 0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da, 
			0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7, 0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967, 
			0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13, 0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85, 
			0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3, 0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070, 
			0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5, 0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3, 
			0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208, 0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2 
		};

		internal CryShortSHA2(int nDigestSize, uint[] vInitial) : base(nDigestSize, BLOCK_SIZE)
		{
			m_vState = new uint[8];
			m_vInitial = vInitial;
			m_vBuffer = new uint[64];
		}

		protected override void OnInitialize()
		{
			for (int i = 0; i < 8; i++) {
				m_vState[i] = m_vInitial[i];
			}

			Reset();

			m_nTotalBytes = 0;
		}

		protected override void OnHashByte(byte b)
		{
			// Big-endian packing: index 5 goes to word 1, shifted 8*(3-1)=16 bits, which is its
			// second-highest byte.
			m_vBuffer[m_nByteIndex / 4] |= ((uint)b) << (8 * (3 - m_nByteIndex % 4));
			m_nByteIndex++;
			m_nTotalBytes++;

			// Compressing and clearing here keeps the index at 64 or below.
			if (m_nByteIndex == 64) {
				Round();
				Reset();
			}
		}

		protected override byte[] OnHashFinal()
		{
			// Read before the padding byte is hashed, so 3 message bytes give 24 bits.
			UInt64 nTotalBits = (UInt64)m_nTotalBytes * 8;

			HashByte(128);

			// Bytes 56–63 (words 14 and 15) must stay free for the length. After 55 message bytes
			// plus the marker the index is 56 and the length fits; after 56 the index is 57, so an
			// extra block is compressed first.
			if (m_nByteIndex > 56) {
				Round();
				Reset();
			}
			m_vBuffer[14] = (uint)(nTotalBits >> 32);
			m_vBuffer[15] = (uint)nTotalBits;
			Round();

			byte[] vbHash = new byte[DigestSize];

			// A 28-byte digest size writes 7 of the 8 state words and drops the last one.
			int nIntegers = DigestSize / 4;

			for (int i = 0; i < nIntegers; i++) {
				WriteInt32(m_vState[i], vbHash, i * 4);
			}

			return vbHash;
		}

		private void WriteInt32(uint n, byte[] vb, int nOffset)
		{
			vb[nOffset] = (byte)((n >> 24) & 255);
			vb[nOffset + 1] = (byte)((n >> 16) & 255);
			vb[nOffset + 2] = (byte)((n >> 8) & 255);
			vb[nOffset + 3] = (byte)(n & 255);
		}

		private void Reset()
		{
			m_nByteIndex = 0;
			Array.Clear(m_vBuffer, 0, m_vBuffer.Length);
		}

		private void Round()
		{
			// Each schedule entry combines the entries 2, 7, 15 and 16 places back.
			for (int t = 16; t <= 63; t++) {
				m_vBuffer[t] = R1(m_vBuffer[t - 2]) + m_vBuffer[t - 7] + R0(m_vBuffer[t - 15]) + m_vBuffer[t - 16];
			}

			uint a = m_vState[0];
			uint b = m_vState[1];
			uint c = m_vState[2];
			uint d = m_vState[3];
			uint e = m_vState[4];
			uint f = m_vState[5];
			uint g = m_vState[6];
			uint h = m_vState[7];

			int nK = 0;
			// Eight passes of eight steps give 64 rounds; each step renames which local plays each
			// role instead of shifting values, and nK advances once per step.
			for (int nStep = 0; nStep < 8; nStep++) {
				h += S1(e) + Ch(e, f, g) + RoundConstants[nK] + m_vBuffer[nK++];
				d += h;
				h += S0(a) + Maj(a, b, c);
				g += S1(d) + Ch(d, e, f) + RoundConstants[nK] + m_vBuffer[nK++];
				c += g;
				g += S0(h) + Maj(h, a, b);
				f += S1(c) + Ch(c, d, e) + RoundConstants[nK] + m_vBuffer[nK++];
				b += f;
				f += S0(g) + Maj(g, h, a);
				e += S1(b) + Ch(b, c, d) + RoundConstants[nK] + m_vBuffer[nK++];
				a += e;
				e += S0(f) + Maj(f, g, h);
				d += S1(a) + Ch(a, b, c) + RoundConstants[nK] + m_vBuffer[nK++];
				h += d;
				d += S0(e) + Maj(e, f, g);
				c += S1(h) + Ch(h, a, b) + RoundConstants[nK] + m_vBuffer[nK++];
				g += c;
				c += S0(d) + Maj(d, e, f);
				b += S1(g) + Ch(g, h, a) + RoundConstants[nK] + m_vBuffer[nK++];
				f += b;
				b += S0(c) + Maj(c, d, e);
				a += S1(f) + Ch(f, g, h) + RoundConstants[nK] + m_vBuffer[nK++];
				e += a;
				a += S0(b) + Maj(b, c, d);
			}
      
			m_vState[0] += a;
			m_vState[1] += b;
			m_vState[2] += c;
			m_vState[3] += d;
			m_vState[4] += e;
			m_vState[5] += f;
			m_vState[6] += g;
			m_vState[7] += h;
		}

		/// <summary>
		/// Takes bits of y where x is 1 and bits of z where x is 0.
		/// </summary>
		static private uint Ch(uint x, uint y, uint z)
		{
			return (x & y) ^ ((~x) & z); 
		}

		static private uint Maj(uint x, uint y, uint z)
		{
			return (x & y) ^ (x & z) ^ (y & z); 
		}

		static private uint S0(uint x)
		{
			return ((x >> 2) | (x << 30)) ^ ((x >> 13) | (x << 19))  ^ ((x >> 22) | (x << 10));
		}

		static private uint S1(uint x)
		{
			return ((x >> 6) | (x << 26)) ^ ((x >> 11) | (x << 21)) ^ ((x >> 25) | (x << 7));
		}

		/// <summary>
		/// R0 and R1 mix schedule words with two rotations and one plain shift; S0 and S1 use three
		/// rotations.
		/// </summary>
		static private uint R0(uint x)
		{
			return ((x >> 7) | (x << 25)) ^ ((x >> 18) | (x << 14)) ^ (x >> 3);
		}

		static private uint R1(uint x)
		{
			return ((x >> 17) | (x << 15)) ^ ((x >> 19) | (x << 13)) ^ (x >> 10);
		}
	}
}
