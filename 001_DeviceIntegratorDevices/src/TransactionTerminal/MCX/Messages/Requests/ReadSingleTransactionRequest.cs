/*
 * Builds the TrReconData request for one batch record, writing the cash register number and the
 * record index each with a width equal to its ASCII digit count.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.Validation;

using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Requests
{
    public sealed class ReadSingleTransactionRequest : RequestBase
    {
        /// <summary>
        /// Upper limits on those digit counts: 2 for the register number and 4 for the index, so
        /// non-negative values run up to 99 and 9999.
        /// </summary>
        private const int CashRegisterNumberMaxAllowedLength = 2;
        private const int TransactionIndexMaxAllowedLength = 4;

        private readonly int _cashRegisterNumber;
        private readonly int _transactionIndex;

        public ReadSingleTransactionRequest(int cashRegisterNumber, int transactionIndex) : base(FunctionIdentifiers.TrReconData)
        {
            _cashRegisterNumber = cashRegisterNumber;
            _transactionIndex = transactionIndex;
        }

        public override byte[] GetBytes(IRequestBuilderFactory factory)
        {
            // The width comes from the decimal text. For example, register 7 gives "7", one byte,
            // and index 123 gives "123", three bytes.
            var cashRegisterNumberLength = Encoding.ASCII.GetBytes(_cashRegisterNumber.ToString()).Length;
            ContractValidation.Equality.IsLowerOrEqualThan(cashRegisterNumberLength, CashRegisterNumberMaxAllowedLength, $"Cash register value excedeed max length, which is {CashRegisterNumberMaxAllowedLength} bytes (got {cashRegisterNumberLength}).");
            var transactionIndexLength = Encoding.ASCII.GetBytes(_transactionIndex.ToString()).Length;
            // An index of 12345 has five digits and fails this check; both checks run before the
            // builder is created.
            ContractValidation.Equality.IsLowerOrEqualThan(transactionIndexLength, TransactionIndexMaxAllowedLength, $"Transaction index value excedeed max length, which is {TransactionIndexMaxAllowedLength} bytes (got {transactionIndexLength}).");

            var builder = factory.Create(identifier);
            builder.AddIntArgument(_cashRegisterNumber, cashRegisterNumberLength);
            builder.AddIntArgument(_transactionIndex, transactionIndexLength);
            return builder.Build();
        }
    }
}
