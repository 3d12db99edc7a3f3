namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    /// <summary>
    /// This is a decomposed response.
    /// </summary>
    public abstract class DecomposedResponse
    {
        /// <summary>
        /// Gets or sets response text description.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.ResponseText)]
        public string ResponseText { get; set; }

        /// <summary>
        /// Gets or sets merchant name and address - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.MerchantNameAndAddress)]
        public string MerchantNameAndAddress { get; set; }

        /// <summary>
        /// Field read from the reply; like the others it is null when the frame does not contain
        /// it.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.MerchantNumber)]
        public string MerchantNumber { get; set; }
        
        /// <summary>
        /// Gets or sets terminal Id - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.TerminalId)]
        public string TerminalId { get; set; }

        /// <summary>
        /// Gets or sets batch number - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.BatchNumber)]
        public string BatchNumber { get; set; }

        /// <summary>
        /// Gets or sets transaction date - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.TransactionDate)]
        public string TransactionDate { get; set; }

        /// <summary>
        /// Gets or sets transaction time - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.TransactionTime)]
        public string TransactionTime { get; set; }

        /// <summary>
        /// Response code.
        /// </summary>
        public ResponseCode ResponseCode { get; set; }
    }
}
