/*
 * A connection invoked by method name with one argument object, and disposed asynchronously.
 */
using System;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote
{
    public interface IRemotePrinterConnection : IAsyncDisposable
    {
        T Invoke<T>(string method, object args);
    }
}
