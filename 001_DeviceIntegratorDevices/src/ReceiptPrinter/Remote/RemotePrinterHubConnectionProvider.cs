/*
 * Keeps one shared SignalR connection to the remote printer hub and recreates it on demand. The
 * hub URL is built and validated from the settings on first use; GetHubConnectionAsync returns the
 * current connection when connected and otherwise, under a one-slot semaphore, creates and starts
 * one if none exists. When a connection closes for good, the Closed handler drops it under the
 * same semaphore so the next request builds a fresh one.
 */
using System.Net;
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using ILogger = NLog.ILogger;
using LifetimeScope = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.LifetimeScope;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote;

[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public class RemotePrinterHubConnectionProvider : IRemotePrinterHubConnectionProvider
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Built on first access, so an empty or loopback IP fails the first request, not construction.
    /// </summary>
    private readonly AtomicLazy<string> _hubConnectionUrlLazy;
    private HubConnection? _hubConnection;

    private readonly AtomicLazy<SemaphoreSlim> _hubInitLockLazy =
        new(() => new SemaphoreSlim(1, 1));

    public RemotePrinterHubConnectionProvider(IRemoteFiscalPrinterSettings settings)
    {
        _hubConnectionUrlLazy = new AtomicLazy<string>(() => GetHubConnectionUrl(settings));
    }
    
    public async Task<HubConnection> GetHubConnectionAsync()
    {
        // This unlocked check skips the semaphore while connected; an existing connection that is
        // reconnecting is not replaced, since only a null field triggers creation.
        if (_hubConnection?.State != HubConnectionState.Connected)
        {
            Logger.Debug("The hub connection is not initialized, waiting for init");
            // Wait for the init to happen on separate thread
            await _hubInitLockLazy.Value.WaitAsync();
            try
            {
                if (_hubConnection is null)
                {
                    Logger.Debug("Creating a new remote printer hub connection.");
                    _hubConnection = await CreateHubConnection();
                    Logger.Debug("New hub connection created");
                }
            }
            catch (Exception ex)
            {
                // Creation errors are swallowed here; the partly built connection is disposed and
                // cleared, so the throw below reports the failure and the next call retries.
                Logger.Error(ex, "Failed to initialize remote printer connection to {Url}.", _hubConnectionUrlLazy.Value);
                _hubConnection?.DisposeAsync();
                _hubConnection = null;
            }
            finally
            {
                _hubInitLockLazy.Value.Release();
            }
        }
    
        Logger.Debug("Returning hub connection in state {State} to {HubUrl}, connectionID: {ConnectionId}", _hubConnection?.State, _hubConnectionUrlLazy.Value, _hubConnection?.ConnectionId);
        // A null here means creation failed or the Closed handler dropped the connection.
        return _hubConnection 
               ?? throw new Exception("Remote printer hub connection is disconnected. Will reconnect on next request.");
    }

    public void Dispose()
    {
        try
        {
            _hubConnection?.DisposeAsync();
            _hubConnection = null;
            
            // The semaphore is disposed only if it was ever created, so disposal never builds one
            // just to dispose it.
            if (_hubInitLockLazy.Initialized)
                _hubInitLockLazy.Value.Dispose();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to dispose remote printer hub connection");
        }
    }

    private async Task<HubConnection> CreateHubConnection()
    {
        Logger.Debug("Creating new hub connection...");
        // The field is set before StartAsync so that, if starting fails, the caller's catch can
        // dispose this instance.
        _hubConnection = new HubConnectionBuilder()
            .WithUrl(_hubConnectionUrlLazy.Value)
            .WithAutomaticReconnect()
            // The receipt printer hub writes enums as their names (Startup's JSON protocol).
            .AddJsonProtocol(o => o.PayloadSerializerOptions.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter()))
            .Build();
            
        SubscribeToEvents();
            
        Logger.Info("Created new hub connection to {Url}", _hubConnectionUrlLazy.Value);
        await _hubConnection.StartAsync();
        Logger.Debug("The hub connection has started {ConnectionId}", _hubConnection.ConnectionId);
        return _hubConnection;
    }

    private void SubscribeToEvents()
    {
        _hubConnection!.Reconnecting += _ =>
        {
            Logger.Debug("Remote printer hub connection is reconnecting");
            return Task.CompletedTask;
        };
        _hubConnection.Reconnected += _ =>
        {
            Logger.Debug("Remote printer hub connection has reconnected");
            return Task.CompletedTask;
        };
        // Closed follows a stop or exhausted automatic reconnection; clearing the field under the
        // init semaphore keeps it from racing with creation, and the early return skips the lock
        // after Dispose has cleared it.
        _hubConnection.Closed += _ =>
        {
            Logger.Debug("The hub connection closed, the hub will reconnect on next request");
            if (_hubConnection is null)
                return Task.CompletedTask;
            _hubInitLockLazy.Value.Wait();
            try
            {
                _hubConnection?.DisposeAsync();
                _hubConnection = null;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Failed to dispose closed hub connection");
                return Task.FromException(ex);
            }
            finally
            {
                _hubInitLockLazy.Value.Release();
            }
            return Task.CompletedTask;
        };
    }

    private string GetHubConnectionUrl(IRemoteFiscalPrinterSettings settings)
    {
        ContractValidation.Strings.IsNotEmpty(settings.Ip,
            "Remote fiscal printer IP is empty.");
        
        // IPAddress.Parse throws on text that is not an IP address, so host names are rejected
        // here as well as loopback addresses.
        ContractValidation.Validate(() => !IPAddress.IsLoopback(IPAddress.Parse(settings.Ip)), "Loopback IP is not allowed.");

        return $"http://{settings.Ip}:{settings.Port}/receiptPrinterHub";
    }
}
