/*
 * Outgoing check-status message for the terminal. It holds a reference, the CheckStatus
 * transaction type and an end-of-message marker of zero, each tagged with the parameter number the
 * WorldPay serializer uses.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;

[WorldPaySerializable]
public sealed class CheckStatusRequest
{
    [ParameterNumber(Parameter.TransactionReference)]
    public string TransactionReference { get; private set; }

    [ParameterNumber(Parameter.TransactionType)]
    public TransactionType TransactionType { get; private set; }

    [ParameterNumber(Parameter.EndOfMessage)]
    public int EndOfMessage { get; private set; }

    public CheckStatusRequest(string transactionReference)
    {
        TransactionReference = transactionReference;

        TransactionType = TransactionType.CheckStatus;

        // Setters are private and only the constructor assigns them, so the marker stays zero and
        // the type stays CheckStatus.
        EndOfMessage = 0;
    }

    public override string ToString()
    {
        return $"CheckStatusRequest values: \r\n{this.PropertiesToString()}";
    }
}
