/*
 * No-op cache: SetAsync discards the value and completes at once, and TryGetAsync always reports a
 * miss with default T.
 */
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public class EmptyFileCache<T> : IFileCache<T>
        where T : new()
    {
        public Task SetAsync(T value)
        {
            return Task.FromResult(true);
        }

        public Task<(bool isSuccess, T value)> TryGetAsync()
        {
            return Task.FromResult((false, default(T)));
        }
    }
}
