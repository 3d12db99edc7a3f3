/*
 * Exposes configuration actions as SignalR hub methods, each delegating to one injected handler:
 * reading device configurations, restarting the application, saving station settings and checking
 * whether a device kind is selected. Each method yields first, then calls its handler. On failure
 * it logs the exception and rethrows it, so the caller still receives the error.
 */
namespace SignalRHost.Configuration;

using System;
using System.Threading.Tasks;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Microsoft.AspNetCore.SignalR;
using NLog;
using Request;
using Handlers;

[DependencyAttribute]
public class ConfigurationHub : Hub, IConfigurationFacade
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IGetConfigurationHandler _getConfigurationHandler;
    private readonly IRestartApplicationHandler _restartApplicationHandler;
    private readonly ISaveConfigurationHandler _saveConfigurationHandler;
    private readonly ICheckDeviceIsSelectedHandler _checkIfDeviceIsSelectedHandler;

    public ConfigurationHub(IGetConfigurationHandler getConfigurationHandler, IRestartApplicationHandler restartApplicationHandler,
        ISaveConfigurationHandler saveConfigurationHandler, ICheckDeviceIsSelectedHandler checkIfDeviceIsSelectedHandler)
    {
        _getConfigurationHandler = getConfigurationHandler;
        _restartApplicationHandler = restartApplicationHandler;
        _saveConfigurationHandler = saveConfigurationHandler;
        _checkIfDeviceIsSelectedHandler = checkIfDeviceIsSelectedHandler;
    }

    public async Task<DeviceConfigurations> GetDevicesConfigurationAsync()
    {
        try
        {
            // Task.Yield makes the rest of the method run as a continuation, so the synchronous
            // handler work starts only after a Task has been returned to the hub caller.
            await Task.Yield();
            Logger.Info("Start constructing configuration for external system");
            return _getConfigurationHandler.Handle();
        }
        catch (Exception e)
        {
            Logger.Error(e, "An error occurred during upload configurations.");
            // The bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    public async Task RestartApplication()
    {
        try
        {
            await Task.Yield();
            Logger.Info("Application will be restarted in a moment");
            // What happens once Handle returns depends on which restart handler
            // RestartApplicationHandler picks.
            _restartApplicationHandler.Handle();
        }
        catch (Exception e)
        {
            Logger.Error(e, "An error occurred during restart.");
            throw;
        }
    }

    public async Task SaveConfiguration(ConfigurationRequest request)
    {
        try
        {
            await Task.Yield();
            // The whole request is dumped into the log before saving, so every field the client
            // sent is written there.
            Logger.Info("Application will save configuration {0}", request.Dump());
            _saveConfigurationHandler.Handle(request);
            Logger.Info("Configuration saved succesfully, application will be restarted in a moment");
        }
        catch (Exception e)
        {
            Logger.Error(e, "An error occurred during save configuration.");
            throw;
        }
    }

    public async Task<bool> CheckIfDeviceIsSelected(CheckIfDeviceIsSelectedRequest request)
    {
        try
        {
            await Task.Yield();
            return _checkIfDeviceIsSelectedHandler.Handle(request);
        }
        catch (Exception e)
        {
            Logger.Error(e, "An error occurred during check of a device selection.");
            throw;
        }
    }
}
