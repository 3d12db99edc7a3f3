/*
 * Posts card supplier status and error reports as JSON to the POS web API of the current station.
 * Each call reads the station context, builds a RestClient for that base URI and sends a
 * CardSupplierStatusDto synchronously. An unsuccessful response is only logged, not thrown, so a
 * failed delivery does not interrupt the card operation that triggered it.
 */
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace DeviceIntegrator.Devices.CardSupplier
{
    [Dependency]
    public class CardSupplierStatusNotifier : ICardSupplierStatusNotifier
    {
        private readonly IStationContextProvider _stationContextProvider;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public CardSupplierStatusNotifier(IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
        }

        public void SendNotification(string deviceModel, string deviceStatus, string errorMessage)
        {
            var ctx = _stationContextProvider.Get();
            var url = ctx.GetPosWebApiUriOrThrow();

            // With useClientFactory false and the using declaration, each call gets its own
            // client, which is disposed when the method returns.
            using var client = new RestClient(url, configureSerialization: s => s.UseNewtonsoftJson(), useClientFactory: false);

            // The executor passes either deviceStatus or errorMessage as null, so one of these two
            // fields is always sent as null from its calls.
            var json = new CardSupplierStatusDto
            {
                EndpointId = ctx.EndpointId,
                DeviceKind = Quaratro.Common.Devices.DeviceKind.CardSupplier.ToString(),
                DeviceModel = deviceModel,
                DeviceStatus = deviceStatus,
                DeviceErrorMessage = errorMessage
            };

            var request = new RestRequest("/DI/SendDeviceStatus", Method.Post) { RequestFormat = DataFormat.Json };
            request.AddBody(json, null);

            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                Logger.Error(response.ErrorException, "Error occurred during sending device status notification from PosWeb");
            }
        }
    }
}
