/*
 * Input for one payment: the amount, the related request ids, an optional description and user
 * number, and a card tokenization flag that defaults to false.
 */
using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class TransactionDto
    {
        public TransactionDto(IList<string> paymentRequestTransactionIds,
                      decimal amount, IOptional<string> description = null,
                      IOptional<string> userNumber = null)
        {
            Amount = amount;
            // Null optionals are replaced with None, so Description and UserNumber are never null.
            // The id list is stored as passed and may be null.
            Description = description ?? Optional<string>.None();
            UserNumber = userNumber ?? Optional<string>.None();
            TransactionIds = paymentRequestTransactionIds;
        }

        public IList<string> TransactionIds { get; set; }
        public decimal Amount { get; }
        public IOptional<string> Description { get; }
        public IOptional<string> UserNumber { get; }
        public bool TokenizeCreditCard { get; set; }
    }
}
