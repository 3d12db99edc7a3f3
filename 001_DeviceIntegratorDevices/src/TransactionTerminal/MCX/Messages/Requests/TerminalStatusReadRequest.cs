/*
 * Builds the TrStatus request, whose only argument is the cash register number written with width
 * 1.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class TerminalStatusReadRequest : RequestBase
    {
        private readonly int _cashRegisterNumber;

        public TerminalStatusReadRequest(int cashRegisterNumber) : base(FunctionIdentifiers.TrStatus)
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
