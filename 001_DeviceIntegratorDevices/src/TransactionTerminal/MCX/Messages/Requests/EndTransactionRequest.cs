/*
 * Builds a TrEnd request whose single argument is the cash register number, written with a fixed
 * width of 1 regardless of how many digits it has.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class EndTransactionRequest : RequestBase
    {
        private readonly int _cashRegisterNumber;

        public EndTransactionRequest(int cashRegisterNumber) : base(FunctionIdentifiers.TrEnd)
        {
            _cashRegisterNumber = cashRegisterNumber;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            var builder = factory.Create(identifier);
            builder.AddIntArgument(_cashRegisterNumber, 1);
            return builder.Build();
        }
    }
}
