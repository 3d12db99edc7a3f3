/*
 * Creates devices by name. TryCreate wraps the result in IOptional, while Create returns the
 * device directly, either generically or by Type.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Infrastructure.Devices
{
    public interface IDeviceFactory
    {
        IOptional<T> TryCreate<T>(string name) where T : class, IDevice;

        T Create<T>(string name) where T : IDevice;

        IDevice Create(System.Type type, string name);
    }
}
