/*
 * Outgoing refund message. It holds a reference, the Returns transaction type, a decimal amount
 * and an end-of-message marker of zero, each tagged with its serializer parameter number. Values
 * are assigned once in the constructor and have private setters.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;

[WorldPaySerializable]
public sealed class RefundRequest
{
    [ParameterNumber(Parameter.TransactionReference)]
    public string TransactionReference { get; private set; }

    [ParameterNumber(Parameter.TransactionType)]
    public TransactionType TransactionType { get; private set; }

    [ParameterNumber(Parameter.Amount)]
    public decimal Amount { get; private set; }

    [ParameterNumber(Parameter.EndOfMessage)]
    public int EndOfMessage { get; private set; }

    public RefundRequest(string transactionReference, decimal amount)
    {
        TransactionReference = transactionReference;

        Amount = amount;

        // The type is fixed to Returns; callers choose only the reference and the amount.
        TransactionType = TransactionType.Returns;

        EndOfMessage = 0;
    }

    public override string ToString()
    {
        return $"RefundRequest values: \r\n{this.PropertiesToString()}";
    }
}
