/*
 * Posts one EnvironmentInformation as JSON to /DI/StoreDiEnvironmentInformation on the station's
 * web API, using RestSharp with Newtonsoft serialization. A new client is built on each call from
 * the URI that the station context provides. Each outcome is logged and no exception reaches the
 * caller, including a cancellation.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using Quaratro.Common.Logs;
using System;
using System.Threading;
using System.Text;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System.Threading.Tasks;
using NLog;

namespace DeviceIntegrator.Infrastructure
{
    [Dependency]
    public class EnvironmentInformationSender : IEnvironmentInformationSender
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IStationContextProvider _stationContextProvider;

        public EnvironmentInformationSender(IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
        }

        /// <summary>
        /// Any exception from the station context, the URI lookup, serialization or the HTTP call
        /// is caught below and only logged.
        /// </summary>
        public async Task SendEnvironmentInformationAsync(EnvironmentInformation environmentInformation, CancellationToken cancellationToken)
        {
            try
            {
                var stationContext = _stationContextProvider.Get();
                using (RestClient restClient = new RestClient(stationContext.GetPosWebApiUriOrThrow(), configureSerialization: s => s.UseNewtonsoftJson()))
                {
                    var restRequest = new RestRequest("/DI/StoreDiEnvironmentInformation", Method.Post);
                    string serializedEnvironmentInformation = JsonConvert.SerializeObject(environmentInformation);
                    restRequest.AddJsonBody(serializedEnvironmentInformation);
                    RestResponse response = await restClient.ExecutePostAsync(restRequest, cancellationToken);
                    // A response that is not successful, whether from a non-success status or a
                    // transport failure RestSharp reports in the response, goes to LogError
                    // instead of throwing.
                    if (!response.IsSuccessful)
                    {
                        LogError(response);
                    }
                    else
                    {
                        Logger.Debug("Successfully sent DI environment information");
                    }
                }
            }
            catch (Exception e)
            {
                // The payload is included in the log through Dump; when the argument is null, that
                // part of the message is null.
                Logger.Error(e, "Failed to send environment information {0}.", environmentInformation?.Dump());
            }
        }

        /// <summary>
        /// Builds a multi-line message from RestSharp's error message, response status, HTTP status
        /// code and description. ErrorException is attached when RestSharp captured one.
        /// </summary>
        private static void LogError(RestResponse response)
        {
            var errorDescriptionBuilder = new StringBuilder();
            errorDescriptionBuilder.AppendLine($"An error occurred on sending environment information");
            errorDescriptionBuilder.AppendLine($"Message: {response.ErrorMessage}");
            errorDescriptionBuilder.AppendLine($"Response status: {response.ResponseStatus}");
            errorDescriptionBuilder.AppendLine($"HTTP status code: {response.StatusCode}");
            errorDescriptionBuilder.AppendLine($"HTTP status description: {response.StatusDescription}");
            Logger.Error(response.ErrorException, errorDescriptionBuilder.ToString());
        }
    }
}
