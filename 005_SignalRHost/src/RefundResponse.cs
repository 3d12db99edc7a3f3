using DeviceIntegrator.Devices.TransactionTerminal;

namespace SignalRHost
{
    /// <summary>
    /// Refund service main response.
    /// Represents information related to terminal transaction completion.
    /// </summary>
    public sealed class RefundResponse : TransactionTerminalResponse
    {
        /// <summary>
        /// Takes every field from the terminal result through the base constructor and adds nothing
        /// of its own.
        /// </summary>
        public RefundResponse(ITransactionResult resultFromTerminal) : base(resultFromTerminal)
        {
        }
    }
}
