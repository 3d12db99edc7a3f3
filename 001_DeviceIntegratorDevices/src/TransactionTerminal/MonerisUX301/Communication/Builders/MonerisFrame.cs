namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    /// <summary>
    /// Control bytes: STX opens and ETX closes every frame the builder produces, with the checksum
    /// byte after ETX.
    /// </summary>
    public static class MonerisFrame
    {
        public static readonly byte STX = 0x02;
        public static readonly byte ETX = 0x03;
        public static readonly byte ACK = 0x06;
        public static readonly byte NAK = 0x15;
    }
}
