/*
 * Broadcasts alert text to every connected SignalR client through the hub context it is given,
 * logging each broadcast at debug level first.
 */
using Microsoft.AspNetCore.SignalR;
using NLog;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace SignalRHost
{
    [Dependency]
    public class ClientMessanger : IClientMessanger
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IHubContext _hubContext;

        public ClientMessanger(IHubContext hubContext)
        {
            _hubContext = hubContext;
        }

        public void Alert(string message)
        {
            Logger.Debug($"Showing alert window on all clients ({message})...");
            // Clients receive this under the method name "showAlert", with the text as its only
            // argument.
            _hubContext.Clients.All.SendAsync("showAlert", message);
        }
    }
}
