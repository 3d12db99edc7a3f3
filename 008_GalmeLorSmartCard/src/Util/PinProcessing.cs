using System;
using System.Text;

namespace GalmeLor.SmartCard.Util
{
	/// <summary>Checks and encodes PIN digits for the encodings of <see cref="PinEncodingIdentifier"/>.</summary>
	public static class PinProcessing
	{
		public static bool IsValidPinDigit(PinEncodingIdentifier nEncoding, char cDigit)
		{
			switch (nEncoding)
			{
				case PinEncodingIdentifier.Ascii:
					return cDigit >= 0x20 && cDigit < 0x7F;
				case PinEncodingIdentifier.Unicode:
					return !char.IsControl(cDigit) && !char.IsSurrogate(cDigit);
				default:
					return cDigit >= '0' && cDigit <= '9';
			}
		}

		/// <summary>
		/// Binary: one byte per digit; BCD: two digits per byte, an odd digit count padded with F;
		/// Ascii: one byte per character; Unicode: UTF-16 big-endian; Format2PinBlock: the ISO 9564
		/// format 2 block 2N followed by the BCD digits, padded with F to 8 bytes.
		/// </summary>
		public static byte[] EncodePin(PinEncodingIdentifier nEncoding, string sPin)
		{
			if (sPin == null)
			{
				throw new ArgumentNullException();
			}
			foreach (char c in sPin)
			{
				if (!IsValidPinDigit(nEncoding, c))
				{
					throw new ArgumentException();
				}
			}
			switch (nEncoding)
			{
				case PinEncodingIdentifier.Binary:
					byte[] vbBinary = new byte[sPin.Length];
					for (int i = 0; i < sPin.Length; i++)
					{
						vbBinary[i] = (byte)(sPin[i] - '0');
					}
					return vbBinary;
				case PinEncodingIdentifier.BCD:
					return PackBcd(sPin, (sPin.Length + 1) / 2);
				case PinEncodingIdentifier.Ascii:
					return Encoding.ASCII.GetBytes(sPin);
				case PinEncodingIdentifier.Unicode:
					return Encoding.BigEndianUnicode.GetBytes(sPin);
				case PinEncodingIdentifier.Format2PinBlock:
					if (sPin.Length < 4 || sPin.Length > 12)
					{
						throw new ArgumentOutOfRangeException();
					}
					byte[] vbBlock = new byte[8];
					vbBlock[0] = (byte)(0x20 | sPin.Length);
					Buffer.BlockCopy(PackBcd(sPin, 7), 0, vbBlock, 1, 7);
					return vbBlock;
				default:
					throw new NotSupportedException();
			}
		}

		private static byte[] PackBcd(string sDigits, int nBytes)
		{
			byte[] vbResult = new byte[nBytes];
			for (int i = 0; i < nBytes * 2; i++)
			{
				int nNibble = i < sDigits.Length ? sDigits[i] - '0' : 0x0F;
				vbResult[i / 2] |= (byte)(i % 2 == 0 ? nNibble << 4 : nNibble);
			}
			return vbResult;
		}
	}
}
