/*
 * Payment contracts for single and multiple transaction IDs, plus a multi-transaction card payment
 * DTO that adds an amount and a one-line log text.
 */
namespace SignalRHost.Dto;

using System.Collections.Generic;
using System.Linq;

public interface IMultipleTransactionPayment
{
    IList<string> TransactionIds { get; }
}

public interface ISingleTransactionPayment
{
    string TransactionId { get; }
}

public class MultiCardPaymentDtoEx : MultiCardPaymentDto, ICardPaymentEx
{
    public decimal Amount { get; set; }

    /// <summary>
    /// Joins the transaction IDs with commas; for example, IDs A and B appear as A,B.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(PaymentDescription)}: {PaymentDescription} || {nameof(TransactionIds)} : {string.Join(",", TransactionIds)} || {nameof(UserNumber)} : {UserNumber} || {nameof(Amount)} : {Amount}";
    }
}

public interface ICardPaymentEx : ICardPayment
{
    decimal Amount { get; }
}
