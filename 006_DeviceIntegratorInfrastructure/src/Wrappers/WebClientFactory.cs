/*
 * Creates a new WebClientWrapper on each call and returns it as an IWebClient.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    [Dependency]
    public class WebClientFactory : IWebClientFactory
    {
        public IWebClient Create()
        {
            return new WebClientWrapper();
        }
    }
}
