/*
 * Outgoing sale message. It holds a reference, the Sale transaction type, a decimal amount and an
 * end-of-message marker of zero, each tagged with its serializer parameter number. Values are set
 * once in the constructor and cannot be changed from outside.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;

[WorldPaySerializable]
public sealed class TransactionRequest
{
    [ParameterNumber(Parameter.TransactionReference)]
    public string TransactionReference { get; private set; }

    [ParameterNumber(Parameter.TransactionType)]
    public TransactionType TransactionType { get; private set; }

    [ParameterNumber(Parameter.Amount)]
    public decimal Amount { get; private set; }

    [ParameterNumber(Parameter.EndOfMessage)]
    public int EndOfMessage { get; private set; }

    public TransactionRequest(string transactionReference, decimal amount)
    {
        TransactionReference = transactionReference;

        // The amount is stored as given, with no rounding or range check, and the type is always
        // Sale.
        Amount = amount;

        TransactionType = TransactionType.Sale;

        EndOfMessage = 0;
    }

    public override string ToString()
    {
        return $"TransactionRequest values: \r\n{this.PropertiesToString()}";
    }
}
