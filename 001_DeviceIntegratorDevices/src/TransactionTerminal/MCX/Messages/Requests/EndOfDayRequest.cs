/*
 * Builds an end-of-day request under the same TrBegin function a purchase uses. Only the
 * transaction type argument, EndOfDay instead of Purchase, tells the two apart.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class EndOfDayRequest : RequestBase
    {
        private readonly int _cashRegisterNumber;

        public EndOfDayRequest(int cashRegisterNumber) : base(FunctionIdentifiers.TrBegin)
        {
            _cashRegisterNumber = cashRegisterNumber;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            var builder = factory.Create(identifier);
            builder.AddIntArgument(_cashRegisterNumber, 1);
            // Unlike in PurchaseRequest, no amount, empty argument or TLV tags follow the type.
            builder.AddIntArgument(TransactionTypeId.EndOfDay.ToInt(), 1);
            return builder.Build();
        }
    }
}
