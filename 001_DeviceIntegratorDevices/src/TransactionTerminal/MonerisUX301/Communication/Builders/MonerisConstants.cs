namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    /// <summary>
    /// Fixed bytes used by MonerisCommandBuilder: PID follows the length field in every frame, IDX
    /// and RFX appear in display-text frames, and LayoutOptions appears in receipt requests.
    /// </summary>
    public static class MonerisConstants
    {
        public static readonly byte PID = 0x02;
        public static readonly byte IDX = 0x00;
        public static readonly byte RFX = 0x00;
        public static readonly byte LayoutOptions = 0x00;
    }
}
