namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Provides CompanyData. It takes no input, unlike the WithInput providers.
    /// </summary>
    public interface ICompanyProvider : IBaseProvider<CompanyData>
    {
    }
}
