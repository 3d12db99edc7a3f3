using DeviceIntegrator.Devices.TransactionTerminal;

namespace SignalRHost
{
    /// <summary>
    /// Card payment service main response.
    /// Represents information related to terminal transaction completion.
    /// </summary>
    public sealed class CardPaymentResponse : TransactionTerminalResponse
    {
        /// <summary>
        /// Private so that callers must go through Empty to get a response built only from a
        /// status.
        /// </summary>
        private CardPaymentResponse(TransactionStatusOut status) : base(status)
        {
        }

        public CardPaymentResponse(ITransactionResult resultFromTerminal) : base(resultFromTerminal)
        {
        }

        /// <summary>
        /// Makes a response with only a status and success flag, for use when no terminal result
        /// exists.
        /// </summary>
        public static CardPaymentResponse Empty(TransactionStatusOut status)
        {
            return new CardPaymentResponse(status);
        }
    }
}
