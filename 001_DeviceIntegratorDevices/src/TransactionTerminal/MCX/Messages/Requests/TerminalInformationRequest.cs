/*
 * Builds the TermInfo request with two arguments in order, the cash register number and then the
 * terminal index, each written with width 1.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class TerminalInformationRequest : RequestBase
    {
        private readonly int _cashRegisterNumber;
        private readonly int _terminalIndex;

        public TerminalInformationRequest(int cashRegisterNumber, int terminalIndex) : base(FunctionIdentifiers.TermInfo)
        {
            _cashRegisterNumber = cashRegisterNumber;
            _terminalIndex = terminalIndex;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            var builder = factory.Create(identifier);
            builder.AddIntArgument(_cashRegisterNumber, 1);
            // The width stays 1 regardless of digit count, unlike ReadSingleTransactionRequest,
            // which sizes each argument to its digits.
            builder.AddIntArgument(_terminalIndex, 1);
            return builder.Build();
        }
    }
}
