/*
 * Wraps raw Wiegand bytes and pulls numeric card fields out of them for several HID layouts. The
 * constructor measures the bit length once. Extract then picks a branch using that length, the
 * byte count and the requested format and field. Most branches pass fixed numbers to CardHex or
 * BitUtil to read the field. Input that matches no branch yields 0, so a real zero field looks the
 * same as a mismatch.
 */
using System.Runtime.CompilerServices;
using GalmeLor.SmartCard.Util;

namespace GalmeLor.SmartCard.DataModule.Wiegand
{
    public class WiegandData
    {
        private const string MODULE_REVISION = "Wiegand data module rev 02OCT2022";
        private int _bitCount;
        private byte[] _rawData = new byte[0];
        /// <summary>
        /// Allowance for one leading 1 bit ahead of the payload; every length limit in Extract adds
        /// it.
        /// </summary>
        private int _leadingOnes = 1;

        /// <summary>
        /// The array is stored as given, without a copy, so later changes by the caller show
        /// through RawWiegandData and Extract.
        /// </summary>
        public WiegandData(byte[] rawWiegandData)
        {
            _rawData = rawWiegandData;
            int maxBitCount = 8 * rawWiegandData.Length;
            int zeroCounter = 0;
            // Scans from the most significant bit of byte 0 until the first set bit, counting the
            // zeros before it. Example: {0x02, 0xFF, 0xFF, 0xFF} has 6 leading zeros, so BitCount
            // = 32 - 6 = 26. An all-zero or empty array gives 0.
            bool leadingOneFound = false;
            for (int bytePos = 0; bytePos < rawWiegandData.Length && !leadingOneFound; bytePos++)
            {
                for (int bit = 7; bit >= 0; bit--)
                {
                    int bitValue = 1 << bit;
                    bool leadingOne = (bitValue & _rawData[bytePos]) != 0;
                    if (leadingOne)
                    {
                        leadingOneFound = true;
                        break;
                    }
                    zeroCounter++;
                }
            }
            _bitCount = maxBitCount - zeroCounter;
        }

        public int BitCount
        {
            get { return _bitCount; }
        }

        public byte[] RawWiegandData
        {
            get { return _rawData; }
        }

        /// <summary>
        /// Each branch requires a minimum byte count and a maximum BitCount (format width plus
        /// _leadingOnes) before it reads anything.
        /// </summary>
        public long Extract(WiegandDataFormat format, WiegandDataIdentifier identifier)
        {
            int lowByteBitOffset = 0;
            if (_rawData == null) return 0;
            
            if (_rawData.Length >= 4 && BitCount <= 26 + _leadingOnes && format == WiegandDataFormat.HID_H10301 && identifier == WiegandDataIdentifier.CARD_NUMBER)
                return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 1, 16);
            else if (_rawData.Length >= 4 && BitCount <= 26 + _leadingOnes && format == WiegandDataFormat.HID_H10301 && identifier == WiegandDataIdentifier.FACILITY_CODE)
                return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 17, 8);

            if (_rawData.Length >= 5 && BitCount <= 37 + _leadingOnes && format == WiegandDataFormat.HID_H10302 && identifier == WiegandDataIdentifier.CARD_NUMBER)
                return GalmeLor.SmartCard.Util.BitUtil.LongFromByteArray(_rawData, lowByteBitOffset, 1, 35);

            if (_rawData.Length >= 5 && BitCount <= 37 + _leadingOnes && format == WiegandDataFormat.HID_H10304 && identifier == WiegandDataIdentifier.CARD_NUMBER)
                return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 1, 19);
            else if (_rawData.Length >= 5 && BitCount <= 37 + _leadingOnes && format == WiegandDataFormat.HID_H10304 && identifier == WiegandDataIdentifier.FACILITY_CODE)
                return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 20, 16);

            
            if (_rawData.Length >= 4 && BitCount <= 27 + _leadingOnes && format == WiegandDataFormat.HID_H10307 && identifier == WiegandDataIdentifier.CARD_NUMBER)
                return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 1, 14);
            else if (_rawData.Length >= 4 && BitCount <= 27 + _leadingOnes && format == WiegandDataFormat.HID_H10307 && identifier == WiegandDataIdentifier.FACILITY_CODE)
                return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 15, 8);

            // Reads the bytes as packed decimal digits, high nibble first, and drops the low
            // nibble of the last byte. Example: {0x12, 0x34, 0x50} builds 1, 12, 123, 1234, 12345
            // and returns 12345. Nibbles above 9 are not rejected.
            if (_rawData.Length >= 5 && BitCount <= 36 + _leadingOnes && format == WiegandDataFormat.HID_H10320 && identifier == WiegandDataIdentifier.CARD_NUMBER)
            {
                long result = 0;
                for (int i = 0; i < _rawData.Length; i++)
                {
                    int nibble1 = _rawData[i] >> 4;
                    int nibble2 = _rawData[i] & 0x0f;
                    result *= 10;
                    result += nibble1;
                    if (i < _rawData.Length - 1)
                    {
                        result *= 10;
                        result += nibble2;
                    }
                }
                return (int)result;
            }

            // HID_CORP1000 tries the 48-bit layout first. Input that also fits the 35-bit limits,
            // with at least 6 bytes and BitCount 25 or more, is read with the 48-bit field
            // positions.
            if ((format == WiegandDataFormat.HID_CORP1000) || (format == WiegandDataFormat.HID_CORP1000_48))
            {
                if ((_rawData.Length >= 6) && (BitCount <= 48 + _leadingOnes) && (BitCount >= 25))
                {
                    if (identifier == WiegandDataIdentifier.CARD_NUMBER)
                        return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 1, 23);
                    else if (identifier == WiegandDataIdentifier.CIC)
                        return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 24, 22);
                }
            }

            // This is reached for HID_CORP1000 only when the 48-bit checks failed or the
            // identifier was neither CARD_NUMBER nor CIC.
            if ((format == WiegandDataFormat.HID_CORP1000) || (format == WiegandDataFormat.HID_CORP1000_35))
            {
                if ((_rawData.Length >= 5) && (BitCount <= 35 + _leadingOnes) && (BitCount >= 22))
                {
                    if (identifier == WiegandDataIdentifier.CARD_NUMBER)
                        return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 1, 20);
                    else if (identifier == WiegandDataIdentifier.CIC)
                        return GalmeLor.SmartCard.Util.CardHex.FromByteArray(_rawData, lowByteBitOffset, 21, 12);
                }
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public string GetVersion()
        {
            return global::StringDecryptor.Resolve("AXUC30AZwjI=");
        }
    }
}
