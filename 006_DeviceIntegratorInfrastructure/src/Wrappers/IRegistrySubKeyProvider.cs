using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    public interface IRegistrySubKeyProvider
    {
        /// <summary>
        /// The sub key comes inside a Result. Dispose the proxy once it is no longer needed.
        /// </summary>
        Result<IRegistryKeyProxy> Provide(GetRegistrySubKeyRequest input);
    }
}
