/*
 * Builds the TrBegin purchase request in a fixed order: cash register number, Purchase type, the
 * amount in hundredths as a decimal string, an empty argument, then each additional TLV tag in the
 * order given.
 */
using System.Collections.Generic;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class PurchaseRequest : RequestBase
    {
        private const int CASH_MULTIPILER = 100;

        private readonly int _cashRegisterNumber;
        private readonly decimal _amount;
        private readonly IEnumerable<TlvTag> _additionalData;

        public PurchaseRequest(int cashRegisterNumber, decimal amount, IEnumerable<TlvTag> additionalData) : base(FunctionIdentifiers.TrBegin)
        {
            _cashRegisterNumber = cashRegisterNumber;
            _amount = amount;
            _additionalData = additionalData;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            var builder = factory.Create(identifier);
            builder.AddIntArgument(_cashRegisterNumber, 1);
            builder.AddIntArgument(TransactionTypeId.Purchase.ToInt(), 1);
            // Multiplying by 100 and casting truncates toward zero, so 12.50 becomes 1250 and
            // 12.345 becomes 1234. An amount whose hundredths exceed the int range makes the
            // decimal-to-int cast throw OverflowException.
            builder.AddStringArgumentAsByteArray(((int)(_amount * CASH_MULTIPILER)).ToString());
            builder.AddEmpty();

            // A null additionalData throws here, while an empty sequence adds no tags.
            foreach (var tag in _additionalData)
            {
                builder.AddTlvTag(tag);
            }

            return builder.Build();
        }
    }
}
