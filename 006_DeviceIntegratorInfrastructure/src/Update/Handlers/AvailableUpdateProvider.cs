/*
 * Asks the update server whether this station should install a different build.
 * TryGetAvailableUpdate reads the station context, skips new stations, and sends a GET to the
 * check URL on the station host with station headers and query parameters. The response outcome
 * feeds registry counters that track an inactive endpoint. A 200 response with a URL and a version
 * that differs from the local one becomes an AvailableUpdate. Every other outcome, including any
 * exception, yields false with a null result, and all logging goes to the updater log file scope.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Update.Registry;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    [Dependency]
    public sealed class AvailableUpdateProvider : IAvailableUpdateProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Status codes counted as signs of an inactive endpoint. A 500, or a response with no
        /// status code such as a timeout, leaves the counter unchanged.
        /// </summary>
        private static readonly List<HttpStatusCode> DeadInstanceIncrementor = 
            new()
        {
            HttpStatusCode.Unauthorized,
            HttpStatusCode.Forbidden,
            HttpStatusCode.NotFound,
            HttpStatusCode.BadGateway,
            HttpStatusCode.ServiceUnavailable
        };
        
        private readonly IUpdateSettings _settings;
        private readonly IStationContextProvider _stationContextProvider;
        private readonly IUpdateRegistryHelper _registry;

        public AvailableUpdateProvider(IUpdateSettings settings, IStationContextProvider stationContextProvider,
            IUpdateRegistryHelper registry)
        {
            _settings = settings;
            _stationContextProvider = stationContextProvider;
            _registry = registry;
        }

        public bool TryGetAvailableUpdate(out AvailableUpdate? availableUpdate)
        {
            using var loggingScope = LoggingManager.SetLogFileScope(LogFile.Updater, "TryToUpdate");

            try
            {
                Logger.Info("Checking for update..");
                
                var context = _stationContextProvider.Get();
                // A station still being configured is not checked at all, so no request is sent
                // and the counters are not touched.
                if (context.IsNewStation)
                {
                    Logger.Info("Detected new station instance, skipping available version check until configuration finished.");
                    availableUpdate = null;
                    return false;
                }
         
                var host = context.Host;
                var checkUrl = _settings.CurrentVersionCheckUrl;

                // The check URL is resolved against the station host as the base address. An
                // invalid host makes the Uri constructor throw, which the catch below turns into
                // false.
                using var client = new RestClient(new Uri(host),
                    configureSerialization: s => s.UseNewtonsoftJson());

                var request = BuildRequest(checkUrl, context);
                var response = client.Execute<UpdateResponse>(request);

                // Counters are updated before the body is checked, so a successful response resets
                // them even if its data then fails to deserialize.
                UpdateSuccessfulResponsesCounter(response.IsSuccessful, response.StatusCode);
            
                // Only exactly 200 with a deserialized body continues; another success code such
                // as 204 is still rejected.
                if (response.StatusCode != HttpStatusCode.OK || response.Data == null)
                {
                    Logger.Error("Update response in not correct status: {0}", new { host, checkUrl, response.StatusCode, response.Data });
                    availableUpdate = null;
                    return false;
                }

                var updateResponse = response.Data;
                // Versions are compared for equality only, ignoring case. Server 2.0.9 against
                // local 2.1.0 still counts as available, while 2.1.0-RC against 2.1.0-rc does not.
                if (!IsUpdateAvailable(updateResponse, context))
                {
                    Logger.Info("No available DI update {0}.", updateResponse!.Dump());
                    availableUpdate = null;
                    return false;
                }

                Logger.Info("Available DI update {0}", updateResponse.Dump());
                // A relative or malformed URL cannot be used as a download address, so it ends the
                // check with no update.
                if (!Uri.TryCreate(updateResponse?.Url, UriKind.Absolute, out var downloadUri))
                {
                    Logger.Debug("Unable to convert {0} to uri.", updateResponse?.Url);
                    availableUpdate = null;
                    return false;
                }

                Logger.Info("DI will be updated from {0} to {1}", context.Version, updateResponse.Version);
                availableUpdate = new AvailableUpdate(updateResponse.Version, downloadUri, _settings.UpdateDirectory);
                return true;

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to get available DI version");
            }

            availableUpdate = null;
            return false;
        }

        private static bool IsUpdateAvailable(UpdateResponse? updateResponse, StationContext context)
        {
            return !string.IsNullOrWhiteSpace(updateResponse?.Url) && 
                   !string.Equals(updateResponse.Version, context.Version, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Station identity travels in the Company, Club and Endpoint headers. App name, local
        /// version, OS architecture and the locally available .NET version go as encoded query
        /// parameters.
        /// </summary>
        private static RestRequest BuildRequest(string checkVersionUrl, StationContext context)
        {
            var localDotNetVersion = DotNetVersionUpgradeHelper.GetAvailableDotNetVersion();

            var request = new RestRequest(checkVersionUrl);
            request
                .AddHeader("Company", context.Company)
                .AddHeader("Club", context.ClubNumber)
                .AddHeader("Endpoint", context.EndpointId.ToString())
                .AddQueryParameter("appName", "DeviceIntegrator", true)
                .AddQueryParameter("version", context.Version, true)
                .AddQueryParameter("platform", AppConstants.OsArchitecture, true)
                .AddQueryParameter("availableDotNet", localDotNetVersion, true);

            Logger.Info("Check update request: {0}", new {
                context.Company, context.ClubNumber, context.EndpointId,
                AppName = "DeviceIntegrator", context.Version,
                AppConstants.OsArchitecture, localDotNetVersion });
         
            return request;
        }

        /// <summary>
        /// A successful response resets the inactive-endpoint counter, a failure with a listed
        /// status code marks one more failure, and any other failure changes nothing.
        /// </summary>
        private void UpdateSuccessfulResponsesCounter(bool isSuccessful, HttpStatusCode statusCode)
        {
            using var loggingScope = LoggingManager.SetLogFileScope(LogFile.Updater, "RegistryUpdate");
            if (isSuccessful)
            {
                _registry.ResetFailedUpdateDueToInactiveEndpoint();
                return;
            }

            if (DeadInstanceIncrementor.Contains(statusCode))
            {
                Logger.Warn("Failed to check for update => INCREMENTING DEAD INSTANCE COUNTER!");
                _registry.MarkFailedUpdateDueToInactiveEndpoint();
            }
        }

        /// <summary>
        /// Response body shape read by Newtonsoft.Json. Either property may be missing, which both
        /// IsUpdateAvailable and the URI parse handle.
        /// </summary>
        public class UpdateResponse
        {
            public string? Version { get; set; }
            public string? Url { get; set; }
        }
    }
}   
