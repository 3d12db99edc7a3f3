/*
 * Sets up the local database through a single Initialize call.
 */
namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IDbManager
    {
        void Initialize();
    }
}
