using System;
using System.Text;

namespace GalmeLor.SmartCard.Util
{
	/// <summary>
	/// Hexadecimal text of card data: two upper-case digits per byte, no separators.
	/// </summary>
	public static class CardHex
	{
		public static string FromByteArray(byte[] vbData)
		{
			if (vbData == null)
			{
				throw new ArgumentNullException();
			}
			return Convert.ToHexString(vbData);
		}

		/// <summary>
		/// Reads nBits bits of the big-endian number held by vbData, starting nStartBit bits above
		/// its least significant bit (plus nLowByteBitOffset unused low bits).
		/// </summary>
		public static int FromByteArray(byte[] vbData, int nLowByteBitOffset, int nStartBit, int nBits)
		{
			return (int)BitUtil.LongFromByteArray(vbData, nLowByteBitOffset, nStartBit, nBits);
		}

		public static string FromByte(byte nValue)
		{
			return nValue.ToString("X2");
		}

		public static string FromWord(int nValue)
		{
			return (nValue & 0xFFFF).ToString("X4");
		}

		/// <summary>Printable ASCII as is, every other byte as a dot.</summary>
		public static string DataToTrace(byte[] vbData)
		{
			StringBuilder sb = new StringBuilder(vbData.Length);
			foreach (byte b in vbData)
			{
				sb.Append(b >= 0x20 && b < 0x7F ? (char)b : '.');
			}
			return sb.ToString();
		}
	}
}
