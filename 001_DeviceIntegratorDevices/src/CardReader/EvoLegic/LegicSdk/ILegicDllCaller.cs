/*
 * Declares native reader SDK functions as a disposable interface through LegacyWrapper attributes.
 * OpenReader turns a COM port number into a handle. The caps, read and write calls take that
 * handle, and CloseReader releases it. Byte buffers carry DontPassRef. GetReaderCaps and ReadData
 * take their count by ref, while SetReaderCaps and WriteData take it by value.
 */
using LegacyWrapper.Client.Attributes;

namespace DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk
{
    [LegacyDllImport("R-DT-EVO-LEG42-USB-SDK.dll")]
    public interface ILegicDllCaller : IDisposable
    {
        [LegacyDllMethod]
        uint GetAvailableCom(uint nComPos);

        [LegacyDllMethod]
        IntPtr OpenReader(uint comPortNumber);

        [LegacyDllMethod]
        uint GetReaderCaps(IntPtr reader, uint nRdFeat, [DontPassRef] ref byte[] pData, ref uint dwCount);

        [LegacyDllMethod]
        uint SetReaderCaps(IntPtr hReader, uint nRdFeat, [DontPassRef] ref byte[] pData, uint dwCount);

        [LegacyDllMethod]
        uint ReadData(IntPtr hReader, uint nAddress, [DontPassRef] ref byte[] pData, ref uint dwCount);

        [LegacyDllMethod]
        uint WriteData(IntPtr hReader, uint nAddress, [DontPassRef] ref byte[] pData, uint dwCount);

        [LegacyDllMethod]
        void CloseReader(IntPtr hReader);
    }
}
