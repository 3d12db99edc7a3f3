#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// PosWebApi response schema for the company data.
    /// </summary>
    public sealed class CompanyDataResponsePayload
    {
        public CompanyData? Company { get; set; }
    }
}
