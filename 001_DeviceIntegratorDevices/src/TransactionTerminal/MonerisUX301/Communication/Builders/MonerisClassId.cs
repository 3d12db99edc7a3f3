/*
 * Class id bytes that MonerisCommandBuilder writes right after the PID byte in each command frame.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    public static class MonerisClassId
    {
        public static readonly byte PpPos = 0x0D;
        public static readonly byte PpLcd = 0x02;
        public static readonly byte PpTms = 0x0E;
    }
}
