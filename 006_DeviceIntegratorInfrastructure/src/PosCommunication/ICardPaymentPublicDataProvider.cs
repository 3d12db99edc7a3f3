namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides CardPublicData for a ProvideCardPublicDataInput through the shared provider base.
    /// </summary>
    public interface ICardPaymentPublicDataProvider : IBaseProviderWithInput<ProvideCardPublicDataInput, CardPublicData>
    {
    }
}
