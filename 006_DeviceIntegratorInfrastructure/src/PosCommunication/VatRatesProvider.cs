#nullable enable

using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using RestSharp;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides the club's VAT rates. A response without rates gives null, which the caller
    /// rejects.
    /// </summary>
    [Dependency]
    public sealed class VatRatesProvider : BaseProvider<ICollection<VatRate>, VatRatesResponsePayload>, IVatRatesProvider
    {
        public VatRatesProvider(IStationContextProvider stationContextProvider)
            : base(stationContextProvider)
        {
        }

        protected override RestRequest CreateRequest()
        {
            // The request is the path alone. No parameters are added here.
            return new RestRequest("Sale/GetVatRates");
        }

        protected override ICollection<VatRate> ResolvePayload(RestResponse<VatRatesResponsePayload> response)
        {
            // Missing Data throws NullReferenceException. Missing VatRates returns null despite
            // the !, as the summary describes.
            return response.Data!.VatRates!;
        }
    }
}
