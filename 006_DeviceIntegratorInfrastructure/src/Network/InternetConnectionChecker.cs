using System;
using System.Net.Http;
using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.Network
{
    /// <summary>
    /// Checks the connection by reaching the PosWeb API of the station context. Any HTTP answer
    /// counts as connected; no answer within Configuration.Timeout counts as disconnected. A
    /// station without a configured host gives Unknown.
    /// </summary>
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public sealed class InternetConnectionChecker : IInternetConnectionChecker
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IStationContextProvider _stationContextProvider;

        public InternetConnectionChecker(IInternetConnectionCheckerSettings configuration, IStationContextProvider stationContextProvider)
        {
            Configuration = configuration;
            _stationContextProvider = stationContextProvider;
        }

        public IInternetConnectionCheckerSettings Configuration { get; }

        public async Task<ConnectionState> CheckInternetConnectionAsync()
        {
            var stationContext = _stationContextProvider.Get();
            // No host or no API address gives Unknown rather than Disconnected. The monitor raises
            // events only between Connected and Disconnected, so a step through Unknown raises
            // none.
            if (string.IsNullOrWhiteSpace(stationContext?.Host) || !stationContext.TryGetPosWebApiUri(out var posWebApiUri))
            {
                return ConnectionState.Unknown;
            }

            try
            {
                // Timeout is in milliseconds, so a setting of 5000 waits five seconds. The client
                // is created and disposed on every check.
                using var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Configuration.Timeout) };
                // Only the headers are awaited and the status code is never read, so any HTTP
                // answer, even an error status, counts as connected.
                using var response = await client.GetAsync(posWebApiUri, HttpCompletionOption.ResponseHeadersRead);
                return ConnectionState.Connected;
            }
            catch (Exception e)
            {
                // Timeouts, name resolution and socket errors all end here. They are logged at
                // Debug because the monitor repeats this check every interval.
                Logger.Debug(e, "PosWeb API {0} is not reachable", posWebApiUri);
                return ConnectionState.Disconnected;
            }
        }
    }
}
