using System;
using System.Text;

namespace GalmeLor.SmartCard
{
	/// <summary>Reads reader attributes (SCardGetAttrib); every failure reads as no value.</summary>
	internal static class SCardReaderCapabilities
	{
		public static bool GetReaderCapabilities(IntPtr hCard, SCardReaderCapability nCapability, out byte[] vbValue)
		{
			vbValue = null;
			if (hCard == IntPtr.Zero)
			{
				return false;
			}
			// Attributes longer than 256 bytes make the call fail, so they read as no value.
			byte[] vbBuffer = new byte[256];
			uint nLength = (uint)vbBuffer.Length;
			if (NativeCardAttributes.SCardGetAttrib(hCard, (uint)nCapability, vbBuffer, ref nLength) != PcscError.Success)
			{
				return false;
			}
			vbValue = new byte[nLength];
			Buffer.BlockCopy(vbBuffer, 0, vbValue, 0, (int)nLength);
			return true;
		}

		/// <summary>The attribute as a little-endian integer of up to 4 bytes, or nDefault.</summary>
		public static int GetReaderCapabilitiesInteger(IntPtr hCard, SCardReaderCapability nCapability, int nDefault)
		{
			byte[] vbValue;
			if (!GetReaderCapabilities(hCard, nCapability, out vbValue) || vbValue.Length == 0 || vbValue.Length > 4)
			{
				return nDefault;
			}
			int nResult = 0;
			// Bytes are read from the last one backwards, so bytes 01 02 give 0x0201 = 513. Four
			// bytes with the top bit set give a negative result.
			for (int i = vbValue.Length - 1; i >= 0; i--)
			{
				nResult = (nResult << 8) | vbValue[i];
			}
			return nResult;
		}

		public static string GetReaderCapabilitiesString(IntPtr hCard, SCardReaderCapability nCapability)
		{
			byte[] vbValue;
			if (!GetReaderCapabilities(hCard, nCapability, out vbValue))
			{
				return null;
			}
			// Trailing NULs of the C string are dropped, and non-ASCII bytes become '?'.
			return Encoding.ASCII.GetString(vbValue).TrimEnd('\0');
		}
	}
}
