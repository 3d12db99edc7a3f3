/*
 * Turns named method calls into SignalR hub invocations on the remote printer, asking the provider
 * for the hub connection on each call. Invoke is a blocking entry point built on
 * AsyncHelper.RunSync; failures are logged with the method and dumped arguments and then rethrown.
 */
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using LifetimeScope = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.LifetimeScope;
using Microsoft.AspNetCore.SignalR.Client;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote;

[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public sealed class RemotePrinterConnection : IRemotePrinterConnection
{
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IRemotePrinterHubConnectionProvider _hubConnectionProvider;

    public RemotePrinterConnection(IRemotePrinterHubConnectionProvider hubConnectionProvider)
    {
        _hubConnectionProvider = hubConnectionProvider;
    }
    
    public T Invoke<T>(string method, object? args)
    {
        return AsyncHelper.RunSync(async () => await InvokeAsync<T>(method, args));
    }

    public async ValueTask DisposeAsync()
    {
        // Disposal goes straight to the singleton provider, which closes the hub connection.
        _hubConnectionProvider?.Dispose();
    }

    private async Task<T> InvokeAsync<T>(string method, object args)
    {
        try
        {
            var hubConnection = await _hubConnectionProvider.GetHubConnectionAsync();
            // Null args invoke the method with no arguments instead of one null parameter.
            if (args != null)
                return await hubConnection.InvokeAsync<T>(method, args);
            else
                return await hubConnection.InvokeAsync<T>(method);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to invoke command on remote printer {0}", new { method, args }.Dump());
            throw;
        }
    }
}
