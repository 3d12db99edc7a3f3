using System;

namespace GalmeLor.SmartCard.Util
{
	public static class BitUtil
	{
		/// <summary>
		/// Reads nBits (at most 63) bits of the big-endian number held by vbData. Bit 0 is the least
		/// significant bit of the last byte, moved up by nLowByteBitOffset unused bits; the field
		/// starts at bit nStartBit. For example 0x02 0x00 0x00 0x06 with start 1 and 16 bits gives 3.
		/// </summary>
		public static long LongFromByteArray(byte[] vbData, int nLowByteBitOffset, int nStartBit, int nBits)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			if (nLowByteBitOffset < 0 || nStartBit < 0 || nBits < 0 || nBits > 63)
			{
				throw new ArgumentOutOfRangeException();
			}
			long nResult = 0;
			for (int i = nBits - 1; i >= 0; i--)
			{
				int nBit = nLowByteBitOffset + nStartBit + i;
				int nByte = vbData.Length - 1 - nBit / 8;
				int nValue = nByte >= 0 ? (vbData[nByte] >> (nBit % 8)) & 1 : 0;
				nResult = (nResult << 1) | (long)nValue;
			}
			return nResult;
		}
	}
}
