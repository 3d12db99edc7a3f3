/*
 * Handler contract that returns a receipt's additional data as key-value pairs for a request.
 */
using DeviceIntegrator.Infrastructure;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IGetReceiptAdditionalDataHandler
{
    ICollection<KeyValueStruct> Handle(GetReceiptAdditionalDataRequest request);
}
