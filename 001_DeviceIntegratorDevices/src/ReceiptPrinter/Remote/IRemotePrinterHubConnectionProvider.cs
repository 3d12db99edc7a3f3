/*
 * Supplies a SignalR HubConnection asynchronously, while the provider itself is disposed
 * synchronously through IDisposable.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote
{
    public interface IRemotePrinterHubConnectionProvider : IDisposable
    {
        Task<HubConnection> GetHubConnectionAsync();
    }
}
