namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    /// <summary>
    /// This is a settle decomposed response.
    /// </summary>
    public sealed class SettleDecomposedResponse : DecomposedResponse
    {
        /// <summary>
        /// Gets or sets network international identifier.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.NII)]
        public string NII { get; set; }
    }
}
