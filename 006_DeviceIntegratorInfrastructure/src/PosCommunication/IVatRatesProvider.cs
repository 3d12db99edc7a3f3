using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides the club's VAT rates. The shown implementation can return null.
    /// </summary>
    public interface IVatRatesProvider : IBaseProvider<ICollection<VatRate>>
    {
    }
}
