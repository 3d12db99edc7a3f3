/*
 * Settable payment data: description, transaction id and user number, serving both payment
 * interfaces.
 */
using SignalRHost.Dto;

namespace SignalRHost
{
    public class CardPaymentDto : ICardPayment, ISingleTransactionPayment
    {
        public string PaymentDescription { set; get; }

        public string TransactionId { set; get; }

        public string UserNumber { set; get; }
    }
}
