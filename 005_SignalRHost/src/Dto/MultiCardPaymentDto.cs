/*
 * Card payment that spans several transactions, carrying a description, a user number and the list
 * of transaction ids.
 */
using System.Collections.Generic;

namespace SignalRHost.Dto
{
    public class MultiCardPaymentDto : ICardPayment, IMultipleTransactionPayment
    {
        public string PaymentDescription { get; set; }

        public string UserNumber { get; set; }

        public IList<string> TransactionIds { get; set; }
    }
}
