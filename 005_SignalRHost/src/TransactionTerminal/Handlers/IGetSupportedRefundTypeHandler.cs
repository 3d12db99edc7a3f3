/*
 * Handler contract that returns which refund types the terminal supports, taking no input.
 */
using SignalRHost.Dto;

namespace SignalRHost.TransactionTerminal.Handlers;

public interface IGetSupportedRefundTypeHandler
{
    TransactionTerminalSupportedRefundResponse Handle();
}
