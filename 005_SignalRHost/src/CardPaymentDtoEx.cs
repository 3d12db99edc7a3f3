/*
 * Extends the basic card payment data with an amount, a tokenization flag and an obsolete user id,
 * and renders a one-line text form.
 */
using System;
using SignalRHost.Dto;

namespace SignalRHost;

public sealed class CardPaymentDtoEx: CardPaymentDto, ICardPaymentEx
{
    public decimal Amount { set; get; }

    /// <summary>
    /// <see cref="Dto.ICardPayment.PaymentDescription"/>
    /// </summary>
    [Obsolete]
    public long? UserId { set; get; }
    public bool ShouldTokenize { set; get; }

    /// <summary>
    /// Leaves out UserId and ShouldTokenize.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(PaymentDescription)}: {PaymentDescription} || {nameof(TransactionId)} : {TransactionId}" +
               $" || {nameof(UserNumber)} : {UserNumber} || {nameof(Amount)} : {Amount}";
    }
}
