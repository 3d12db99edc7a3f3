using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using Microsoft.AspNetCore.SignalR;

namespace SignalRHost.Hubs
{
    /// <summary>
    /// Exposes the station context to clients.
    /// </summary>
    public sealed class ApplicationHub : Hub
    {
        private readonly IStationContextProvider _stationContextProvider;
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationHub"/> class.
        /// </summary>
        public ApplicationHub(IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
        }

        /// <summary>
        /// Gets the application context.
        /// </summary>
        /// <returns>StationContext.</returns>
        public StationContext GetApplicationContext()
        {
            return _stationContextProvider.Get();
        }
    }
}
