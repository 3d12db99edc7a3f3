/*
 * Read-only view of a card payment's description and user number.
 */
namespace SignalRHost.Dto;

public interface ICardPayment
{
    string PaymentDescription { get; }

    string UserNumber { get; }
}
