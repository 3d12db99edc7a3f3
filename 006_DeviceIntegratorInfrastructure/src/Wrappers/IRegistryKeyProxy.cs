using System;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    /// <summary>
    /// Disposable, so dispose it after reading or writing values.
    /// </summary>
    public interface IRegistryKeyProxy : IDisposable
    {
        bool TryGetValue<T>(string name, out T value);

        void SetValue(string name, object value);
    }
}
