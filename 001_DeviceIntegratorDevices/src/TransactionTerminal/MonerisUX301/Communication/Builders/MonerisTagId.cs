/*
 * Tag bytes that MonerisCommandBuilder writes after the app id in its POS status, host-init and
 * purchase frames.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    public static class MonerisTagId
    {
        public static readonly byte LanStatus = 0x00;
        public static readonly byte Initialization = 0x49;
        public static readonly byte Purchase = 0x50;
    }
}
