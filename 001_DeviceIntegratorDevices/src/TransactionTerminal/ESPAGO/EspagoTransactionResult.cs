/*
 * Holds the outcome of one Espago payment: the payment GUID, whether the payment was confirmed
 * valid, and the amount it collected. The validity flag also sets TransactionStatusOut, which is
 * Authorised when true and NotAuthorised when false. CreditCardInfo is always an empty optional,
 * so no card details are passed on from this flow.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
  public class EspagoTransactionResult : ITransactionResult
  {
    private readonly string _espagoPaymentNumber;
    private readonly bool _isValid;

    public EspagoTransactionResult(string espagoPaymentNumber, bool isValid, decimal collectedAmount)
    {
      CreditCardInfo = new None<CreditCardInfo>();
      _espagoPaymentNumber = espagoPaymentNumber;
      _isValid = isValid;
      CollectedAmount = collectedAmount;
      TransactionStatusOut = isValid ? TransactionStatusOut.Authorised : TransactionStatusOut.NotAuthorised;
    }

    public string GetPaymentNumber()
    {
      return _espagoPaymentNumber;
    }

    public bool VerifyIsSuccess()
    {
      return _isValid;
    }

    public decimal CollectedAmount { get; }

    public TransactionStatusOut TransactionStatusOut { get; }
    public IOptional<CreditCardInfo> CreditCardInfo { get; }
    public TerminalReceipt TerminalReceipt { get; }
  }
}
