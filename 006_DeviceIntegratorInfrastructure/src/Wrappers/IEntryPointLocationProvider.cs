namespace DeviceIntegrator.Infrastructure.Wrappers
{
    public interface IEntryPointLocationProvider
    {
        /// <summary>
        /// Provides the location of the application's entry point.
        /// </summary>
        string Provide();
    }
}
