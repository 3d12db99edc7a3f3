#nullable enable

using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using RestSharp;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides the data of the station's company; the club is sent in the header by the base
    /// provider.
    /// </summary>
    [Dependency]
    public sealed class CompanyProvider : BaseProvider<CompanyData, CompanyDataResponsePayload>, ICompanyProvider
    {
        public CompanyProvider(IStationContextProvider stationContextProvider)
            : base(stationContextProvider)
        {
        }

        protected override RestRequest CreateRequest()
        {
            return new RestRequest("Company/GetCompanyData");
        }

        protected override CompanyData ResolvePayload(RestResponse<CompanyDataResponsePayload> response)
        {
            return response.Data!.Company!;
        }
    }
}
