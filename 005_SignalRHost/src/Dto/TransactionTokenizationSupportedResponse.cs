/*
 * Immutable answer telling a client whether transaction tokenization is supported, set once
 * through the constructor.
 */
namespace SignalRHost.Dto;

public class TransactionTokenizationSupportedResponse
{
    public bool IsTransactionTokenizationSupported { get; }

    public TransactionTokenizationSupportedResponse(bool isTokenizationSupported) => IsTransactionTokenizationSupported = isTokenizationSupported;
}
