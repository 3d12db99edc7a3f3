/*
 * Holds the terminal's reply to a status check: a transaction result under parameter 3 and an end
 * marker under parameter 99. WorldPayDeserializer fills it through the private constructor, and
 * the public constructor sets both values directly.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;

[WorldPaySerializable]
public sealed class CheckStatusResponse
{
    [ParameterNumber(3)]
    public TransactionResult TransactionResult { get; private set; }
        
    [ParameterNumber(99)]
    public int EndOfMessage { get; private set; }

    private CheckStatusResponse()
    {
            
    }

    public CheckStatusResponse(TransactionResult transactionResult)
    {
        TransactionResult = transactionResult;
        EndOfMessage = 0;
    }

    public override string ToString()
    {
        return $"CheckStatusResponse values \r\n{this.PropertiesToString()}";
    }
}
