#nullable enable

using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// PosWebApi response schema for the VAT rates.
    /// </summary>
    public sealed class VatRatesResponsePayload
    {
        public List<VatRate>? VatRates { get; set; }
    }
}
