/*
 * Asynchronous single-value cache for types with a parameterless constructor; reads report
 * success.
 */
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public interface IFileCache<T> where T : new()
    {
        Task SetAsync(T value);

        Task<(bool isSuccess, T value)> TryGetAsync();
    }
}
