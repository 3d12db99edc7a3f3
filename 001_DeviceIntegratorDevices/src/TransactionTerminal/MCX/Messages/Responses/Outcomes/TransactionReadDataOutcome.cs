/*
 * Holds the outcome of reading one transaction: its type, result code, number and parsed details,
 * together with the function and return code of the base status outcome. The short constructor
 * leaves Details null, and ToString handles that case.
 */
using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes
{
    public sealed class TransactionReadDataOutcome : StatusOutcome
    {
        public TransactionTypeId TransactionTypeId { get; private set; }
        public TransactionResultCode TransactionResultCode { get; private set; }
        public long TransactionNumber { get; private set; }
        public TransactionDetails Details { get; private set; }
        public TransactionReadDataOutcome(FunctionIdentifiers function, ResponseCode returnCode) : base(function, returnCode)
        {
        }

        public TransactionReadDataOutcome(FunctionIdentifiers function, ResponseCode returnCode, TransactionTypeId transactionTypeId, TransactionResultCode transactionResultCode, long transactionNumber, TransactionDetails details) : base(function, returnCode)
        {
            TransactionTypeId = transactionTypeId;
            TransactionResultCode = transactionResultCode;
            TransactionNumber = transactionNumber;
            Details = details;
        }

        /// <summary>
        /// Builds a multi-line summary of the result code, the number and the details, leaving out
        /// the type id. When Details is null, AppendLine(null) adds only an empty line.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine($"TransactionResultCode = {TransactionResultCode}");
            sb.AppendLine($"TransactionNumber = {TransactionNumber}");
            sb.AppendLine(Details?.ToString());

            return sb.ToString();
        }
    }
}
