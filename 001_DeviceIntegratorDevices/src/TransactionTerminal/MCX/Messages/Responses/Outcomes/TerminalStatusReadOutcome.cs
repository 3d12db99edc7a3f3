/*
 * Describes a terminal status reading: the transaction status, and, when a prompt is active, the
 * prompt's sequence number, allowed input length range, an allowed-character code, which special
 * characters are allowed and a message text. Three constructors set increasing detail: code only,
 * code plus status, or the full prompt description. Fields a constructor does not set keep their
 * defaults: zero, '\0', SpecialCharacterState.None or null.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes
{
    public sealed class TerminalStatusReadOutcome : StatusOutcome
    {
        public TransactionStatus TransactionStatus { get; private set; }
        public long SequentialNumberOfPrompt { get; private set; }
        public int MinimalNumberOfCharacters { get; private set; }
        public int MaxNumberOfCharacters { get; private set; }
        public char AllowedCharacters { get; private set; }
        public SpecialCharacterState AllowedSpecialCharacters { get; private set; }
        public string Message { get; private set; }

        public TerminalStatusReadOutcome(FunctionIdentifiers function, ResponseCode returnCode) : base(function, returnCode)
        {
        }

        public TerminalStatusReadOutcome(FunctionIdentifiers function, ResponseCode returnCode, TransactionStatus transactionStatus, long sequentialNumberOfPrompt, int minimalNumberOfCharacters, int maxNumberOfCharacters, char allowedCharacters, SpecialCharacterState allowedSpecialCharacters, string message) : base(function, returnCode)
        {
            TransactionStatus = transactionStatus;
            SequentialNumberOfPrompt = sequentialNumberOfPrompt;
            MinimalNumberOfCharacters = minimalNumberOfCharacters;
            MaxNumberOfCharacters = maxNumberOfCharacters;
            AllowedCharacters = allowedCharacters;
            AllowedSpecialCharacters = allowedSpecialCharacters;
            Message = message;
        }

        /// <summary>
        /// Chains to the two-argument constructor and then sets only the status, so every prompt
        /// field keeps its default.
        /// </summary>
        public TerminalStatusReadOutcome(FunctionIdentifiers function, ResponseCode returnCode, TransactionStatus transactionStatus) : this(function, returnCode)
        {
            TransactionStatus = transactionStatus;
        }

        /// <summary>
        /// The status response fills this with Enum.Parse, which accepts a member name or its
        /// number (0 to 3 in declared order), so renaming or reordering members changes how replies
        /// map; None is also the fallback when the field is missing.
        /// </summary>
        public enum SpecialCharacterState
        {
            None,
            OnlyOk,
            OnlyStop,
            OkAndStop
        }
    }
}
