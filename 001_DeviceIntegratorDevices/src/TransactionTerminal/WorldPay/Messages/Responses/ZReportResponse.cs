/*
 * Holds the settlement (Z report) reply: the terminal identifier, batch number and report text,
 * and the sale and refund totals as amounts and counts. Each field is tagged with its deserializer
 * parameter number. There is a private parameterless constructor and a public one taking all
 * twelve fields. ToString adds a header to the PropertiesToString output, and the daily settlement
 * handler writes that text to the log.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;

[WorldPaySerializable]
public sealed class ZReportResponse
{
    [ParameterNumber(Parameter.PosEntryMode)]
    public PosEntryMode PosEntryMode { get; private set; }

    [ParameterNumber(Parameter.TransactionType)]
    public TransactionType TransactionType { get; private set; }

    [ParameterNumber(Parameter.TID)]
    public string TID { get; private set; }

    [ParameterNumber(Parameter.CardType)]
    public int CardType { get; private set; }

    /// <summary>
    /// The totals are decimal here, while TransactionResponse.TotalAmount is an int.
    /// </summary>
    [ParameterNumber(Parameter.TotalRefundAmount)]
    public decimal TotalRefundAmount { get; private set; }

    [ParameterNumber(Parameter.TotalSaleAmount)]
    public decimal TotalSaleAmount { get; private set; }

    /// <summary>
    /// Counts are ints kept beside the decimal totals; nothing here ties a count to its matching
    /// amount.
    /// </summary>
    [ParameterNumber(Parameter.TotalRefundCount)]
    public int TotalRefundCount { get; private set; }

    [ParameterNumber(Parameter.TotalSaleCount)]
    public int TotalSaleCount { get; private set; }

    [ParameterNumber(Parameter.BatchNumber)]
    public int BatchNumber { get; private set; }

    /// <summary>
    /// The batch report is kept as one raw string, with no parsing into lines or fields.
    /// </summary>
    [ParameterNumber(Parameter.BatchReport)]
    public string BatchReport { get; private set; }

    [ParameterNumber(Parameter.TranasactionReference)]
    public string TranasactionReference { get; private set; }

    [ParameterNumber(Parameter.EndOfMessage)]
    public int EndOfMessage { get; private set; }

    /// <summary>
    /// Leaves every property at its default value until the properties are assigned.
    /// </summary>
    private ZReportResponse() { }

    /// <summary>
    /// Parameters follow declaration order: refund amount, sale amount, refund count, sale count.
    /// Swapping the two decimals or the adjacent ints still compiles but mixes up sales and
    /// refunds.
    /// </summary>
    public ZReportResponse(PosEntryMode posEntryMode,
        TransactionType transactionType,
        string tid,
        int cardType,
        decimal totalRefundAmount,
        decimal totalSaleAmount,
        int totalRefundCount,
        int totalSaleCount,
        int batchNumber,
        string batchReport,
        string tranasactionReference,
        int endOfMessage)
    {
        PosEntryMode = posEntryMode;

        TransactionType = transactionType;

        TID = tid;

        CardType = cardType;

        TotalRefundAmount = totalRefundAmount;

        TotalSaleAmount = totalSaleAmount;

        TotalRefundCount = totalRefundCount;

        TotalSaleCount = totalSaleCount;

        BatchNumber = batchNumber;

        BatchReport = batchReport;

        TranasactionReference = tranasactionReference;

        EndOfMessage = endOfMessage;
    }

    /// <summary>
    /// Used by the daily settlement handler to log the whole reply after the settlement run.
    /// </summary>
    public override string ToString()
    {
        return $"ZReportResponse values: \r\n{this.PropertiesToString()}";
    }
}
