/*
 * Builds a TrReconInfo request whose only argument is the cash register number, written with width
 * 1.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class BatchSummaryReadRequest : RequestBase
    {
        private readonly int _cashRegisterNumber;

        public BatchSummaryReadRequest(int cashRegisterNumber) : base(FunctionIdentifiers.TrReconInfo)
        {
            _cashRegisterNumber = cashRegisterNumber;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            var builder = factory.Create(identifier);
            // The width is fixed at 1 whatever the number's digit count, unlike
            // ReadSingleTransactionRequest, which passes the digit count here.
            builder.AddIntArgument(_cashRegisterNumber, 1);
            return builder.Build();
        }
    }
}
