/*
 * Builds and parses the serial frames exchanged with the terminal. PackECRHeader and the PackTLV
 * overloads assemble a message body from a fixed header plus fields, each field laid out as a
 * 2-byte tag, a 2-byte BCD length, the value and a 0x1C separator. PackSerial wraps that body in
 * STX, length, ETX and an LRC byte. UnpackSerial strips the envelope, and GetFieldData walks the
 * fields to find one tag. Lengths travel as four decimal digits packed two per byte, written by
 * AsciiToHex and read back by HexToAscii.
 */
using System;
using System.Globalization;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames;

[Dependency]
public sealed class FrameFormatter : IFrameFormatter
{
    /// <summary>
    /// Upper-case digit table used only by htoa.
    /// </summary>
    private static readonly char[] HEX_VALUE = 
    {
        '0', '1', '2', '3', '4', '5', '6', '7',
        '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
    };

    /// <summary>
    /// Scans fields until an ETX byte (3) or the end, reading each field's BCD length at offsets 2
    /// and 3. For example, '0','2',0x00,0x06, six value bytes and 0x1C give length 6, and the next
    /// field starts at 0 + 6 + 5 = 11. A matching 2-byte tag returns the value decoded with
    /// Windows-874. No match, a length past the end, or any exception, such as a non-decimal length
    /// nibble, yields an empty string.
    /// </summary>
    public string GetFieldData(byte[] byData, string szID)
    {
        byte[] byLen = new byte[2];
        byte[] byID;
        var i = 0;
        var inLen = 0;
        var inDataLen = byData.Length;

        try
        {
            while (i < inDataLen && byData[i] != 3u)
            {
                byLen[0] = byData[i + 2];
                byLen[1] = byData[i + 3];

                inLen = Convert.ToInt16(HexToAscii(byLen));

                if (inLen + i > inDataLen)
                    break;

                byID = StrToByte(szID);

                if (byData[i] == byID[0] && byData[i + 1] == byID[1])
                {
                    var byValue = new byte[inLen];
                    Buffer.BlockCopy(byData, i + 4, byValue, 0, inLen);
                    return ByteToStr(byValue);
                }

                // Skips the tag, length, value and separator: 2 + 2 + inLen + 1 bytes.
                i = i + inLen + 5;
            }
        }
        catch
        {
            return "";
        }

        return "";
    }

    /// <summary>
    /// Finds the first STX, reads the BCD length after it, and requires an ETX right after the
    /// payload; if any of these is missing, an empty array is returned.
    /// </summary>
    public byte[] UnpackSerial(byte[] frame, int inDataLen)
    {
        byte[] byLen = new byte[2];
        var i = 0;
        var inLen = 0;

        for (i = 0; i < inDataLen; i++)
        {
            if (frame[i] == 0x02)
                break;
        }

        if (!(i < inDataLen))
            return Array.Empty<byte>();

        byLen[0] = frame[i + 1];
        byLen[1] = frame[i + 2];

        // A length nibble above 9 makes Convert.ToInt16 throw FormatException, and it is not
        // caught here.
        inLen = Convert.ToInt16(HexToAscii(byLen));

        // A length that cannot fit alongside the 5 envelope bytes is rejected.
        if (inLen > inDataLen - 5)
            return Array.Empty<byte>();

        if (frame[i + inLen + 3] != 0x03)
            return Array.Empty<byte>();

        // The array is sized from inDataLen, not inLen, so any bytes past the copied payload stay
        // zero.
        var byData = new byte[inDataLen - 5];

        Buffer.BlockCopy(frame, i + 3, byData, 0, inLen);

        return byData;
    }

    /// <summary>
    /// Output is inDataLen + 5 bytes: STX, two BCD length bytes, the data, ETX and LRC. For
    /// example, 12 data bytes give length "0012", packed as 0x00 0x12, in a 17-byte frame.
    /// </summary>
    public byte[] PackSerial(byte[] byData, int inDataLen)
    {
        var sndData = new byte[inDataLen + 5];
        // D4 yields exactly four digits only for lengths up to 9999.
        var szLen = $"{inDataLen:D4}";

        var byLen =  AsciiToHex(szLen);

        sndData[0] = 0x02;
        sndData[1] = byLen[0];
        sndData[2] = byLen[1];

        Buffer.BlockCopy(byData, 0, sndData, 3, inDataLen);

        sndData[inDataLen + 3] = 0x03;
        // The LRC XORs everything from the first length byte through ETX inclusive, leaving out
        // STX.
        var lrc = LRC(sndData, 1, inDataLen + 3);
        sndData[inDataLen + 4] = lrc;

        return sndData;
    }

    /// <summary>
    /// Returns a new copy of a fixed 18-byte header that ends in the 0x1C separator. Bytes 12 and
    /// 13 are replaced by the first two bytes of szTransType, which must therefore have at least
    /// two characters.
    /// </summary>
    public byte[] PackECRHeader(string szTransType)
    {
        var szMsg = new byte[] { 0x36, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x33, 0x30, 0x32, 0x30, 0x30, 0x30, 0x30, 0x1C };
        var byTransType = StrToByte(szTransType);

        szMsg[12] = byTransType[0];
        szMsg[13] = byTransType[1];

        return szMsg;
    }

    /// <summary>
    /// Formats the value with two decimals in invariant culture and left-pads it with '0' to
    /// inLength, so 12.5 with inLength 12 gives "000000012.50".
    /// </summary>
    public byte[] PackTLV(byte[] bySource, string szTag, int inLength, float dbValue)
    {
        var byTag = StrToByte(szTag);

        var sztmpLen = $"{inLength:D2}";
        var byTmp = StrToByte(sztmpLen);

        var szValue = string.Format(CultureInfo.InvariantCulture, "{0:F2}", dbValue).PadLeft(inLength, '0');
        var byValue = StrToByte(szValue);

        return PackTLV(bySource, byTag, inLength, byValue);
    }

    /// <summary>
    /// Zero-pads the value to inLength digits, so 150 with inLength 12 gives "000000000150".
    /// </summary>
    public byte[] PackTLV(byte[] bySource, string szTag, int inLength, long inValue)
    {
        var byTag = StrToByte(szTag);

        var sztmpLen = $"{inLength:D2}";
        var byTmp = StrToByte(sztmpLen);

        var szValue = string.Format("{0:D" + inLength + "}", inValue);
        var byValue = StrToByte(szValue);

        return PackTLV(bySource, byTag, inLength, byValue);
    }

    /// <summary>
    /// Sends the text as StrToByte encodes it, with no padding.
    /// </summary>
    public byte[] PackTLV(byte[] bySource, string szTag, int inLength, string szValue)
    {
        var byTag = StrToByte(szTag);

        var sztmpLen = $"{inLength:D2}";
        var byTmp = StrToByte(sztmpLen);

        var byValue = StrToByte(szValue);

        return PackTLV(bySource, byTag, inLength, byValue);
    }

    /// <summary>
    /// Appends one field to bySource and returns a new array. The field is a 2-byte tag, the BCD
    /// length, the value and 0x1C, 5 + inLength bytes in all. A value shorter than inLength leaves
    /// zero bytes before the separator.
    /// </summary>
    public byte[] PackTLV(byte[] bySource, byte[] byTag, int inLength, byte[] byValue)
    {
        var sztmpLen = $"{inLength:D4}";
        var byTmp = AsciiToHex(sztmpLen);

        var byData = new byte[4 + inLength + 1];

        Buffer.BlockCopy(byTag, 0, byData, 0, byTag.Length);
        Buffer.BlockCopy(byTmp, 0, byData, 2, byTmp.Length);
        Buffer.BlockCopy(byValue, 0, byData, 4, byValue.Length);
        byData[^1] = 0x1C;
        
        var sendLen = bySource.Length + byData.Length;
        var result = new byte[sendLen];
        Buffer.BlockCopy(bySource, 0, result,0, bySource.Length);
        Buffer.BlockCopy(byData, 0, result, bySource.Length, byData.Length);

        return result;
    }

    /// <summary>
    /// Encodes text at one byte per character by building a hex string and packing it with atoh.
    /// Characters above U+0E00 take (code &amp; 0xFF) + 160, so U+0E01 becomes 0xA1, its
    /// Windows-874 code; other characters keep their own code.
    /// </summary>
    public byte[] StrToByte(string str)
    {
        var tmpStr = "";
        foreach (var ch in str)
        {
            if (ch > 0x0E00)
            {
                tmpStr += $"{((ch & 0xFF) + 160):X2}";
            }
            else
                tmpStr += $"{(int)ch:X2}";
        }

        return atoh(tmpStr, 0, tmpStr.Length);
    }

    /// <summary>
    /// Decodes with the Windows-874 code page, the same one StrToByte targets.
    /// </summary>
    public string ByteToStr(byte[] src)
    {
        var utf8 = new UTF8Encoding();
        var tis = Encoding.GetEncoding("Windows-874");

        return tis.GetString(src);
    }

    /// <summary>
    /// Takes each hex digit's low nibble and adds 9 for letters, so 'A' (0x41) and 'a' (0x61) both
    /// give 10 and "3A" becomes 0x3A. A trailing odd digit is ignored.
    /// </summary>
    private byte[] atoh(string src, int src_offset, int src_len)
    {
        byte[] ret;
        var i = 0;

        ret = new byte[src_len / 2];
        for (i = 0; i < ret.Length; i++)
        {
            ret[i] = (byte)(((src[src_offset]) & 0x0F) + ((src[src_offset] > '9' ? 9 : 0)) << 4);
            src_offset++;
            ret[i] |= (byte)(((src[src_offset]) & 0x0F) + ((src[src_offset] > '9' ? 9 : 0)));
            src_offset++;
        }

        return ret;
    }

    /// <summary>
    /// Writes src_len bytes starting at src_offset as upper-case hex, high nibble first.
    /// </summary>
    private string htoa(byte[] src, int src_offset, int src_len)
    {
        var tmp = "";

        for (var i = src_offset; i < (src_len + src_offset); i++)
        {
            tmp += (HEX_VALUE[(src[i] & 0xF0) >> 4]);
            tmp += (HEX_VALUE[(src[i] & 0x0F)]);
        }

        return tmp;
    }

    /// <summary>
    /// Accepts 0-9, A-F and a-f; any other character throws ArgumentException.
    /// </summary>
    private int ParseHexDigit(char cc)
    {
        int c = cc;
        if (c >= 0x30 && c <= 0x39) return c - 0x30;
        else if (c >= 0x41 && c <= 0x46) return c - 0x41 + 10;
        else if (c >= 0x61 && c <= 0x66) return c - 0x61 + 10;
        else throw new ArgumentException("Invalid hex character");
    }

    /// <summary>
    /// For example, "0012" becomes 0x00 0x12, the BCD length form used in frames.
    /// </summary>
    public byte[] AsciiToHex(string hex)
    {
        var bytes = new byte[hex.Length / 2];
        var iHex = 0;
        for (var i = 0; i < bytes.Length; i++)
            bytes[i] = (byte)((ParseHexDigit(hex[iHex++]) << 4) + ParseHexDigit(hex[iHex++]));

        return bytes;
    }


    /// <summary>
    /// Each byte's decimal text is reparsed and printed as two lower-case hex digits. So 0x12
    /// becomes "12" and {0x00, 0x12} becomes "0012", the inverse of AsciiToHex for BCD lengths.
    /// </summary>
    public string HexToAscii(byte[] asciiString)
    {
        var str = "";
        foreach (var ch in asciiString)
        {
            str += $"{Convert.ToUInt32(ch.ToString()):x2}";
        }

        return str;
    }

    /// <summary>
    /// XORs the bytes from inOffset up to inLen inclusive, so inLen is an end index, not a count.
    /// </summary>
    private byte LRC(byte[] byData, int inOffset, int inLen)
    {
        uint lrc = 0x00;
        for (var i = inOffset; i <= inLen; i++)
        {
            var ch = byData[i];
            lrc ^= ch; 
        }
        
        return (byte)lrc;
    }
}
