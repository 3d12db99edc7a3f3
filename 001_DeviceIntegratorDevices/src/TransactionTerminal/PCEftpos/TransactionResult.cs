/*
 * Wraps a decoded transaction reply as an ITransactionResult, deriving the collected amount,
 * authorisation status, payment number and optional card details from its fields.
 */
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos;

public class TransactionResult : ITransactionResult
{
    private readonly TransactionResponse _response;
    /// <summary>
    /// Amounts arrive as hundredths: "000001250" parses to 1250, and multiplying by 0.01 gives
    /// 12.50.
    /// </summary>
    private static readonly decimal CASH_MULTIPLIER = 0.01M;

    public decimal CollectedAmount { get; }

    public TransactionStatusOut TransactionStatusOut
    {
        get
        {
            // IsValid requires SuccessFlag "1"; anything else, including null, maps to
            // NotAuthorised.
            if (_response.IsValid)
            {
                return TransactionStatusOut.Authorised;
            }

            return TransactionStatusOut.NotAuthorised;
        }
    }

    public string GetPaymentNumber() => _response.TxnReference;

    public TransactionResult(TransactionResponse response)
    {
        // A non-numeric or null purchase amount leaves CollectedAmount at 0.
        if (int.TryParse(response.AmountPurchase, out int resultAmount))
        {
            CollectedAmount = resultAmount * CASH_MULTIPLIER;
        }

        _response = response;
    }


    public bool VerifyIsSuccess() => TransactionStatusOut == TransactionStatusOut.Authorised;
    public IOptional<CreditCardInfo> CreditCardInfo
    {
        get
        {
            // A blank PAN yields None; otherwise the card type and PAN are trimmed of fixed-width
            // padding.
            if (string.IsNullOrWhiteSpace(_response.Pan))
            {
                return Optional<CreditCardInfo>.None();
            }

            return Optional<CreditCardInfo>.Some(new CreditCardInfo(_response.CardType.Trim(), _response.Pan.Trim()));
        }
    }

    public TerminalReceipt TerminalReceipt { get; }
}
