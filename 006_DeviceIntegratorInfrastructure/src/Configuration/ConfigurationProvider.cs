/*
 * Fetches device settings and report layout files from the PosWeb API address held in the station
 * context. TryDownloadRdlcFile pulls one named file as raw bytes and writes it to disk.
 * TryFetchDevicesConfigsAsync requests the device settings list as JSON and tags the request with
 * the station's company, club and endpoint headers. Both methods build a fresh RestClient for each
 * call and dispose it when the call ends. Failures are logged and returned as a false flag rather
 * than thrown, so callers only branch on the result.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    [Dependency]
    public class ConfigurationProvider : IConfigurationProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IStationContextProvider _stationContextProvider;
        private readonly IFileSystem _fileSystem;

        public ConfigurationProvider(IFileSystem fileSystem, IStationContextProvider stationContextProvider)
        {
            _fileSystem = fileSystem;
            _stationContextProvider = stationContextProvider;
        }

        /// <summary>
        /// Returns true only when a non-empty body was downloaded and written to
        /// targetFileFullPath. An exception from the station context, the HTTP call or the file
        /// write is logged and reported as false.
        /// </summary>
        public bool TryDownloadRdlcFile(string rdlcName, string targetFileFullPath)
        {
            try
            {
                var stationContext = _stationContextProvider.Get();
                var options = stationContext.GetPosWebApiUriOrThrow();
                using (var client = new RestClient(options))
                {
                    var request = new RestRequest("/DI/GetRdlcFile");
                    request.AddQueryParameter("name", rdlcName);

                    byte[] output = client.DownloadData(request);

                    Logger.Debug("{0} data has been downloaded.", rdlcName);

                    // An empty or missing body is refused before the write, so a file already at
                    // the target path is not replaced with zero bytes.
                    if (output == null || output.Length == 0)
                    {
                        Logger.Error("The downloaded rdlc file ({0}) is empty", rdlcName);

                        return false;
                    }

                    _fileSystem.File.WriteAllBytes(targetFileFullPath, output);

                    Logger.Debug("{0} has been saved to {1}", rdlcName, targetFileFullPath);

                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Exception occurred on downloading rdlc file ({0})", rdlcName);
            }

            return false;
        }

        /// <summary>
        /// Yields (true, list) on a successful, non-empty response and (false, null) otherwise. An
        /// exception thrown anywhere inside the try, including from the two ContractValidation
        /// calls, lands in the catch and becomes (false, null).
        /// </summary>
        public async Task<(bool isSuccess, List<DeviceConfig> cloudConfigs)> TryFetchDevicesConfigsAsync()
        {
            try
            {
                var context = _stationContextProvider.Get();
                var hasPosWebApiUri = context.TryGetPosWebApiUri(out var posWebApiUri);
                // A missing or unparsable address is reported without sending any request.
                if (hasPosWebApiUri == false)
                {
                    Logger.Error("The PosWeb API url is empty or misconfigured.");

                    return (isDownloaded: false, null);
                }

                Logger.Debug("Downloading configuration from {0} ...", posWebApiUri.ToString());

                using (var restClient = new RestClient(posWebApiUri, null, null, config =>
                {
                    // Switches response deserialization to Newtonsoft.Json, which honours the
                    // [JsonConstructor] and [JsonProperty] attributes on DeviceConfig.
                    config.UseNewtonsoftJson();
                }))
                {
                    var request = new RestRequest("DI/GetDevicesConfiguration");
                    // These headers identify the station to the API. Their values come straight
                    // from the station context, with EndpointId converted to text.
                    request.AddHeader("Company", context.Company);
                    request.AddHeader("Club", context.ClubNumber);
                    request.AddHeader("Endpoint", context.EndpointId.ToString());
                    request.AddHeader("VelvoLixApplication", string.Empty);
                    request.AddHeader(HttpRequestHeader.Accept.ToString("G"), "application/json");

                    RestResponse<List<DeviceConfig>> response = await restClient.ExecuteAsync<List<DeviceConfig>>(request, CancellationToken.None);

                    // Printed before the success check, so a failed call with no parsed body logs
                    // "Config is null".
                    PrintConfig(response.Data);

                    if (response.IsSuccessful == false)
                    {
                        var errorBuilder = new StringBuilder();
                        errorBuilder.AppendLine("An error occurred during configuration download!");
                        errorBuilder.AppendLine($"Message: {response.ErrorMessage}");
                        errorBuilder.AppendLine($"Response status: {response.ResponseStatus}");
                        errorBuilder.AppendLine($"HTTP status code: {response.StatusCode}");
                        errorBuilder.AppendLine($"HTTP status description: {response.StatusDescription}");

                        Logger.Error(response.ErrorException, errorBuilder.ToString());

                        ContractValidation.Fail($"{response.ErrorMessage} {response.ErrorException}");
                    }

                    // A successful status with an empty body still counts as a failure.
                    ContractValidation.Strings.IsNotEmpty(response.Content, $"Configuration should not be empty check PosWebApi connection and restart DI");

                    return (isDownloaded: true, devicesConfigs: response.Data);
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "An error occurred when downloading configuration");
                return (isDownloaded: false, null);
            }
        }

        /// <summary>
        /// Logs the settings at Info level between fixed banner lines, one "Key =&gt; Value" line
        /// each, sorted by Key; for example, keys B and A print A first.
        /// </summary>
        private static void PrintConfig(List<DeviceConfig> config)
        {
            const string header = "---------------------[ CONFIG ]----------------------";
            const string footer = "-----------------------------------------------------";

            if (config == null)
            {
                Logger.Info("Config is null");
                return;
            }

            var sb = new StringBuilder();
            sb.AppendLine(header);
            foreach (var configElement in config.OrderBy(c => c.Key))
            {
                sb.AppendLine($"    {configElement.Key} => {configElement.Value}");
            }

            sb.AppendLine(footer);

            Logger.Info(sb.ToString());
        }
    }
}
