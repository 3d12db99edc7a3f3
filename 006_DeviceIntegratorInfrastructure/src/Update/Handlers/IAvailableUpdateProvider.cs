#nullable enable

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    public interface IAvailableUpdateProvider
    {
        /// <summary>
        /// availableUpdate is nullable, so check the return value before using it.
        /// </summary>
        bool TryGetAvailableUpdate(out AvailableUpdate? availableUpdate);
    }
}
