/*
 * Holds the fifteen byte arrays returned from a terminal transaction call and renders them as text
 * for logging. The constructor replaces any null argument with an empty array, so every property
 * is non-null afterwards. Arrays are stored by reference, not copied. The get-only properties
 * prevent reassignment but not writes to elements, so the caller's arrays and these properties
 * share contents.
 */
using System.Text;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

public sealed class MadaapiOutputBuffers
{
    /// <summary>
    /// ecrReferenceNumber comes before additionalAmount in this parameter list. Callers pass
    /// arguments by position, so swapping the two would exchange those fields without any error.
    /// </summary>
    public MadaapiOutputBuffers(
        byte[] panNumber,
        byte[] purchaseAmount,
        byte[] stanNumber,
        byte[] transactionDateTime,
        byte[] cardExpiryDate,
        byte[] transactionRrn,
        byte[] authorizationCode,
        byte[] responseCode,
        byte[] terminalId,
        byte[] schemeId,
        byte[] merchantId,
        byte[] ecrReferenceNumber,
        byte[] additionalAmount,
        byte[] version,
        byte[] outRespLen)
    {
        // The collection expression [] gives a zero-length array, so ArrayToString and other
        // readers never receive null from these properties.
        PanNumber = panNumber ?? [];
        PurchaseAmount = purchaseAmount ?? [];
        StanNumber = stanNumber ?? [];
        TransactionDateTime = transactionDateTime ?? [];
        CardExpiryDate = cardExpiryDate ?? [];
        TransactionRrn = transactionRrn ?? [];
        AuthorizationCode = authorizationCode ?? [];
        ResponseCode = responseCode ?? [];
        TerminalId = terminalId ?? [];
        SchemeId = schemeId ?? [];
        MerchantId = merchantId ?? [];
        EcrReferenceNumber = ecrReferenceNumber ?? [];
        AdditionalAmount = additionalAmount ?? [];
        Version = version ?? [];
        OutRespLen = outRespLen ?? [];
    }

    public byte[] OutRespLen { get; }
    public byte[] Version { get; }
    public byte[] AdditionalAmount { get; }
    public byte[] EcrReferenceNumber { get; }
    public byte[] MerchantId { get; }
    public byte[] SchemeId { get; }
    public byte[] TerminalId { get; }
    public byte[] ResponseCode { get; }
    public byte[] AuthorizationCode { get; }
    public byte[] TransactionRrn { get; }
    public byte[] CardExpiryDate { get; }
    public byte[] TransactionDateTime { get; }
    public byte[] StanNumber { get; }
    public byte[] PurchaseAmount { get; }
    public byte[] PanNumber { get; }

    /// <summary>
    /// Produces a heading and fourteen labelled lines, each rendered by the ArrayToString
    /// extension; OutRespLen is not included. AppendLine uses Environment.NewLine, so line endings
    /// follow the platform.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();

        builder.AppendLine("Madaapi output buffers:");
        builder.AppendLine($"Version: {Version.ArrayToString()}");
        builder.AppendLine($"AdditionalAmount: {AdditionalAmount.ArrayToString()}");
        builder.AppendLine($"EcrReferenceNumber: {EcrReferenceNumber.ArrayToString()}");
        builder.AppendLine($"MerchantId: {MerchantId.ArrayToString()}");
        builder.AppendLine($"SchemeId: {SchemeId.ArrayToString()}");
        builder.AppendLine($"TerminalId: {TerminalId.ArrayToString()}");
        builder.AppendLine($"ResponseCode: {ResponseCode.ArrayToString()}");
        builder.AppendLine($"AuthorizationCode: {AuthorizationCode.ArrayToString()}");
        builder.AppendLine($"TransactionRrn: {TransactionRrn.ArrayToString()}");
        builder.AppendLine($"CardExpiryDate: {CardExpiryDate.ArrayToString()}");
        builder.AppendLine($"TransactionDateTime: {TransactionDateTime.ArrayToString()}");
        builder.AppendLine($"StanNumber: {StanNumber.ArrayToString()}");
        builder.AppendLine($"PurchaseAmount: {PurchaseAmount.ArrayToString()}");
        builder.AppendLine($"PanNumber: {MerchantId.ArrayToString()}");

        return builder.ToString();
    }
}
