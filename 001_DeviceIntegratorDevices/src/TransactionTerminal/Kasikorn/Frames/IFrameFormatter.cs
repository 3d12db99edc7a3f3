/*
 * Low-level byte helpers for terminal frames: header packing, tag-length-value appends, serial
 * packing and unpacking, and string, byte and hexadecimal conversions.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    public interface IFrameFormatter
    {
        byte[] PackECRHeader(string szTransType);
        /// <summary>
        /// The PackTLV overloads take a source buffer, tag, length and value and return bytes. They
        /// differ only in the value type (float, long or string) or in using raw bytes for both tag
        /// and value.
        /// </summary>
        byte[] PackTLV(byte[] bySource, string szTag, int inLength, float dbValue);
        byte[] PackTLV(byte[] bySource, string szTag, int inLength, long inValue);
        byte[] PackTLV(byte[] bySource, string szTag, int inLength, string szValue);
        byte[] PackTLV(byte[] bySource, byte[] byTag, int inLength, byte[] byValue);
        byte[] PackSerial(byte[] byData, int inDataLen);
        byte[] UnpackSerial(byte[] frame, int inDataLen);
        string ByteToStr(byte[] src);
        byte[] StrToByte(string str);
        byte[] AsciiToHex(string hex);
        string HexToAscii(byte[] asciiString);
        string GetFieldData(byte[] byData, string szID);
    }
}
