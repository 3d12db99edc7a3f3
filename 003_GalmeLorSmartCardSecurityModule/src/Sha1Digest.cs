/*
 * Computes a 20-byte SHA-1 digest from bytes fed one at a time. OnHashByte packs them big-endian
 * into the first 16 words of m_nBuffer and calls Round at each 64th byte. Round expands the
 * schedule and adds its result into h0–h4. OnHashFinal appends the marker byte and the 64-bit bit
 * length, then emits h0–h4 high byte first.
 */
using System;

namespace GalmeLor.SmartCard.SecurityModule
{
	public class Sha1Digest : CryDigest
	{
		private const int DIGEST_SIZE = 20;
		private const int BLOCK_SIZE = 64;

		private uint h0;
		private uint h1;
		private uint h2;
		private uint h3;
		private uint h4;

		/// <summary>
		/// Holds sixteen block words followed by 64 schedule words, which Round fills in.
		/// </summary>
		private uint[] m_nBuffer = new uint[80];
		/// <summary>
		/// Counts the bytes in the current block and picks the word and shift for the next byte.
		/// </summary>
		private int m_nCount;
		private int m_nTotalBytes;

		public Sha1Digest() : base(DIGEST_SIZE, BLOCK_SIZE)
		{
		}

		protected override void OnInitialize()
		{
			h0 = 0x67452301;
			h1 = 0xEFCDAB89;
			h2 = 0x98BADCFE;
			h3 = 0x10325476;
			h4 = 0xC3D2E1F0;

			Reset();

			m_nTotalBytes = 0;
		}

		protected override void OnHashByte(byte b)
		{
			// Byte n goes into word n/4 at bit 8*(3-n%4), so the first byte of a word is its most
			// significant.
			m_nBuffer[m_nCount / 4] |= ((uint)b) << (8 * (3 - m_nCount % 4));
			m_nCount++;
			m_nTotalBytes++;

			if (m_nCount == 64) {
				Round();
				Reset();
			}
		}

		protected override byte[] OnHashFinal()
		{
			// Read before padding, so the length counts only message bytes.
			UInt64 nTotalBits = (UInt64)m_nTotalBytes * 8;

			HashByte(128);

			// If more than 56 bytes are used there is no room for the 8-byte length, so this block
			// is compressed and a fresh zeroed block carries the length.
			if (m_nCount > 56) {
				Round();
				Reset();
			}
			m_nBuffer[14] = (uint)(nTotalBits >> 32);
			m_nBuffer[15] = (uint)nTotalBits;
			Round();

			return new byte[] {
				(byte)((h0 >> 24) & 0xff), (byte)((h0 >> 16) & 0xff), (byte)((h0 >> 8) & 0xff), (byte)(h0 & 0xff),
				(byte)((h1 >> 24) & 0xff), (byte)((h1 >> 16) & 0xff), (byte)((h1 >> 8) & 0xff), (byte)(h1 & 0xff),
				(byte)((h2 >> 24) & 0xff), (byte)((h2 >> 16) & 0xff), (byte)((h2 >> 8) & 0xff), (byte)(h2 & 0xff), 
				(byte)((h3 >> 24) & 0xff), (byte)((h3 >> 16) & 0xff), (byte)((h3 >> 8) & 0xff), (byte)(h3 & 0xff),
				(byte)((h4 >> 24) & 0xff), (byte)((h4 >> 16) & 0xff), (byte)((h4 >> 8) & 0xff), (byte)(h4 & 0xff) };
		}

		private void Reset()
		{
			m_nCount = 0;
			Array.Clear(m_nBuffer, 0, m_nBuffer.Length);
		}

		private void Round()
		{
			// Each word is the XOR of the words 3, 8, 14 and 16 back, rotated left one bit.
			for (int i = 16; i < 80; i++) {
				uint temp = m_nBuffer[i - 3] ^ m_nBuffer[i - 8] ^ m_nBuffer[i - 14] ^ m_nBuffer[i - 16];
				m_nBuffer[i] = (temp << 1) | (temp >> 31);
			}

			uint a = h0;
			uint b = h1;
			uint c = h2;
			uint d = h3;
			uint e = h4;

			int index = 0;
			// Steps 0–19 use the choose function. Each pass of five steps writes its result into
			// the variable that plays e and rotates the old b left by 30 in place, so roles rotate
			// without moving values.
			for (int j = 0; j < 4; j++) {
				e = ((a << 5) | (a >> 27)) + ((b & c)|((~b)&d)) + e + m_nBuffer[index++] + 0x5A827999;
				b = (b << 30) | (b >> 2);
				d = ((e << 5) | (e >> 27)) + ((a & b)|((~a)&c)) + d + m_nBuffer[index++] + 0x5A827999;
				a = (a << 30) | (a >> 2);
				c = ((d << 5) | (d >> 27)) + ((e & a)|((~e)&b)) + c + m_nBuffer[index++] + 0x5A827999;
				e = (e << 30) | (e >> 2);
				b = ((c << 5) | (c >> 27)) + ((d & e)|((~d)&a)) + b + m_nBuffer[index++] + 0x5A827999;
				d = (d << 30) | (d >> 2);
				a = ((b << 5) | (b >> 27)) + ((c & d)|((~c)&e)) + a + m_nBuffer[index++] + 0x5A827999;
				c = (c << 30) | (c >> 2);
			}	

			// Steps 20–39 use the parity function with the second constant.
			for (int j = 0; j < 4; j++) {
				e = ((a << 5) | (a >> 27)) + (b ^ c ^ d) + e + m_nBuffer[index++] + 0x6ED9EBA1;
				b = (b << 30) | (b >> 2);
				d = ((e << 5) | (e >> 27)) + (a ^ b ^ c) + d + m_nBuffer[index++] + 0x6ED9EBA1;
				a = (a << 30) | (a >> 2);
				c = ((d << 5) | (d >> 27)) + (e ^ a ^ b) + c + m_nBuffer[index++] + 0x6ED9EBA1;
				e = (e << 30) | (e >> 2);
				b = ((c << 5) | (c >> 27)) + (d ^ e ^ a) + b + m_nBuffer[index++] + 0x6ED9EBA1;
				d = (d << 30) | (d >> 2);
				a = ((b << 5) | (b >> 27)) + (c ^ d ^ e) + a + m_nBuffer[index++] + 0x6ED9EBA1;
				c = (c << 30) | (c >> 2);
			}	

			// Steps 40–59 take the majority of the three inputs.
			for (int j = 0; j < 4; j++) {
				e = ((a << 5) | (a >> 27)) + ((b & c)|(b & d)|(c & d)) + e + m_nBuffer[index++] + 0x8F1BBCDC;
				b = (b << 30) | (b >> 2);
				d = ((e << 5) | (e >> 27)) + ((a & b)|(a & c)|(b & c)) + d + m_nBuffer[index++] + 0x8F1BBCDC;
				a = (a << 30) | (a >> 2);
				c = ((d << 5) | (d >> 27)) + ((e & a)|(e & b)|(a & b)) + c + m_nBuffer[index++] + 0x8F1BBCDC;
				e = (e << 30) | (e >> 2);
				b = ((c << 5) | (c >> 27)) + ((d & e)|(d & a)|(e & a)) + b + m_nBuffer[index++] + 0x8F1BBCDC;
				d = (d << 30) | (d >> 2);
				a = ((b << 5) | (b >> 27)) + ((c & d)|(c & e)|(d & e)) + a + m_nBuffer[index++] + 0x8F1BBCDC;
				c = (c << 30) | (c >> 2);
			}	

			// Steps 60–79 use parity again; index ends at 80.
			for (int index2 = 0; index2 <= 3; index2++) {
				e = ((a << 5) | (a >> 27)) + (b ^ c ^ d) + e + m_nBuffer[index++] + 0xCA62C1D6;
				b = (b << 30) | (b >> 2);
				d = ((e << 5) | (e >> 27)) + (a ^ b ^ c) + d + m_nBuffer[index++] + 0xCA62C1D6;
				a = (a << 30) | (a >> 2);
				c = ((d << 5) | (d >> 27)) + (e ^ a ^ b) + c + m_nBuffer[index++] + 0xCA62C1D6;
				e = (e << 30) | (e >> 2);
				b = ((c << 5) | (c >> 27)) + (d ^ e ^ a) + b + m_nBuffer[index++] + 0xCA62C1D6;
				d = (d << 30) | (d >> 2);
				a = ((b << 5) | (b >> 27)) + (c ^ d ^ e) + a + m_nBuffer[index++] + 0xCA62C1D6;
				c = (c << 30) | (c >> 2);
			}	
      
			h0 += a;
			h1 += b;
			h2 += c;
			h3 += d;
			h4 += e;
		}
	}
}
