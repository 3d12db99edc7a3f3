/*
 * Pairs a transaction ID with a flag saying whether that transaction is valid.
 */
namespace SignalRHost.Dto;

public class TransactionTerminalTxStatusDto
{
    public string TransactionId { get; set; }

    public bool IsValid { get; set; }
}
