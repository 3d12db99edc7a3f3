/*
 * Parses the purchase reply into a MonerisTransactionResponse. The data string is split on the
 * ASCII file-separator character into fields, each identified by a two-character prefix. From
 * these fields come the approval flag, transaction number, masked card number, card name and
 * amount. The status code comes from the first segment.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;

using System;

using NLog;

using FluentAssertions;

using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;

public class MonerisTransactionParser : MonerisBaseParser
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    protected override MonerisUxResponse FormatResponse()
    {
        _frame[4].Should().Be(MonerisClassId.PpPos);
        _frame[6].Should().Be(MonerisApiId.PpPosInfo);
        _frame[DATA_POSITION].Should().Be(MonerisTagId.Purchase);

        var transactionData = GetDataAsString();
        Logger.Info("Moneris UX301 transaction data: {Data}", transactionData);

        var splitData = transactionData.Split('\u001C');

        // Approved only when field 32 equals "A". If field 32 is absent, GetFieldValue returns
        // null and this call throws, which Parse wraps.
        var isSuccess = GetFieldValue("32", splitData).Equals("A", StringComparison.CurrentCultureIgnoreCase);

        var transactionNumber = GetFieldValue("09", splitData);
        var cardNumber = GetFieldValue("05", splitData);
        var cardName = GetFieldValue("13", splitData);
        
        // Field 03 holds the amount in hundredths; for example, "1250" becomes 12.50. A missing or
        // unparsable value leaves amount at 0.
        int.TryParse(GetFieldValue("03", splitData), out var amount);

        // The first segment begins with the tag byte asserted above, so characters 1 and 2 are the
        // status code. For example, "01" maps to completed successfully.
        var statusCode = splitData[0].Substring(1, 2);
        var response = new MonerisTransactionResponse
        {
            IsSuccess = IsSuccess() && isSuccess,
            Amount = (decimal)(amount * 0.01),
            CardName = cardName,
            MaskedPan = cardNumber,
            TransactionNumber = transactionNumber,
            StatusCode = statusCode,
            StatusDescription = GetTransactionStatus(statusCode)
        };

        return response;
    }

    private string GetFieldValue(string fieldId, string[] data)
    {
        foreach (var dataLine in data)
        {
            // The first field whose text starts with the id wins, and the returned value is
            // everything after the two-character id.
            if (dataLine.StartsWith(fieldId))
            {
                return dataLine.Substring(2, dataLine.Length - 2);
            }
        }

        return null;
    }

    private string GetTransactionStatus(string status)
    {
        switch (status)
        {
            case "01":
                return "Transaction completed successfully";
            case "02":
                return "Transaction was declined or not completed";
            case "03":
                return "Not completed";
            case "04":
                return "Card not supported";
            case "05":
                return "Transaction cancelled by the user";
            case "06":
                return "CA (Certificate Authority) verification failed";
            case "07":
                return "Transaction reversed";
            case "08":
                return "Host connection error";
            default:
                return "Unknown status";
        }
    }
}
