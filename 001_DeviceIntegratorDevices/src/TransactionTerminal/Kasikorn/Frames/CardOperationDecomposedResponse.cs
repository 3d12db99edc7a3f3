namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    /// <summary>
    /// This is a card operation decomposed response.
    /// </summary>
    public sealed class CardOperationDecomposedResponse : DecomposedResponse
    {
        /// <summary>
        /// Gets or sets approval code - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.ApprovalCode)]
        public string ApprovalCode { get; set; }

        /// <summary>
        /// Gets or sets invoice number.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.InvoiceNumber)]
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// Gets or sets card issuer name - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.CardIssuerName)]
        public string CardIssuerName { get; set; }

        /// <summary>
        /// Gets or sets card number - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.CardNumber)]
        public string CardNumber { get; set; }

        /// <summary>
        /// Gets or sets card expiry date - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.CardExpiryDate)]
        public string CardExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets retrevial reference number - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.RetrevialReferenceNumber)]
        public string RetrevialReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets card holder name - required for receipt printing.
        /// </summary>
        [FrameFieldType(FrameFieldType = FrameFieldType.CardHolderName)]
        public string CardHolderName { get; set; }
    }
}
