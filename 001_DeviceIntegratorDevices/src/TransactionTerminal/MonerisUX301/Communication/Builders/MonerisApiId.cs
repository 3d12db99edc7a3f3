/*
 * App id bytes for UX301 frames; MonerisFrameBuilder.AddAppId writes each one after a 0x00 byte.
 * Three of the entries share the value 0x00.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    public static class MonerisApiId
    {
        public static readonly byte Status = 0x02;
        public static readonly byte TmsInit = 0x00;
        public static readonly byte PpPosInfo = 0x00;
        public static readonly byte DisplayText = 0x00;
        public static readonly byte GetReceipt = 0x06;
    }
}
