namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides ClubMemberReceiptData for a ProvideClubMemberReceiptDataInput through the provider
    /// base.
    /// </summary>
    public interface IClubMemberReceiptDataProvider : IBaseProviderWithInput<ProvideClubMemberReceiptDataInput, ClubMemberReceiptData>
    {
    }
}
