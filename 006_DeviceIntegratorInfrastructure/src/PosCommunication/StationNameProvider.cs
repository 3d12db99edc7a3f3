#nullable enable

using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using RestSharp;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides the name the POS gives to this station, found by the station's endpoint id.
    /// </summary>
    [Dependency]
    public sealed class StationNameProvider : BaseProvider<string, StationNameResponsePayload>, IStationNameProvider
    {
        public StationNameProvider(IStationContextProvider stationContextProvider)
            : base(stationContextProvider)
        {
        }

        protected override RestRequest CreateRequest()
        {
            var request = new RestRequest("Station/GetStationName");
            // EndpointId is read when the request is built, so each call uses the current station
            // context.
            request.AddQueryParameter("endpointId", _stationContextProvider.Get().EndpointId.ToString());
            return request;
        }

        protected override string ResolvePayload(RestResponse<StationNameResponsePayload> response)
        {
            // The ! operators only silence nullable warnings. Missing Data throws
            // NullReferenceException, and a missing Name returns null.
            return response.Data!.Name!;
        }
    }
}
