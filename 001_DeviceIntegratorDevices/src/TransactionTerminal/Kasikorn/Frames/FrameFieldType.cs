/*
 * Field tags for terminal frames. Each member carries its two-character tag in a Description
 * attribute.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    public enum FrameFieldType
    {
        /// <summary>
        /// Numeric values follow declaration order, so ResponseText is 0 and NII is 14; they do not
        /// follow the tags. Reordering members changes cast or stored numbers but leaves each tag
        /// unchanged.
        /// </summary>
        [Description(Description = "02")]
        ResponseText, 
        [Description(Description = "01")]
        ApprovalCode,
        [Description(Description = "65")]
        InvoiceNumber,
        [Description(Description = "D0")]
        MerchantNameAndAddress, 
        [Description(Description = "16")]
        TerminalId, 
        [Description(Description = "D1")]
        MerchantNumber,
        [Description(Description = "D2")]
        CardIssuerName,
        [Description(Description = "30")]
        CardNumber,
        [Description(Description = "31")]
        CardExpiryDate,
        [Description(Description = "50")]
        BatchNumber,
        [Description(Description = "03")]
        TransactionDate, 
        [Description(Description = "04")]
        TransactionTime,
        [Description(Description = "D3")]
        RetrevialReferenceNumber,
        [Description(Description = "D5")]
        CardHolderName,
        /// <summary>
        /// HN is the only tag that is not a pair of hexadecimal digits.
        /// </summary>
        [Description(Description = "HN")]
        NII
    }
}
