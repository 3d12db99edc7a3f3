/*
 * Turns the get-receipt reply into printable text. After the frame and API checks, the data string
 * is logged and passed through the ReceiptExtensions rewrites in a fixed order. The result is
 * returned with the ACK flag as success. Every rewrite except the reference one is a
 * case-insensitive string replacement.
 */
using NLog;
using FluentAssertions;
using System.Text.RegularExpressions;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;

using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;

public class MonerisReceiptParser : MonerisBaseParser
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    protected override MonerisUxResponse FormatResponse()
    {
        _frame[4].Should().Be(MonerisClassId.PpPos);
        _frame[6].Should().Be(MonerisApiId.GetReceipt);

        var receiptText = GetDataAsString();

        Logger.Info("Moneris UX301 receipt data: {Data}", receiptText);

        // Each step replaces every occurrence and leaves text with no match unchanged. Running the
        // chain twice on the same text would add the prefixes and asterisks a second time.
        receiptText = receiptText
            .RenameAmex()
            .CutOutTransactionHeader()
            .CutOutTerminalNumberFromReference()
            .AddAccountTypeForInteracFlash()
            .AddAdditionalCharactersToFooter()
            .FormatNotCompletedMessage();

        var receiptResponse = new MonerisReceiptResponse
        {
            IsSuccess = IsSuccess(),
            Receipt = receiptText
        };

        return receiptResponse;
    }
}

internal static class ReceiptExtensions
{
    public static string CutOutTerminalNumberFromReference(this string receipt)
    {
        // Removes one whitespace character and the digits after "REF#:". For example, "REF#:
        // 004512" becomes "REF#:". Without that whitespace, or with lowercase text, nothing is
        // removed, since this regex is case-sensitive.
        string pattern = @"REF#:\s(\d+)";
        return Regex.Replace(receipt, pattern, "REF#:");
    }

    public static string RenameAmex(this string receipt)
    {
        // Expands every occurrence, including ones inside longer words, since this is a plain
        // substring replacement.
        return receipt.Replace("AMEX", "AMERICAN EXPRESS", StringComparison.InvariantCultureIgnoreCase);
    }

    public static string AddAccountTypeForInteracFlash(this string receipt)
    {
        // Matches only when the label ends its line with CRLF, and inserts a "FLASH DEFAULT" line
        // directly after it.
        return receipt.Replace("INTERAC FLASH\r\n", "INTERAC FLASH\r\nFLASH DEFAULT\r\n", StringComparison.InvariantCultureIgnoreCase);
    }

    public static string CutOutTransactionHeader(this string receipt)
    {
        // Removes the English and French header titles but leaves their surrounding line breaks in
        // place.
        return receipt
            .Replace("TRANSACTION RECORD", "", StringComparison.InvariantCultureIgnoreCase)
            .Replace("RELEVEE DE TRANSACTION", "", StringComparison.InvariantCultureIgnoreCase);
    }

    public static string FormatNotCompletedMessage(this string receipt)
    {
        return receipt
            .Replace("NON COMPLETEE", "OPERATION NON COMPLETEE", StringComparison.InvariantCultureIgnoreCase)
            .Replace("NOT COMPLETED", "TRANSACTION NOT COMPLETED", StringComparison.InvariantCultureIgnoreCase);
    }

    public static string AddAdditionalCharactersToFooter(this string receipt)
    {
        return receipt
            .Replace("IMPORTANT - ", "\r\n-- IMPORTANT --\r\n", StringComparison.InvariantCultureIgnoreCase)
            .Replace("CUSTOMER COPY", "*** CUSTOMER COPY ***", StringComparison.InvariantCultureIgnoreCase)
            .Replace("COPIE DU CLIENT", "*** COPIE DU CLIENT ***", StringComparison.InvariantCultureIgnoreCase);
    }
}
