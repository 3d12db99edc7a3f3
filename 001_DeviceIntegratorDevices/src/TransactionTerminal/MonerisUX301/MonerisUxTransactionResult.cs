/*
 * Adapts a MonerisTransactionResponse to ITransactionResult. The amount, payment number, success
 * flag and receipt text are passed through. The two-character status code is mapped to
 * TransactionStatusOut. Card information is present unless both the masked PAN and the card name
 * are empty.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301
{
    public class MonerisUxTransactionResult : ITransactionResult
    {
        private readonly MonerisTransactionResponse _response;

        public MonerisUxTransactionResult(MonerisTransactionResponse response)
        {
            _response = response;
        }

        public decimal CollectedAmount => _response.Amount;
        /// <summary>
        /// The match is exact string comparison; any other code, for example "04", maps to Unknown.
        /// </summary>
        public TransactionStatusOut TransactionStatusOut => _response.StatusCode switch
            {
                "01" => TransactionStatusOut.Authorised,
                "02" => TransactionStatusOut.NotAuthorised,
                "05" => TransactionStatusOut.Cancelled,
                "03" => TransactionStatusOut.Uncomplete,
                "08" => TransactionStatusOut.ConnectionFailure,
                _    => TransactionStatusOut.Unknown,
            };

        public string GetPaymentNumber()
        {
            return _response.TransactionNumber;
        }

        public bool VerifyIsSuccess()
        {
            return _response.IsSuccess;
        }

        /// <summary>
        /// One non-empty field is enough, so a card name with no masked PAN still yields Some.
        /// </summary>
        public IOptional<CreditCardInfo> CreditCardInfo =>
            string.IsNullOrEmpty(_response.MaskedPan) && string.IsNullOrEmpty(_response.CardName)
                ? new None<CreditCardInfo>()
                : new Some<CreditCardInfo>(new CreditCardInfo(_response.CardName, _response.MaskedPan));

        public TerminalReceipt TerminalReceipt => new TerminalReceipt
        {
            ReceiptAsString = _response.Receipt
        };
    }
}
