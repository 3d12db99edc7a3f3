/*
 * Restarts the application through the first injected restart handler that reports it can be used,
 * taking the handlers in their injected order.
 */
namespace SignalRHost.Configuration.Handlers;

using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure.ApplicationManager;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

[Dependency]
public sealed class RestartApplicationHandler : IRestartApplicationHandler
{
    private readonly IEnumerable<IRestartHandler> _restartHandlers;

    public RestartApplicationHandler(IEnumerable<IRestartHandler> restartHandlers)
    {
        _restartHandlers = restartHandlers;
    }

    public void Handle()
    {
        // First throws when no handler can be used, so the hub call logs the error and fails.
        IRestartHandler restartHandler = _restartHandlers.First(x => x.CanBeUsed());
        restartHandler.Handle();
    }
}
