/*
 * Immutable terminal result shared by payment and refund responses. One constructor takes only a
 * status and leaves amount, card data, receipt and tokenization at their defaults; the other
 * copies everything from a terminal result, turning absent card info into empty strings and
 * building a tokenization response only when a token result exists.
 */
using DeviceIntegrator.Devices.TransactionTerminal;
using SignalRHost.Dto;

namespace SignalRHost
{
    /// <summary>
    /// Terminal transaction completion status, data should be returned by <see cref="ITransactionTerminal"/>
    /// </summary>
    public abstract class TransactionTerminalResponse
    {
        /// <summary>
        /// Used by CardPaymentResponse.Empty; IsSuccess is true only for Authorised, so any other
        /// status gives false, while CollectedAmount stays 0 and the strings stay null.
        /// </summary>
        protected TransactionTerminalResponse(TransactionStatusOut status)
        {
            TransactionStatus = status;
            IsSuccess = status == TransactionStatusOut.Authorised;
        }

        /// <summary>
        /// resultFromTerminal is dereferenced at once, so it must not be null; success comes from
        /// VerifyIsSuccess, not from comparing the status.
        /// </summary>
        protected TransactionTerminalResponse(ITransactionResult resultFromTerminal)
        {
            CollectedAmount = resultFromTerminal.CollectedAmount;
            PaymentNumber = resultFromTerminal.GetPaymentNumber();
            TransactionStatus = resultFromTerminal.TransactionStatusOut;
            IsSuccess = resultFromTerminal.VerifyIsSuccess();
            // With no card info both card strings are empty, unlike the null they keep in the
            // status-only constructor.
            CreditCardName = resultFromTerminal.CreditCardInfo.HasValue
                ? resultFromTerminal.CreditCardInfo.Value.ProviderName
                : string.Empty;
            CreditCardNumber = resultFromTerminal.CreditCardInfo.HasValue
                ? resultFromTerminal.CreditCardInfo.Value.PublicNumber
                : string.Empty;

            TerminalReceipt = resultFromTerminal.TerminalReceipt;

            // Both checks are needed: the card info must exist and carry a non-null token result,
            // otherwise TokenizationResponse stays null.
            if (resultFromTerminal.CreditCardInfo.HasValue && resultFromTerminal.CreditCardInfo.Value.TokenizationResult != null)
            {
                TransactionTokenizationResult tokenizationResult = resultFromTerminal.CreditCardInfo.Value.TokenizationResult;

                TokenizationResponse = new CardTerminalTokenizationResponse()
                {
                    Token = tokenizationResult.Token,
                    CardBrand = tokenizationResult.CardBrand,
                    CardPan = tokenizationResult.CardPan,
                    CardExpiryMonth = tokenizationResult.CardExpiryMonth,
                    CardExpiryYear = tokenizationResult.CardExpiryYear,
                    CardScheme = tokenizationResult.CardScheme,
                };
            }
        }

        /// <summary> 
        /// Collected Amount in PLN
        /// </summary>
        public decimal CollectedAmount { get; }

        public string PaymentNumber { get; }

        /// <summary>
        /// Terminal status result.
        /// </summary>
        public TransactionStatusOut TransactionStatus { get; }

        public string CreditCardName { get; }

        public string CreditCardNumber { get; }

        /// <summary>
        /// Transaction is processed successfully.
        /// </summary>
        public bool IsSuccess { get; }

        /// <summary>
        /// Response from CC provider, when request for tokenization.
        /// </summary>
        public CardTerminalTokenizationResponse TokenizationResponse { get; }

        /// <summary>
        /// Response from CC provider, Terminal Transaction Receipt
        /// </summary>
        public TerminalReceipt TerminalReceipt { get; }
    }
}
