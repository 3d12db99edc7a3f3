/*
 * Handler contract that maps a GetReceiptInfoRequest to the ReceiptInfoDto the facade returns.
 */
using SignalRHost.Base;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IGetReceiptInfoHandler
{
    ReceiptInfoDto Handle(GetReceiptInfoRequest input);
}
