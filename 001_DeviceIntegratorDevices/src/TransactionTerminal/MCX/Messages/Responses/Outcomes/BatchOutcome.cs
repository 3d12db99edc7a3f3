/*
 * Carries the result of a batch response: the function and return code held by the base status
 * outcome, plus batch totals, identifiers, date and time text and a printing indicator. Every
 * property has a private setter and is set only by a constructor, so an instance cannot change
 * once built. The two-argument constructor leaves all batch fields at their defaults, zero for the
 * numbers and null for the strings.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes
{
    public sealed class BatchOutcome : StatusOutcome
    {
        public long Amount { get; private set; }
        public long BatchTransactionCount { get; private set; }
        public long BatchStatus { get; private set; }
        public long AcquierIdenfifier { get; private set; }
        public long BatchNumber { get; private set; }
        public string Date { get; private set; }
        public string Time { get; private set; }
        public int TerminalPrintingIndicator { get; private set; }
        public string TerminalIdentifier { get; private set; }
        public long ActivationSequenceNumber { get; private set; }
        public long CashierIdentifier { get; private set; }

        public BatchOutcome(FunctionIdentifiers function, ResponseCode returnCode) : base(function, returnCode)
        {
        }

        /// <summary>
        /// Copies each argument into its property one for one, with no checks or conversions, so
        /// Date and Time stay exactly as the text that was passed in.
        /// </summary>
        public BatchOutcome(FunctionIdentifiers function, ResponseCode returnCode, long amount, long batchTransactionCount, long batchStatus, long acquierIdenfifier, long batchNumber, string date, string time,  int terminalPrintingIndicator, string terminalIdentifier, long activationSequenceNumber, long cashierIdentifier) : base(function, returnCode)
        {
            Amount = amount;
            BatchTransactionCount = batchTransactionCount;
            BatchStatus = batchStatus;
            AcquierIdenfifier = acquierIdenfifier;
            BatchNumber = batchNumber;
            Date = date;
            Time = time;
            TerminalPrintingIndicator = terminalPrintingIndicator;
            TerminalIdentifier = terminalIdentifier;
            ActivationSequenceNumber = activationSequenceNumber;
            CashierIdentifier = cashierIdentifier;
        }

      
    }
}
