/*
 * Fluent helper that sets the transaction id in place and returns the same instance.
 */
namespace SignalRHost;

public static class CardPaymentDtoExExtensions
{
    public static CardPaymentDtoEx For(this CardPaymentDtoEx @this, string transactionId)
    {
        @this.TransactionId = transactionId;
        return @this;
    }
}
