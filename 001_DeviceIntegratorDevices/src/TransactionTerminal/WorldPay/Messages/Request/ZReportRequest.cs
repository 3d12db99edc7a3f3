/*
 * Outgoing settlement message. It holds a reference, the ZReport transaction type, an amount and
 * an end-of-message marker, each tagged with its serializer parameter number. The constructor
 * takes only the reference and fixes every other field.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;

[WorldPaySerializable]
public sealed class ZReportRequest
{
    [ParameterNumber(Parameter.TransactionReference)]
    public string TransactionReference { get; private set; }

    [ParameterNumber(Parameter.TransactionType)]
    public TransactionType TransactionType { get; private set; }

    /// <summary>
    /// Unlike the decimal Amount in the sale and refund messages, this one is an int, and the
    /// constructor always sets it to zero.
    /// </summary>
    [ParameterNumber(Parameter.Amount)]
    public int Amount { get; private set; }

    [ParameterNumber(Parameter.EndOfMessage)]
    public int EndOfMessage { get; private set; }

    public ZReportRequest(string transactionReference)
    {
        TransactionReference = transactionReference;

        TransactionType = TransactionType.ZReport;

        Amount = 0;

        EndOfMessage = 0;
    }

    public override string ToString()
    {
        return $"ZReportRequest values: \r\n{this.PropertiesToString()}";
    }
}
