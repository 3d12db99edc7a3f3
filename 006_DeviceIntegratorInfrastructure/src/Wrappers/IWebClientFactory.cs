namespace DeviceIntegrator.Infrastructure.Wrappers
{
    public interface IWebClientFactory
    {
        /// <summary>
        /// Creates an IWebClient. It is IDisposable, so the caller disposes it.
        /// </summary>
        IWebClient Create();
    }
}
